/*
 * Combat rules for pairs of UnitQuick, held in a Singleton with no fields, so every result comes
 * from the units, skills and UnityEngine.Random rolls. Stat rolls share one modifier chain: a
 * numeric type code is passed through the unit's setStateUp or setAttrUp and then setSkillAttrUp.
 * State effects follow a set path: isAttachState sums chances through getUnitStatesRate and
 * getSkillStatesRate, rolls each, and hands copies to addState; updateState later ticks them down,
 * deals damage over time and writes to a battle log Text.
 */
using Script.Model;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Script.Battle
{
    public class BattleLogic : Singleton<BattleLogic>
    {
        // 获取附加技能
        public BattleSkill getAttachSkill(UnitQuick unit, int attachTime)
        {
            // Skills and their attach entries roll in list order and the first success returns a
            // new BattleSkill; null means none hit. Each attachTime lowers the chance by 0.1, so
            // rate 0.5 with attachTime 2 gives 0.3, and from attachTime 5 that entry can no longer
            // trigger.
            BattleSkill battleSkill = null;
            foreach (RoleSkill skill in unit.skills)
            {
                foreach(AttachSkill attachSkill in skill.attachSkills)
                {
                    float rate = Random.Range(0f, 1f);
                    if (rate < attachSkill.rate - attachTime * 0.1)
                    {
                        battleSkill = new BattleSkill(attachSkill.skill);
                        return battleSkill;
                    }
                }
            }
            return battleSkill;
        }

        // 获取暴击结果
        public bool isCritical(UnitQuick orignUnit, UnitQuick targetUnit, BattleSkill curSkill)
        {
            // Crit chance is the attacker's cri after its 104 state modifiers, then the target's
            // 107 attribute modifiers, then the skill's 104 modifiers.
            float cri = orignUnit.setStateUp(104, orignUnit.cri);
            cri = targetUnit.setAttrUp(107, cri);
            cri = setSkillAttrUp(104, cri, curSkill);
            // The int overload of Random.Range excludes its upper bound, so the roll is 1 to 99:
            // cri 0.3 crits on 1 to 29 (29 of 99), cri 1 or more always crits, 0.01 or less never.
            bool cirtDamage = Random.Range(1, 100) < cri * 100;
            return cirtDamage;
        }

        // 修改技能自变量
        public float setSkillAttrUp(int type, float value, BattleSkill skill)
        {
            // Every matching attribute applies in list order, so mixed kinds depend on order: 0.2
            // with +0.1 then ×2 gives 0.6, with ×2 then +0.1 gives 0.5.
            foreach (ObjectAttribute attribute in skill.CurAttribute)
            {
                if (attribute.type == type)
                {
                    switch (attribute.operatorStr)
                    {
                        case OperatorStr.乘:
                            value *= attribute.value;
                            break;
                        case OperatorStr.加:
                            value += attribute.value;
                            break;
                        default:
                            break;

                    }
                }
            }
            return value;
        }

        // 附加状态
        public void addState(UnitQuick unit, BattleState state)
        {
            bool isInState = false;
            // A state already present is matched by Name; each match gains the new Duration and
            // the passed object is dropped, keeping the existing DamagePerTime.
            foreach (BattleState reState in unit.state)
            {
                if (reState.Name == state.Name)
                {
                    reState.CurDuration += state.Duration;
                    isInState = true;
                }
            }
            if (!isInState)
            {
                if (state.isDamage)
                {
                    // Fixed once from the receiving unit's atk and truncated: atk 55 with
                    // damageRate 0.3 gives 16.
                    state.DamagePerTime = (int)(unit.atk * state.damageRate);
                }
                unit.state.Add(state);
            }
        }

        /// <summary>
        /// 更新状态
        /// </summary>
        /// <param name="unit">判定的单元</param>
        /// <param name="spandTime">至少能够更新的次数</param>
        /// <param name="battleLog">更新那个日志</param>
        public void updateState(UnitQuick unit, int spandTime, Text battleLog)
        {
            for (int i = 0; i < unit.state.Count; i++)
            {
                BattleState state = unit.state[i];
                if (state.isDamage)
                {
                    // Ticks no more than the remaining duration: CurDuration 2, spandTime 3,
                    // DamagePerTime 16 deals 32.
                    int hurtTimes = (state.CurDuration < spandTime ? state.CurDuration : spandTime);
                    int hurt = hurtTimes * state.DamagePerTime;
                    // Capped to leave 1 HP, so damage over time alone does not finish a unit; at
                    // 20 HP that 32 becomes 19.
                    if (hurt >= unit.currentHP)
                    {
                        hurt = unit.currentHP - 1;
                    }
                    unit.TakeDamage(hurt);

                    string unitTeam = "";
                    if (unit.isPlayer)
                    {
                        unitTeam =  "<color=green>"+unit.unitName+"</color>";
                    }
                    else
                    {
                        unitTeam =  "<color=red>" + unit.unitName + "</color>";
                    }
                    // Zero writes no line; a negative total is logged as healing with its sign
                    // flipped.
                    if (hurt > 0)
                    {
                        battleLog.text += unitTeam + state.dotLog + ",受到<color=red>" + hurt + "</color>伤害\n";
                    }
                    else if (hurt < 0)
                    {
                        battleLog.text += unitTeam + state.dotLog + ",回复<color=green>" + -hurt + "</color>生命\n";
                    }
                }
                // Every state, damaging or not, loses spandTime; one left at exactly 0 stays until
                // the next update.
                unit.state[i].CurDuration -= spandTime;
                if (unit.state[i].CurDuration < 0)
                {
                    unit.state.Remove(unit.state[i]);
                    // Steps back so the element that shifted into slot i after removal is not
                    // skipped.
                    i--;
                }
            }
        }

        // 判定技能是否有额外状态
        public string isAttachState(BattleSkill skill, UnitQuick orign, UnitQuick target)
        {
            Dictionary<BattleState, float> stateRates = new Dictionary<BattleState, float>();
            // Self-targeted skills skip both units' contributions and use only the skill's own
            // rates.
            if (skill.target != SkillTarget.自身)
            {
                stateRates = getUnitStatesRate(orign, false, stateRates);
                // The attacker's non-resistance rates and the target's resistance rates are summed
                // into the same per-state entry.
                stateRates = getUnitStatesRate(target, true, stateRates);
            }
            stateRates = getSkillStatesRate(skill, stateRates);
            string additionStr = "";
            float selectRate;
            foreach (KeyValuePair<BattleState, float> kvp in stateRates)
            {
                // Each state rolls on its own, so one skill can apply several; a summed rate above
                // 1 always applies, 0 or less never.
                selectRate = Random.Range(0f, 1f);
                if(selectRate < kvp.Value)
                {
                    // The target gets its own copy, so each unit counts its duration alone.
                    BattleState state = Object.Instantiate(kvp.Key);
                    state.CurDuration = state.Duration;
                    addState(target, state);
                    additionStr += "," + kvp.Key.BattleLog;
                }
            }
            // Empty when nothing applied; otherwise each applied state's BattleLog, each prefixed
            // by a comma.
            return additionStr;
        }

        // 获取单位的状态几率
        public Dictionary<BattleState, float> getUnitStatesRate(UnitQuick unit, bool isResistance, Dictionary<BattleState, float> stateRates)
        {
            // Adds rates from passive skills, the equipped item and each texing feature into the
            // passed dictionary, changed in place and returned. Only entries whose isResistance
            // matches count, and sources add up: 0.1 from a passive plus 0.05 from equipment gives
            // 0.15.
            foreach (RoleSkill skill in unit.skills)
            {
                if (skill.type == SkillTypes.被动)
                {
                    foreach (StateRate state in skill.StateRate)
                    {
                        if (state.isResistance != isResistance) continue;
                        if (stateRates.ContainsKey(state.State))
                        {
                            stateRates[state.State] += state.rate;
                        }
                        else
                        {
                            stateRates[state.State] = state.rate;
                        }
                    }
                }
            }
            if(!string.IsNullOrEmpty(unit.equip))
            {
                // The value stored for unit.equip must be an EquipItem, or the cast throws.
                EquipItem skill = (EquipItem)Singleton<GlobalStoreMgr>.Instance.preloadDic[unit.equip];
                foreach (StateRate state in skill.StateRate)
                {
                    if (state.isResistance != isResistance) continue;
                    if (stateRates.ContainsKey(state.State))
                    {
                        stateRates[state.State] += state.rate;
                    }
                    else
                    {
                        stateRates[state.State] = state.rate;
                    }
                }
            }
            if (unit.texing.Count != 0)
            {
                foreach (string texingId in unit.texing)
                {
                    FeatureBase feature = Singleton<GlobalStoreMgr>.Instance.preloadFeature[texingId];
                    foreach (StateRate state in feature.StateRate)
                    {
                        if (state.isResistance != isResistance) continue;
                        if (stateRates.ContainsKey(state.State))
                        {
                            stateRates[state.State] += state.rate;
                        }
                        else
                        {
                            stateRates[state.State] = state.rate;
                        }
                    }
                }
            }
            return stateRates;
        }

        // 获取技能的状态几率
        public Dictionary<BattleState, float> getSkillStatesRate(BattleSkill skill, Dictionary<BattleState, float> stateRates)
        {
            // Passive skills add nothing here, since their rates come through getUnitStatesRate;
            // resistance entries are always skipped.
            if (skill.type != SkillTypes.被动)
            {
                foreach (StateRate state in skill.StateRate)
                {
                    if (state.isResistance) continue;
                    if (stateRates.ContainsKey(state.State))
                    {
                        stateRates[state.State] += state.rate;
                    }
                    else
                    {
                        stateRates[state.State] = state.rate;
                    }
                }
            }
            return stateRates;
        }

        // 判定是否在眩晕状态
        public bool canMove(UnitQuick unit)
        {
            // Any attribute of type 307 on any current state blocks movement.
            foreach (BattleState state in unit.state)
            {
                foreach (ObjectAttribute attribute in state.Attribute)
                {
                    if (attribute.type == 307)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        // 获取闪避共计
        public bool isEvade(UnitQuick orignUnit, UnitQuick targetUnit, BattleSkill curSkill)
        {
            if(curSkill.target == SkillTarget.自身) return false;
            // Accuracy starts at 1 and takes the attacker's and skill's 106 modifiers; the
            // target's eva takes its 105 state modifiers.
            float evade_A = setTotalUp(106, 1f, orignUnit, curSkill);
            float evade_E = targetUnit.setStateUp(105, targetUnit.eva);
            // Evades when the 1 to 99 roll exceeds (accuracy − evasion)·100: 1 against 0.2 evades
            // on 81 to 99 (19 of 99); a gap of 0.99 or more never evades, 0 or less always does.
            bool isEvade = Random.Range(1, 100) > (evade_A - evade_E) * 100;
            return isEvade;
        }

        // 获取基础状态共计修改
        public float setTotalUp(int type, float value, UnitQuick unit, BattleSkill skill)
        {
            // Unit modifiers apply before skill ones, which matters when adding and multiplying
            // mix.
            value = unit.setAttrUp(type, value);
            value = setSkillAttrUp(type, value, skill);
            return value;
        }
    }
}
