/*
 * A battle snapshot of a Role for quick battles, without MonoBehaviour. Load copies the role's
 * stats and resolves its skills. setAttrUp and setStateUp fold attribute modifiers from equipment,
 * features, active battle states and passive skills into a base value. Load must run before either
 * method, because both read equip, texing, state and skills, which Load fills.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Script.Model;

public class UnitQuick 
{
    public Role soul;
    public bool isPlayer;
    public string unitName;
    public int unitLevel;
    public string unitLevelStr;
    public int atk;
    public int mtk;
    public int def;
    public float cri;
    public float eva;
    public float criBonus;
    public int maxHP;
    public int currentHP;
    public List<RoleSkill> skills;
    public List<string> lingGen;
    public string equip;
    public List<string> texing;
    public List<BattleState> state;
    public int jianren;
    public RoleSkill CurSkill;
    public Image Hp;
    public Text SkillText;
    public Text curReleaseTime;
    public GameObject Avator;
    public Text NameText;
    public Text JingJieTex;

    public void Load(Role role){
        soul = role;
        unitName = role.name;
        unitLevel = role.grade;
        unitLevelStr = role.getJingJie();
        // battleStatus scales maximum HP and the result is truncated: 1000 HP at 0.75 gives 750.
        maxHP = (int)(role.getHP()*role.battleStatus);
        currentHP = maxHP;
        atk = role.GetAtk();
        def = role.GetDef();
        cri = role.getCRI();
        eva = role.getEVA();
        criBonus = 1.5f;
        lingGen = role.lingGen;
        skills = new List<RoleSkill>();
        // The basic attack skill always sits at index 0, followed by the role's own skills in
        // order, each loaded by name from Resources.
        skills.Add(Resources.Load<RoleSkill>("Scriptable/Role/Skill/攻击"));
        foreach(string skillName in role.skills){
            skills.Add(Resources.Load<RoleSkill>("Scriptable/Role/Skill/"+skillName));
        }
        equip = role.equip;
        texing = role.teXing;
        state = new List<BattleState>();
        // Must stay after the assignments above, since setAttrUp reads equip, texing, state and
        // skills; it folds attribute type 317 from a base of 0.
        jianren = (int)setAttrUp(317,0);
    }

    /// <summary>
    /// Negative damage heals but cannot pass maxHP, and HP stops at 0; returns true only when HP is
    /// 0.
    /// </summary>
    public bool TakeDamage(int dmg){
        currentHP -= dmg;
        if(currentHP > maxHP) currentHP = maxHP;
        if(currentHP < 0) currentHP = 0;
        if(currentHP>0){
            return false;
        }else{
            return true;
        }
    }

    /// <summary>
    /// Unlike Load, this sets maxHP from getHP without the battleStatus factor.
    /// </summary>
    public void SetHud(Role soul){
        if(soul != null){
            maxHP = soul.getHP();
            currentHP = maxHP;
            unitName = soul.name;
            NameText.text = unitName;
            JingJieTex.text = soul.getJingJie();
        }
        Hp.fillAmount = 1f;
    }
    public void setHP(int hp){
        Hp.fillAmount = (float)hp/(float)maxHP;
    }
    /// <summary>
    /// Applies each matching attribute in a fixed order: equipment, then features, then battle
    /// states, then passive skills, each as a multiply or an add to the running value. Order
    /// matters: base 10 with +5 then times 2 gives 30, but times 2 then +5 gives 25. Operators
    /// other than 乘 and 加 are ignored.
    /// </summary>
    public float setAttrUp(int type, float value){
        //获取装备下的搜索
        if(!string.IsNullOrEmpty(equip)){
            // equip must name an entry of preloadDic that is an EquipItem; otherwise the lookup or
            // the cast throws.
            EquipItem item = (EquipItem)GlobalStoreMgr.Instance.preloadDic[equip];
            foreach(ObjectAttribute attr in item.Attribute){
                if(attr.type == type){
                    switch (attr.operatorStr)
                    {
                        case OperatorStr.乘:
                            value = value * attr.value;
                            break;
                         case OperatorStr.加:
                            value = value + attr.value;
                            break;
                    }
                }
            }
        }

        if(texing.Count!=0){
            foreach(string name in texing){
            // Each feature name must exist in preloadFeature; a missing name throws
            // KeyNotFoundException.
            FeatureBase feature = GlobalStoreMgr.Instance.preloadFeature[name];
                foreach(ObjectAttribute attr in feature.Attribute){
                    if(attr.type == type){
                        switch (attr.operatorStr)
                        {
                            case OperatorStr.乘:
                                value = value * attr.value;
                                break;
                            case OperatorStr.加:
                                value = value + attr.value;
                                break;
                        }
                    }
                }
            }
        }

        if(state.Count != 0){
            foreach(BattleState sta in state){
                foreach(ObjectAttribute attr in sta.Attribute){
                    if(attr.type == type){
                        switch (attr.operatorStr)
                        {
                            case OperatorStr.乘:
                                value = value * attr.value;
                                break;
                            case OperatorStr.加:
                                value = value + attr.value;
                                break;
                        }
                    }
                }
            }
        }
        if(skills.Count != 0){
            foreach(RoleSkill skill in skills){
                // Only passive (被动) skills contribute; other skills are skipped.
                if(skill.type != SkillTypes.被动) continue;
                foreach(ObjectAttribute attr in skill.Attribute){
                    if(attr.type == type){
                        switch (attr.operatorStr)
                        {
                            case OperatorStr.乘:
                                value = value * attr.value;
                                break;
                            case OperatorStr.加:
                                value = value + attr.value;
                                break;
                        }
                    }
                }
            }
        }
        

        return value;
    }
    /// <summary>
    /// Folds the same way as setAttrUp but over battle states only: base 100 with one state
    /// multiplying by 1.2 and a later one adding 10 gives 130.
    /// </summary>
    public float setStateUp(int type, float value){
        if(state.Count != 0){
            foreach(BattleState sta in state){
                foreach(ObjectAttribute attr in sta.Attribute){
                    if(attr.type == type){
                        switch (attr.operatorStr)
                        {
                            case OperatorStr.乘:
                                value = value * attr.value;
                                break;
                            case OperatorStr.加:
                                value = value + attr.value;
                                break;
                        }
                    }
                }
            }
        }

        return value;
    }
}
