/*
 * Holds one skill's battle state, built from a RoleSkill. The settings are copied in, and the
 * cooldown and release-time counters then change as the battle loop spends time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class BattleSkill
{
    public string Name;
    public string Description;
    public string Notes;
    public int ItemRarity;
    public SkillTarget target;
    public SkillTypes type;
    public SkillElement element;
    public int comboMaxTime;
    public float comboUp;
    public float comboRate;
    public int comboInterval;
    public int curComboTime;
    public List<float> combo;
    public List<StateRate> StateRate;//攻击造成的状态 
    public List<ObjectAttribute> CurAttribute;
    public int Cooldown;
    float curCooldown;
    public int ReleaseTime;
    float curReleaseTime;
    public string damageExpression;
    /// <summary>
    /// CurCooldown and CurReleaseTime are floats while Cooldown and ReleaseTime are ints, so the
    /// battle loop can subtract elapsed time from the counters.
    /// </summary>
    public float CurCooldown { get => curCooldown; set => curCooldown = value; }
    public float CurReleaseTime { get => curReleaseTime; set => curReleaseTime = value; }
    public AnimationClip ac;
    public BattleSkill(RoleSkill skill)
    {
        Name = skill.Name;
        Description = skill.Description;
        Notes = skill.Notes;
        ItemRarity = skill.ItemRarity;
        Cooldown = skill.Cooldown;
        curCooldown = skill.CurCooldown;
        ReleaseTime = skill.ReleaseTime;
        CurReleaseTime = skill.CurReleaseTime;
        damageExpression = skill.damageExpression;
        this.target = skill.Target;
        this.element = skill.Element;
        this.type = skill.type;
        this.ac = skill.ac;

        this.comboMaxTime = skill.comboMaxTime;
        this.comboUp = skill.comboUp;
        this.comboRate = skill.comboRate;
        this.comboInterval = skill.comboInterval;
        // The combo counter starts at 1 on each new battle copy instead of being taken from the
        // source skill.
        this.curComboTime = 1;

        // These lists are assigned by reference, so this battle skill and its RoleSkill share the
        // same list objects.
        this.StateRate = skill.StateRate;
        this.CurAttribute = skill.CurAttribute;
    }
}
