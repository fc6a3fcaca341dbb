/*
 * Holds the ScriptableObject definition of a battle skill, plus the serializable helper types
 * shared by items, features and states. RoleSkill keeps static settings and serialized Cooldown
 * and ReleaseTime values, while its runtime counters live in private fields. ObjectAttribute pairs
 * an integer attribute code with an OperatorStr and a value; its code list feeds both the Odin
 * inspector dropdown and the display names from getTypeName. StateRate and AttachSkill each pair a
 * state or skill with a rate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
/// <summary>
/// 战斗技能
/// </summary>
[CreateAssetMenu(fileName = "New Skill", menuName = "Role/New Skill")]
public class RoleSkill : ScriptableObject
{
    protected const string LEFT_VERTICAL_GROUP = "Split/Left";
    protected const string STATS_BOX_GROUP = "Split/Left/Stats";
    protected const string GENERAL_SETTINGS_VERTICAL_GROUP = "Split/Left/General Settings/Split/Right";
    public Texture Icon;
    public string Name;
    [TextArea(4, 14)]
    public string Description;
    [TextArea(4, 9)]
    public string Notes;
    public GameObject Prefab;
    public int ItemRarity;
    public int ItemStackSize = 1;
    // 普通属性
    public List<ObjectAttribute> Attribute = new List<ObjectAttribute>();
    public List<ObjectAttribute> CurAttribute = new List<ObjectAttribute>();
    public int Cooldown;
    /// <summary>
    /// curCooldown and curReleaseTime are private and lack SerializeField, so Unity keeps them only
    /// in memory and does not save them with the asset.
    /// </summary>
    private float curCooldown;
    public float CurCooldown { get => curCooldown; set => curCooldown = value; }
    public int ReleaseTime;
    private float curReleaseTime;
    public float CurReleaseTime { get => curReleaseTime; set => curReleaseTime = value; }
    public string damageExpression;

    // 动画名称
    public AnimationClip ac;
    // 施放目标
    public SkillTarget Target;
    // 技能种类 比如攻击类和治疗类
    public SkillTypes type;
    public SkillElement Element;
    public List<AttachSkill> attachSkills = new List<AttachSkill>();
    public List<StateRate> StateRate;
    /// <summary>
    /// Uses the asset's object name rather than the Name field, followed by ItemRarity and 阶; an
    /// asset named Fireball at rarity 3 gives "Fireball 3阶".
    /// </summary>
    public string getName(){
        return name+" "+ItemRarity+"阶";
    }

    // 是否是连技
    public int comboMaxTime;
    public float comboUp;
    public float comboRate;
    public int comboInterval;

    
   
}


[System.Serializable]
public class ObjectAttribute {
    
    /// <summary>
    /// Odin's ValueDropdown reads the TypeTree member below for its options, so the inspector shows
    /// the grouped labels while the field stores the integer code.
    /// </summary>
    [ValueDropdown("TypeTree")]
    public int type;
    public OperatorStr operatorStr;
    public float value;
    /// <summary>
    /// Builds the code-to-name table on every call. An unknown code, such as 205, is logged and
    /// yields an empty string, which createDes then shows without a name.
    /// </summary>
    public string getTypeName(){
        Dictionary<int,string> dic = new Dictionary<int, string>(){
            {1,"水属性"},
            {2,"火属性"},
            {3,"土属性"},
            {4,"风属性"},
            {5,"雷属性"},
            {6,"无"},
            {51,"水抗性"},
            {52,"火抗性"},
            {53,"土抗性"},
            {54,"风抗性"},
            {55,"雷抗性"},
            {56,"无"},
            {101,"攻击"},
            {102,"防御"},
            {103,"血量"},
            {104,"暴击率"},
            {105,"闪避"},
            {106,"命中"},
            {107,"被暴击率"},
            {201,"年龄"},
            {202,"修炼速度"},
            {203,"灵石产量加成"},
            {204,"种植产量加成"},
            {206,"炼丹产量加成"},
            {207,"炼器产量加成"},
            {301,"初始冷却"},
            {302,"治疗效果"},
            {303,"战斗后回复"},
            {304,"重生几率"},
            {305,"释放速度"},
            {306,"冷却速度"},
            {307,"无法行动"},
            {308,"混乱"},
            {309,"伤害加成"},
            {310,"吸血"},
            {311,"反伤"},
            {312,"反击"},
            {313,"受到伤害"},
            {314,"暴击伤害"},
            {315,"斩杀"},
            {316,"自爆"},
            {317,"坚韧"},
            {318,"诅咒"},
        };
        if(dic.ContainsKey(type)){
            return dic[type];
        }
        Debug.Log("不存在技能属性"+type);
        return "";
    }
    /// <summary>
    /// Uses the same integer codes as getTypeName, so every code picked in the inspector has a
    /// display name. Odin splits each label on / to build dropdown submenus.
    /// </summary>
    public System.Collections.IEnumerable TypeTree = new ValueDropdownList<int>()
    {
        { "属性加成/水", 1 }, 
        { "属性加成/火", 2 }, 
        { "属性加成/土", 3 }, 
        { "属性加成/风", 4 }, 
        { "属性加成/雷", 5 },
        { "属性加成/无", 6 }, 

        { "属性抗性/水", 51 }, 
        { "属性抗性/火", 52 }, 
        { "属性抗性/土", 53 }, 
        { "属性抗性/风", 54 }, 
        { "属性抗性/雷", 55 },
        { "属性抗性/无", 56 }, 


        { "战斗属性/攻击", 101 }, 
        { "战斗属性/防御", 102 }, 
        { "战斗属性/血量", 103 }, 
        { "战斗属性/暴击", 104 }, 
        { "战斗属性/闪避", 105 },
        { "战斗属性/命中", 106 },
        { "战斗属性/抗暴", 107 }, 


        { "人物属性/年龄", 201 }, 
        { "人物属性/修炼速度", 202 }, 
        { "人物属性/灵矿加成", 203 }, 
        { "人物属性/种植加成", 204 }, 
        { "人物属性/炼丹加成", 206 }, 
        { "人物属性/炼器加成", 207 }, 

        { "特殊效果/初始冷却", 301 }, 
        { "特殊效果/治疗效果", 302 }, 
        { "特殊效果/战斗后回复", 303 }, 
        { "特殊效果/重生几率", 304 }, 

        { "特殊效果/释放速度", 305 }, 
        { "特殊效果/冷却速度", 306 },
        { "特殊效果/无法行动", 307 }, 
        { "特殊效果/混乱", 308 }, 
        { "特殊效果/伤害加成", 309 }, 
        { "特殊效果/吸血", 310 }, 
        { "特殊效果/反伤", 311 }, 
        { "特殊效果/反击", 312 }, 
        { "特殊效果/受到伤害", 313 }, 
        { "特殊效果/暴击伤害", 314 }, 
        { "特殊效果/斩杀", 315 },
        { "特殊效果/自爆", 316 },
        { "特殊效果/坚韧", 317 },
        { "特殊效果/诅咒", 318 },
    };

    /// <summary>
    /// Maps 加 to + and 乘 to ×. The dictionary indexer throws KeyNotFoundException for any other
    /// OperatorStr value.
    /// </summary>
    public string getOperateString(){
        Dictionary<OperatorStr,string> dic = new Dictionary<OperatorStr, string>(){
            {OperatorStr.加,"+"},
            {OperatorStr.乘,"×"},
        };
        return dic[operatorStr];
    }
}


/// <summary>
/// Serialized entry pairing a BattleState with a float rate and an isResistance flag.
/// </summary>
[System.Serializable]
public class StateRate{
    public BattleState State;
    public float rate;
    public bool isResistance;
}

/// <summary>
/// Serialized entry pairing another RoleSkill with a float rate; both EquipItem and RoleSkill hold
/// lists of these.
/// </summary>
[System.Serializable]
public class AttachSkill{
    public RoleSkill skill;
    public float rate;
}
