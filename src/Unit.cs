/*
 * A MonoBehaviour battle unit that copies a Role's stats and shows its name, grade text, skill and
 * HP bar. TakeDamage reports death and updates the bar through setHP.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Script.Model;

public class Unit : MonoBehaviour
{
    public bool isPlayer;
    public string unitName;
    public int unitLevel;
    public int atk;
    public int mtk;
    public int def;
    public int maxHP;
    public int currentHP;
    public List<RoleSkill> skills;
    public RoleSkill CurSkill;
    public Image Hp;
    public Text SkillText;
    public Text curReleaseTime;
    public GameObject Avator;
    public Text NameText;
    public Text JingJieTex;

    public void Load(Role role){
        unitName = role.name;
        unitLevel = role.grade;
        maxHP = role.getHP();
        currentHP = maxHP;
        atk = role.GetAtk();
        def = role.GetDef();
    }

    /// <summary>
    /// HP is not clamped and can go negative; the method returns true once HP reaches zero or
    /// below, so 30 HP taking 45 damage leaves -15 and returns true.
    /// </summary>
    public bool TakeDamage(int dmg){
        currentHP -= dmg;
        setHP(currentHP);

        if(currentHP>0){
            return false;
        }else{
            return true;
        }
    }

    /// <summary>
    /// With a null soul only the bar is reset to full; the stored HP values stay as they were.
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
    public void setSkill(BattleSkill skill){
        SkillText.text = skill.Name;
        curReleaseTime.text = ""+skill.CurReleaseTime;
    }
}
