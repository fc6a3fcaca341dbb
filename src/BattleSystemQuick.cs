/*
 * Runs a whole one-on-one fight in a single synchronous call and reports the outcome through a
 * callback. fight, fightBoss or testFight load the two Role records. SetupBattle then builds
 * UnitQuick units, per-side BattleSkill lists with part-charged cooldowns, and an opening basic
 * attack. Battle advances a simulated clock until isEnd is set; each step either fires the skill
 * with the shorter remaining release time or resolves a clash between two near-simultaneous damage
 * skills. actionSkill applies one skill and recurses for counters, extra attacks and
 * self-destruct, and processEnd writes results to the UI, the Role records, the history log and
 * fightResult. Fields such as isEnd, isCri and the current skills carry state between these
 * methods, so the call order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Script.Battle;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class BattleSystemQuick : MonoBehaviour
{
    /// <summary>
    /// 战斗日志控件
    /// </summary>
    public UnityEngine.UI.Text BattleLog;

    /// <summary>
    /// 战斗逻辑
    /// </summary>
    private BattleLogic _battleLogic;

    /// <summary>
    /// 主角实例
    /// </summary>
    public GameObject PlayerGo;

    /// <summary>
    /// 敌人实例
    /// </summary>
    public GameObject EnemyGo;

    /// <summary>
    /// 允许主角战斗
    /// </summary>
    private bool canMove = true;

    /// <summary>
    /// 战斗数据
    /// </summary>
    private Role player;

    /// <summary>
    /// Role records of the two fighters; processEnd writes battleStatus back onto them and reads
    /// their names, grades and gang ids for the result.
    /// </summary>
    private Role enemy;

    /// <summary>
    /// 主角战斗单位
    /// </summary>
    private UnitQuick playerUnit;

    /// <summary>
    /// 敌人战斗单位
    /// </summary>
    private UnitQuick enemyUnit;

    /// <summary>
    /// 当前释放的主角技能
    /// </summary>
    private BattleSkill _curPlaySkill;

    /// <summary>
    /// 当前释放的敌人技能
    /// </summary>
    private BattleSkill _curEnemySkill;

    /// <summary>
    /// Non-passive skills of each side, built in SetupBattle and sorted by base Cooldown; GetSkill
    /// draws from them and moves the chosen skill to the end, and updateCooldown ticks every entry
    /// after each step.
    /// </summary>
    private List<BattleSkill> _playerSkillList;
    private List<BattleSkill> _enemySkillList;

    private List<string> battleLog;
    //战斗结束
    private bool isEnd = false;


    /// <summary>
    /// Receives the dictionary built in processEnd; every key and value is a string, e.g. "win" is
    /// "1" when the enemy was the one defeated.
    /// </summary>
    public delegate void FightResult(Dictionary<string, string> data);

    /// <summary>
    /// Must be assigned before a fight ends, since processEnd invokes it directly as its last step.
    /// </summary>
    public FightResult fightResult;

    /// <summary>
    /// Helper skills recreated in SetupBattle. pause and enemyPause fill a side's turn after it
    /// loses a clash and are recognised by identity so actionSkill does nothing for them. hitback
    /// is cast by a target whose 反击 roll succeeds, and selfBoom by a target with 涅槃 that takes a
    /// lethal hit.
    /// </summary>
    private BattleSkill pause;
    private BattleSkill enemyPause;
    private BattleSkill hitback;
    private BattleSkill selfBoom;
    /// <summary>
    /// Set by every getDamage call and read right after in actionSkill to pick the critical-hit log
    /// text; any getDamage call in between overwrites it.
    /// </summary>
    private bool isCri;

    /// <summary>
    /// dic must hold "player", "enemy" and "showDetail", or the indexer throws
    /// KeyNotFoundException. A "type" of 1 takes the enemy from the preloaded bosses and sets its
    /// grade from bossData levels. The whole battle, including the callback, runs before this
    /// returns.
    /// </summary>
    public void fight(Dictionary<string, int> dic, FightResult result)
    {
        fightResult = result;
        player = Singleton<GlobalDataMgr>.Instance.getRole(dic["player"]);
        if (dic.ContainsKey("type") && dic["type"] == 1)
        {
            enemy = Singleton<GlobalStoreMgr>.Instance.preloadBoss[dic["enemy"]];
            enemy.grade = Singleton<GlobalDataMgr>.Instance.bossData.levels[dic["enemy"]];
        }
        else
        {
            enemy = Singleton<GlobalDataMgr>.Instance.getRole(dic["enemy"]);
        }

        // Any other showDetail value leaves the parent object as it is, but the log text and
        // sliders are still written.
        if (dic["showDetail"] == 1)
        {
            transform.parent.gameObject.SetActive(true);
        }

        SetupBattle();

        Battle();
    }

    /// <summary>
    /// Behaves exactly like fight; the boss path is chosen only by dic["type"] being 1.
    /// </summary>
    public void fightBoss(Dictionary<string, int> dic, FightResult result)
    {
        fight(dic, result);
    }

    /// <summary>
    /// Skips the GlobalDataMgr lookups and always shows the parent object; reload runs here and
    /// again inside SetupBattle.
    /// </summary>
    public void testFight(Role player, Role enemy)
    {
        reload();
        // A test fight has no result to hand on, and must not run the last fight's callback.
        fightResult = data => { };
        transform.parent.gameObject.SetActive(true);
        this.player = player;
        this.enemy = enemy;
        SetupBattle();
        Battle();
    }

    /// <summary>
    /// Replays a stored fight without simulating it. logId indexes battleHistoryLog, which
    /// processEnd appends to in order, so the "logId" value from a result dictionary points back to
    /// that fight's entry.
    /// </summary>
    public void showBattleLog(int logId)
    {
        var battle = Singleton<GlobalBattleMgr>.Instance.battleHistoryLog[logId];
        transform.parent.gameObject.SetActive(true);
        setRoleInfo(PlayerGo, battle.player);
        setRoleInfo(EnemyGo, battle.enemy);
        BattleLog.text = battle.log;
        PlayerGo.transform.Find("attr").Find("Slider").Find("Text").GetComponent<Text>().text = battle.playerHpStr;
        PlayerGo.transform.Find("attr").Find("Slider").GetComponent<Slider>().value = battle.playerHpPer;
        EnemyGo.transform.Find("attr").Find("Slider").Find("Text").GetComponent<Text>().text = battle.enemyHpStr;
        EnemyGo.transform.Find("attr").Find("Slider").GetComponent<Slider>().value = battle.enemyHpPer;
        EnemyGo.transform.Find("afterStatus").GetComponent<Text>().text = battle.enemyAfterStatus;
        PlayerGo.transform.Find("afterStatus").GetComponent<Text>().text = battle.playerAfterStatus;
    }

    /// <summary>
    /// 释放技能
    /// </summary>
    private void actionSkill(UnitQuick orignUnit, UnitQuick targetUnit, BattleSkill curSkill, string extLog = "", int attachTime = 0)
    {
        // Resolves one use of curSkill by orignUnit against targetUnit. The steps run in order:
        // confusion, evasion, state attachment, damage or healing, lifesteal, reflect, counter
        // roll, execute and the last-stand checks, then the HP change and, on a kill, processEnd.
        // Counters, self-destruct and extra attacks recurse into this method, and the isEnd checks
        // stop every level once someone has fallen.
        if (isEnd) return;
        // A pause placeholder, or a unit that canMove rejects, loses the action without a log
        // line.
        if (curSkill == pause || curSkill == enemyPause || !_battleLogic.canMove(orignUnit)) return;
        var uiColor = orignUnit.isPlayer ? "#33a3dc" : "red";
        var log = "<color=" + uiColor + ">【" + orignUnit.unitName + "】</color>";
        // The combo count is shown only from the second hit on, e.g. curComboTime 3 appends 第3次.
        var comboStr = curSkill.curComboTime > 1 ? "第" + curSkill.curComboTime + "次" : "";
        var skillName = Singleton<GlobalDataMgr>.Instance.renderString(curSkill.Name, curSkill.ItemRarity);
        var releaseSkillName = "使用了" + skillName + comboStr;
        var attachStateLog = "";

        // The 混乱 value is compared with a uniform roll in [0,1], so it works as a probability; 0
        // or less never confuses.
        var isHunluan = Random.Range(0f, 1f) < orignUnit.setAttrUp((int)UnitStateStandard.混乱, 0);

        if (isHunluan)
        {
            BattleLog.text += log + "<color=red>混乱了</color>\n";
        }

        // A non-empty extLog replaces the coloured name prefix in the log, so extra-attack lines
        // start with 附加.
        if (extLog != "") log = extLog;

        // Confusion flips targeting: a self-targeted skill then hits the opponent, and any other
        // skill hits the caster.
        if ((curSkill.target == SkillTarget.自身 && !isHunluan) ||
            (curSkill.target != SkillTarget.自身 && isHunluan))
        {
            targetUnit = orignUnit;
        }

        // An evaded skill stops here, before states, damage, counters or extra attacks.
        bool isEvade = _battleLogic.isEvade(orignUnit, targetUnit, curSkill);
        if (isEvade)
        {
            BattleLog.text += log + releaseSkillName + "，被对方<color=#50b7c1>闪避</color>了\n";
            return;
        }

        attachStateLog += _battleLogic.isAttachState(curSkill, orignUnit, targetUnit);
        isCri = false;
        // For a 回复 skill this amount becomes the heal before the 回复 modifier; a skill of type 无
        // yields 0.
        int damage = getDamage(orignUnit, targetUnit, curSkill);
        var lingGenUpStr = lingGenUp(orignUnit, curSkill) ? "<color=#f58220>(" + curSkill.element + "▴)</color>" : "";

        string attackTypeStr = "";
        string stealHealth = "";
        string fantanStr = "";
        BattleSkill attachSkill = null;
        BattleSkill backDamageSkill = null;
        if (curSkill.type == SkillTypes.伤害)
        {
            if (isCri)
            {
                attackTypeStr = "，造成了<color=red><size=30>" + damage + "</size></color>" + lingGenUpStr + "<color=red>暴击</color>伤害";
            }
            else
            {
                attackTypeStr = "，造成了<color=red>" + damage + "</color>" + lingGenUpStr + "伤害";
            }


            // Lifesteal, reflect, counter and extra attack apply only to skills not aimed at the
            // caster; after confusion targetUnit can still be the caster here.
            if (curSkill.target != SkillTarget.自身)
            {
                var stealPer = orignUnit.setAttrUp((int)UnitStateStandard.吸血, 0);
                // selfBoom is excluded, so a self-destruct never heals its caster. Negative damage
                // heals: 200 damage with 吸血 0.15 restores 30 HP before the hit itself lands.
                if (stealPer > 0 && curSkill != selfBoom)
                {
                    var stealBlood = (int)(damage * stealPer);
                    if (stealBlood > 0) stealHealth = ",吸取了<color=#b2d235>" + stealBlood + "</color>生命";
                    orignUnit.TakeDamage(-stealBlood);
                }

                var backPer = targetUnit.setAttrUp((int)UnitStateStandard.反弹, 0);
                if (backPer > 0)
                {
                    var backDamage = (int)(damage * backPer);
                    if (backDamage > 0)
                    {
                        // Reflect is capped so the attacker keeps at least 1 HP: with 50 HP left
                        // and 80 reflected, only 49 is dealt.
                        if (orignUnit.currentHP <= backDamage)
                            backDamage = orignUnit.currentHP - 1;
                        orignUnit.TakeDamage(backDamage);
                        fantanStr = ",受到<color=red>" + backDamage + "</color>反弹伤害";
                    }
                }


                var backPer1 = targetUnit.setAttrUp((int)UnitStateStandard.反击, 0);
                if (backPer1 > 0)
                {
                    // A successful roll queues hitback, which the target casts back only if nobody
                    // dies from this hit.
                    if (Random.Range(0f, 1f) < backPer1)
                    {
                        backDamageSkill = hitback;
                    }
                }

                // attachTime carries the extra-attack chain depth into getAttachSkill; each
                // recursive extra attack passes it incremented by one.
                attachSkill = _battleLogic.getAttachSkill(orignUnit, attachTime);
            }
        }

        if (curSkill.type == SkillTypes.回复)
        {
            // The heal is scaled by the caster's 回复 value and then negated, so TakeDamage below
            // raises HP; the execute roll needs a 伤害 skill and so never applies to heals.
            damage = (int)orignUnit.setAttrUp((int)UnitStateStandard.回复, damage);
            attackTypeStr = "，回复了<color=#b2d235>" + damage + "</color>" + lingGenUpStr + "生命";
            damage = -damage;
        }

        BattleLog.text += log + releaseSkillName + attackTypeStr + attachStateLog + stealHealth + fantanStr + "\n";
        // hp is the target's projected HP after this hit, used by the execute check.
        int hp = targetUnit.currentHP - damage;
        // Execute: if the hit would leave the target alive but below 20% of max HP and below ten
        // times the attacker's atk, a 补刀 roll finishes it. E.g. max 1000, current 300 and 150
        // damage leave 150, below 200; with atk 20 the limit is 200, so on success damage becomes
        // 300.
        if (hp > 0 && Random.Range(0f, 1f) < _battleLogic.setSkillAttrUp((int)UnitStateStandard.补刀, 0, curSkill) &&
            curSkill.type == SkillTypes.伤害 && hp < targetUnit.maxHP * 0.2 && hp < orignUnit.atk * 10)
        {
            BattleLog.text += "额外造成<color=red><size=40>" + hp + "</size></color>伤害,并将其斩杀\n";
            damage = targetUnit.currentHP;
        }
        else
        {
            // Only a would-be-lethal blow reaches the 涅槃, 逆境 and jianren checks, which run in this
            // order and can each change damage.
            if (damage >= targetUnit.currentHP)
            {
                // 涅槃: a target above 1 HP takes the hit and then casts selfBoom back. Its
                // multiplier comes from the 涅槃 value: 0.8 gives the expression atk1*0.8, which
                // damageExpression reads as 0.8 times atk.
                var checkFire = targetUnit.setAttrUp((int)UnitStateStandard.涅槃, 0);
                if (checkFire > 0 && targetUnit.currentHP > 1)
                {
                    selfBoom.damageExpression = "atk1*" + checkFire;
                    targetUnit.TakeDamage(damage);
                    actionSkill(targetUnit, orignUnit, selfBoom);
                }

                // On a 逆境 success maxHP is reset from the soul's getHP() and damage turns
                // negative, so the target ends at the new maxHP: max 800 and current 100 give
                // damage -700.
                if (Random.Range(0f, 1f) < targetUnit.setAttrUp((int)UnitStateStandard.逆境, 0))
                {
                    var addPer = 1f;
                    var uiColor1 = targetUnit.isPlayer ? "green" : "red";
                    targetUnit.maxHP = (int)(targetUnit.soul.getHP() * addPer);
                    BattleLog.text += "<color=" + uiColor1 + ">" + targetUnit.unitName +
                                      "</color><color=yellow><size=35>涅槃重生</size></color>，获得了" +
                                      targetUnit.maxHP +
                                      "生命\n";
                    damage = -((int)(targetUnit.maxHP * addPer) - targetUnit.currentHP);
                }

                // Each jianren charge turns a lethal hit into one that leaves 1 HP; it is skipped
                // when 逆境 already made damage negative.
                if (targetUnit.jianren > 0 && damage > 0)
                {
                    targetUnit.jianren--;
                    damage = targetUnit.currentHP - 1;
                    string uiColor1 = targetUnit.isPlayer ? "green" : "red";
                    if (!isEnd)
                        BattleLog.text += "<color=" + uiColor1 + ">" + targetUnit.unitName + "</color>保留了一口气\n";
                }
            }
        }


        // A recursive call may already have ended the fight; returning here stops the fallen unit
        // from being hit again and processEnd from running a second time.
        if (isEnd) return;
        // TakeDamage's return value is used as the death flag.
        isEnd = targetUnit.TakeDamage(damage);


        if (isEnd)
        {
            // 诅咒 on the fallen target hurts the killer by a share of the killer's maxHP, capped by
            // the killer's current HP and by ten times the target's atk. E.g. max 1000 and 诅咒 0.3
            // give 300, current HP 250 caps it at 250, and target atk 20 caps it at 200. It is
            // subtracted from currentHP directly.
            var posion = targetUnit.setAttrUp((int)UnitStateStandard.诅咒, 0);
            if (posion > 0)
            {
                int revHp = (int)(orignUnit.maxHP * posion);
                if (revHp > orignUnit.currentHP)
                {
                    revHp = orignUnit.currentHP;
                }

                if (revHp > targetUnit.atk * 10)
                {
                    revHp = targetUnit.atk * 10;
                }

                orignUnit.currentHP -= revHp;
                BattleLog.text += log + "受到了<color=red>" + revHp + "</color><color=#8552a1>诅咒</color>伤害\n";
            }

            processEnd(orignUnit, targetUnit);
        }
        else
        {
            // The counter comes before the extra attack; both need the target to have survived,
            // and each is a full recursive call that can chain further.
            if (backDamageSkill != null) actionSkill(targetUnit, orignUnit, backDamageSkill);
            if (attachSkill != null)
            {
                actionSkill(orignUnit, targetUnit, attachSkill, "附加", ++attachTime);
            }
        }
    }

    /// <summary>
    /// 处理最终结算
    /// </summary>
    /// <param name="orignUnit"></param>
    /// <param name="targetUnit"></param>
    private void processEnd(UnitQuick orignUnit, UnitQuick targetUnit)
    {
        // orignUnit is the winner and targetUnit the loser. The method writes the HP text and
        // sliders, applies gang effects, updates both Role records, stores the history entry and
        // finally invokes fightResult.
        var uiColor1 = orignUnit.isPlayer ? "green" : "red";
        var uiColor2 = targetUnit.isPlayer ? "green" : "red";
        BattleLog.text += "<size=40><color=" + uiColor1 + ">" + orignUnit.unitName + "</color>击败了<color=" + uiColor2 +
                          ">" +
                          targetUnit.unitName + "</color></size>\n";
        var hpStr1 = playerUnit.currentHP + "/" + playerUnit.maxHP;
        PlayerGo.transform.Find("attr").Find("Slider").Find("Text").GetComponent<Text>().text = hpStr1;
        // Decimal division gives the exact fraction before the cast to float, e.g. 150/600 gives
        // 0.25; a maxHP of 0 would throw DivideByZeroException.
        var value1 = (float)((decimal)playerUnit.currentHP / playerUnit.maxHP);
        PlayerGo.transform.Find("attr").Find("Slider").GetComponent<Slider>().value = value1;
        var hpStr2 = enemyUnit.currentHP + "/" + enemyUnit.maxHP;
        EnemyGo.transform.Find("attr").Find("Slider").Find("Text").GetComponent<Text>().text = hpStr2;
        var value2 = (float)((decimal)enemyUnit.currentHP / enemyUnit.maxHP);
        EnemyGo.transform.Find("attr").Find("Slider").GetComponent<Slider>().value = value2;

        // A 血煞殿 member on either side converts part of the opponent's missing HP into lingqi,
        // whether it won or lost.
        if (Singleton<GlobalDataMgr>.Instance.gangs[player.SuoShu].comeFrom == "血煞殿")
        {
            convertLingQi(playerUnit, enemyUnit);
        }

        if (Singleton<GlobalDataMgr>.Instance.gangs[enemy.SuoShu].comeFrom == "血煞殿")
        {
            convertLingQi(enemyUnit, playerUnit);
        }


        // battleStatus is current HP plus 耐久 times maxHP, as a fraction of the Role's getHP().
        // E.g. current 300, 耐久 0.1, max 1000 and getHP 1000 give 0.4.
        player.battleStatus = (float)(playerUnit.currentHP + playerUnit.setAttrUp((int)UnitStateStandard.耐久, 0) * playerUnit.maxHP) /
                              player.getHP();
        enemy.battleStatus =
            (float)(enemyUnit.currentHP + enemyUnit.setAttrUp((int)UnitStateStandard.耐久, 0) * enemyUnit.maxHP) / enemy.getHP();
        var dic = new Dictionary<string, string>();
        string fPStatus = "";
        string fEStatus = "";
        // The loser's zhanBai() result becomes its shown status and its estatus or pstatus value,
        // and must be a key of afterStatusMap or the lookup throws; the winner is reported as 0
        // and 未受伤.
        if (!targetUnit.isPlayer)
        {
            int statusId = enemy.zhanBai();
            fPStatus = "未受伤";
            fEStatus = afterStatusMap[statusId];
            dic["win"] = "1";
            dic["pstatus"] = "0";
            dic["estatus"] = statusId.ToString();
        }
        else
        {
            int statusId = player.zhanBai();
            fPStatus = afterStatusMap[statusId];
            fEStatus = "未受伤";
            dic["win"] = "0";
            dic["estatus"] = "0";
            dic["pstatus"] = statusId.ToString();
        }

        EnemyGo.transform.Find("afterStatus").GetComponent<Text>().text = fEStatus;
        PlayerGo.transform.Find("afterStatus").GetComponent<Text>().text = fPStatus;
        dic["pname"] = player.name;
        dic["pgrade"] = player.getJingJie(-1);
        dic["pmhp"] = playerUnit.maxHP.ToString();
        dic["pchp"] = playerUnit.currentHP.ToString();
        dic["ename"] = enemy.name;
        dic["egrade"] = enemy.getJingJie(-1);
        dic["emhp"] = enemyUnit.maxHP.ToString();
        dic["echp"] = enemyUnit.currentHP.ToString();
        // logId is the index the new entry is about to take, so it is read before Add.
        dic["logId"] = Singleton<GlobalBattleMgr>.Instance.battleHistoryLog.Count.ToString();
        Singleton<GlobalBattleMgr>.Instance.battleHistoryLog.Add(new BattleHistoryLog(playerUnit, enemyUnit,
            BattleLog.text, value1, hpStr1, value2, hpStr2, fPStatus, fEStatus));

        // A 幽冥府 winner with fewer than 6 skills has an 8% chance (Random.Range(0, 100) yields 0 to
        // 99) to copy one random skill id from the loser. An id it already has is not added, and
        // only a soul with SuoShu 1 gets an on-screen event.
        if (Singleton<GlobalDataMgr>.Instance.gangs[orignUnit.soul.SuoShu].comeFrom == "幽冥府" &&
            orignUnit.soul.skills.Count < 6 && Random.Range(0, 100) < 8 && targetUnit.soul.skills.Count > 0)
        {
            var oringn = orignUnit.soul;
            var target = targetUnit.soul;
            var targetSkillMaxId = Random.Range(0, target.skills.Count);
            var skillId = target.skills[targetSkillMaxId];
            if (!oringn.skills.Contains(skillId))
            {
                oringn.skills.Add(skillId);
                if (oringn.SuoShu == 1)
                {
                    var skill = Singleton<GlobalStoreMgr>.Instance.preloadSkill[skillId];
                    var skillName = Singleton<GlobalDataMgr>.Instance.renderString(skillId, skill.ItemRarity);
                    var log = "【" + oringn.name + "】偷取了功法 " + skillName;
                    Singleton<GlobalUiMgr>.Instance.showEvent(0, log, false);
                }
            }
        }


        // Called last, after the history entry is stored, so a listener can pass the given logId
        // to showBattleLog.
        fightResult(dic);
    }

    private void convertLingQi(UnitQuick xi, UnitQuick ta)
    {
        // Half of the opponent's missing HP becomes spiritual energy, and the message shows it.
        var xiao = ta.maxHP - ta.currentHP;
        // Integer division drops the odd point: 101 missing HP gives 50.
        xi.soul.lingqi += xiao / 2;
        if (xi.soul.SuoShu == 1)
        {
            var log = "【" + xi.soul.name + "】转化了灵气 +" + xiao / 2;
            Singleton<GlobalUiMgr>.Instance.showEvent(0, log, false);
        }
    }

    /// <summary>
    /// 获取战斗技能
    /// </summary>
    /// <param name="skillList"></param>
    /// <returns></returns>
    private BattleSkill GetSkill(ref List<BattleSkill> skillList, BattleSkill curSkill)
    {
        // Which side acts is found from the skill list passed in.
        var from = skillList == _playerSkillList ? playerUnit : enemyUnit;
        // A side that canMove rejects gets null, and Battle treats that side as idle for this
        // step.
        if (!_battleLogic.canMove(from)) return null;
        // A combo skill repeats instead of drawing a new one while curComboTime is below
        // comboMaxTime and the roll is under comboRate. The repeat waits comboInterval and keeps
        // its running cooldown; once the combo stops, the count resets to 1.
        if (curSkill != null)
        {
            float rate = UnityEngine.Random.Range(0, 1f);
            if (curSkill.comboMaxTime > 1 && curSkill.curComboTime < curSkill.comboMaxTime &&
                rate < curSkill.comboRate)
            {
                curSkill.curComboTime++;
                curSkill.CurReleaseTime = curSkill.comboInterval;
                return curSkill;
            }

            curSkill.curComboTime = 1;
        }


        BattleSkill skill = null;

        // Every ready non-passive skill is equally likely to be picked; when none is ready the
        // result is null.
        var validSkill = new List<BattleSkill>();
        var maxMun = 0;
        foreach (var s in skillList)
        {
            // 不在CD内的技能才进队
            if (s.CurCooldown <= 0f && s.type != SkillTypes.被动)
            {
                validSkill.Add(s);
                maxMun++;
            }
        }

        if (maxMun == 0) return null;
        skill = validSkill[Random.Range(0, maxMun)];
        // Removing and re-adding moves the chosen skill to the end of the list.
        skillList.Remove(skill);
        if (skill.Cooldown == 0)
        {
            skill.CurCooldown = 0f;
        }
        else
        {
            // The cooldown covers the skill's release and combo time as well: Cooldown 5,
            // ReleaseTime 2 and comboInterval 1 give 8 before the 技能CD adjustment, since the same
            // elapsed time is ticked off it.
            skill.CurCooldown = from.setAttrUp((int)UnitStateStandard.技能CD, skill.Cooldown + skill.ReleaseTime + skill.comboInterval);
        }

        // CurReleaseTime is how long until this skill fires on Battle's clock, adjusted by 释放时间.
        skill.CurReleaseTime = from.setAttrUp((int)UnitStateStandard.释放时间, skill.ReleaseTime);
        skillList.Add(skill);
        return skill;
    }

    /// <summary>
    /// Queues a fixed skill, either an opening attack or a pause, to fire after releaseTime and
    /// resets its cooldown; the skill lists are untouched.
    /// </summary>
    private BattleSkill GetSkill(BattleSkill skill, int releaseTime)
    {
        skill.CurCooldown = skill.Cooldown;
        skill.CurReleaseTime = releaseTime;
        return skill;
    }

    /// <summary>
    /// Resets the per-fight flags and creates empty units; SetupBattle loads the units and rebuilds
    /// the skill lists and helper skills.
    /// </summary>
    private void reload()
    {
        isEnd = false;
        BattleLog.text = "";
        _curPlaySkill = null;
        _curEnemySkill = null;
        playerUnit = new UnitQuick();
        enemyUnit = new UnitQuick();
    }

    /// <summary>
    /// 初始化战斗实例
    /// </summary>
    private void SetupBattle()
    {
        reload();
        //战斗逻辑
        _battleLogic = Singleton<BattleLogic>.Instance;
        // Two separate pause objects let each side's pause carry its own CurReleaseTime and be
        // told apart by identity in actionSkill and in the clash check.
        pause = new BattleSkill(Resources.Load<RoleSkill>("Scriptable/Role/Skill/停顿"));
        enemyPause = new BattleSkill(Resources.Load<RoleSkill>("Scriptable/Role/Skill/停顿"));
        hitback = new BattleSkill(Resources.Load<RoleSkill>("Scriptable/Role/Skill/反击"));
        selfBoom = new BattleSkill(Resources.Load<RoleSkill>("Scriptable/Role/Skill/自爆"));
        playerUnit.Load(player);
        // isPlayer set only on playerUnit drives log colours and the win branch in processEnd.
        playerUnit.isPlayer = true;
        enemyUnit.Load(enemy);


        setRoleInfo(PlayerGo, playerUnit);
        setRoleInfo(EnemyGo, enemyUnit);
        _playerSkillList = new List<BattleSkill>();
        _enemySkillList = new List<BattleSkill>();
        foreach (RoleSkill rs in playerUnit.skills)
        {
            if (rs.type == SkillTypes.被动) continue;
            BattleSkill s = new BattleSkill(rs);
            // Each skill starts part-charged: its Cooldown is divided by a random 1.5 to 2.5 and
            // then adjusted by 初始CD, e.g. Cooldown 10 with divisor 2 starts at 5.
            float divisor = Random.Range(1.5f, 2.5f);
            float cd = s.Cooldown / divisor;
            cd = playerUnit.setAttrUp((int)UnitStateStandard.初始CD, cd);
            s.CurCooldown = cd;
            _playerSkillList.Add(s);
        }

        _playerSkillList.Sort((l, r) => l.Cooldown.CompareTo(r.Cooldown));

        foreach (RoleSkill rs in enemyUnit.skills)
        {
            if (rs.type == SkillTypes.被动) continue;
            BattleSkill s = new BattleSkill(rs);
            float divisor = Random.Range(1.5f, 2.5f);
            float cd = s.Cooldown / divisor;
            cd = enemyUnit.setAttrUp((int)UnitStateStandard.初始CD, cd);
            s.CurCooldown = cd;
            _enemySkillList.Add(s);
        }

        _enemySkillList.Sort((l, r) => l.Cooldown.CompareTo(r.Cooldown));
        //初始化先手技能
        //选出对战技能

        BattleSkill _attack = new BattleSkill(Resources.Load<RoleSkill>("Scriptable/Role/Skill/攻击"));
        BattleSkill _attack1 = new BattleSkill(Resources.Load<RoleSkill>("Scriptable/Role/Skill/攻击"));
        // The higher-level side opens with a basic attack due after 6 units and the other after 8.
        // On equal levels a roll of 1 to 99 gives the player the lead below 40 and the enemy from
        // 40 to 79; from 80 up neither gets an opening attack, and both draw from their lists in
        // the first step.
        if (playerUnit.unitLevel > enemyUnit.unitLevel)
        {
            _curPlaySkill = GetSkill(_attack, 6);
            _curEnemySkill = GetSkill(_attack1, 8);
        }
        else if (playerUnit.unitLevel < enemyUnit.unitLevel)
        {
            _curEnemySkill = GetSkill(_attack, 6);
            _curPlaySkill = GetSkill(_attack1, 8);
        }
        else
        {
            int randomFlag = Random.Range(1, 100);
            if (randomFlag < 40)
            {
                _curPlaySkill = GetSkill(_attack, 6);
                _curEnemySkill = GetSkill(_attack1, 8);
            }
            else if (randomFlag < 80)
            {
                _curEnemySkill = GetSkill(_attack, 6);
                _curPlaySkill = GetSkill(_attack1, 8);
            }
        }
    }

    private void setRoleInfo(GameObject go, UnitQuick role)
    {
        // Each Find path must exist under go, or GetComponent is called on null and throws.
        go.transform.Find("jingjie").GetComponent<Text>().text = role.unitLevelStr;
        go.transform.Find("name").Find("Name").GetComponent<Text>().text = role.unitName;
        go.transform.Find("attr").Find("atk").GetComponent<Text>().text = "攻击：" + role.atk;
        go.transform.Find("attr").Find("def").GetComponent<Text>().text = "防御：" + role.def;
        // Crit and evasion are stored as fractions and shown with one decimal, e.g. 0.125 shows
        // 12.5%.
        go.transform.Find("attr").Find("cri").GetComponent<Text>().text = "暴击：" + (role.cri * 100).ToString("0.0") + "%";
        go.transform.Find("attr").Find("eva").GetComponent<Text>().text = "闪避：" + (role.eva * 100).ToString("0.0") + "%";
        go.transform.Find("linggen").GetComponent<Text>().text = "灵根：" + string.Join(",", role.lingGen.ToArray());
        var list = new List<string>();
        var ss = "";
        foreach (RoleSkill roleskill in role.skills)
        {
            ss = Singleton<GlobalDataMgr>.Instance.renderString(roleskill.Name, roleskill.ItemRarity);
            list.Add(ss);
        }

        go.transform.Find("skill").GetComponent<Text>().text = "功法：" + string.Join(",",  list);
        list = new List<string>();
        foreach (var f in role.texing)
        {
            // Feature and equipment ids must be present in the preloaded dictionaries, or the
            // lookup throws.
            var feature = Singleton<GlobalStoreMgr>.Instance.preloadFeature[f];
            ss = Singleton<GlobalDataMgr>.Instance.renderString(feature.Name, feature.ItemRarity);
            list.Add(ss);
        }

        go.transform.Find("texing").GetComponent<Text>().text = "特性：" + string.Join(",", list);
        if (!string.IsNullOrEmpty(role.equip))
        {
            var equip = Singleton<GlobalStoreMgr>.Instance.preloadDic[role.equip];
            ss = Singleton<GlobalDataMgr>.Instance.renderString(equip.Name, equip.ItemRarity);
            go.transform.Find("equip").GetComponent<Text>().text = "装备：" + ss;
        }
        else
        {
            go.transform.Find("equip").GetComponent<Text>().text = "装备：";
        }
    }

    /// <summary>
    /// 战斗回合制
    /// </summary>
    private void Battle()
    {
        //战斗结束标志
        while (!isEnd)
        {
            // Only an empty slot draws a new skill; a queued skill keeps its remaining
            // CurReleaseTime across iterations.
            if (_curPlaySkill == null)
            {
                _curPlaySkill = GetSkill(ref _playerSkillList, _curPlaySkill);
            }


            if (_curEnemySkill == null)
            {
                _curEnemySkill = GetSkill(ref _enemySkillList, _curEnemySkill);
            }


            float spandTime = 0;

            //校验技能
            //其中一个技能为null 则直接结算
            if (_curPlaySkill == null && _curEnemySkill == null)
            {
                // When neither side can act, one time unit passes so cooldowns and states tick and
                // skills can become ready.
                spandTime = 1;
            }
            else if (_curPlaySkill == null && _curEnemySkill != null)
            {
                // With only one side queued, that side fires and the clock advances by its release
                // time.
                actionSkill(enemyUnit, playerUnit, _curEnemySkill);
                spandTime = _curEnemySkill.CurReleaseTime;
                _curEnemySkill = GetSkill(ref _enemySkillList, _curEnemySkill);
            }
            else if (_curPlaySkill != null && _curEnemySkill == null)
            {
                actionSkill(playerUnit, enemyUnit, _curPlaySkill);
                spandTime = _curPlaySkill.CurReleaseTime;
                _curPlaySkill = GetSkill(ref _playerSkillList, _curPlaySkill);
            }
            else
            {
                //同时释放
                if (Math.Abs(_curPlaySkill.CurReleaseTime - _curEnemySkill.CurReleaseTime) < 0.8 && _curPlaySkill != pause &&
                    _curEnemySkill != enemyPause && _curPlaySkill.type == SkillTypes.伤害 &&
                    _curEnemySkill.type == SkillTypes.伤害)
                {
                    // 双方都是攻击技能 比较攻击伤害 伤害大的压制对方
                    // 定义 参数0~1
                    // 情况1  某一方占伤害很大比例 压制是必然的
                    // 情况2  差距不大但有相对优势 压制概率大些
                    spandTime = _curPlaySkill.CurReleaseTime;
                    // The clash path needs both damage skills within 0.8 time units of each other,
                    // neither a pause. Both damages are rolled only to compare them; getDamage
                    // also overwrites isCri, and the winner's hit is rolled again inside
                    // actionSkill.
                    int damageA = getDamage(playerUnit, enemyUnit, _curPlaySkill);
                    int damageB = getDamage(enemyUnit, playerUnit, _curEnemySkill);
                    // damageRatio is A over B, or 100 when B is 0, so zero enemy damage counts as
                    // an overwhelming player edge.
                    float damageRatio = 100;
                    if (damageB != 0)
                    {
                        damageRatio = (float)damageA / damageB;
                    }

                    BattleLog.text += "<color=#78cdd1>法术碰撞</color>,";
                    int clashRoll = UnityEngine.Random.Range(1, 100);
                    int timeOffset = UnityEngine.Random.Range(1, 4);
                    // Suppression happens when one side deals more than twice the other or the 1
                    // to 99 roll is under 40; otherwise 40 to 69 cancels and 70 to 99 explodes.
                    // E.g. 120 against 100 gives ratio 1.2, so the roll decides.
                    if ((damageRatio < 0.5f || damageRatio > 2.0f) || clashRoll < 40)
                    {
                        BattleLog.text += _curPlaySkill.Name + "：" + damageA + "，" + _curEnemySkill.Name + "：" + damageB +
                                          "\n";
                        // 双方技能
                        if (damageA > damageB)
                        {
                            BattleLog.text += "<color=green>" + playerUnit.unitName + "</color>压制了对手\n";
                            actionSkill(playerUnit, enemyUnit, _curPlaySkill);
                            _curPlaySkill = GetSkill(ref _playerSkillList, _curPlaySkill);
                            // The loser's skill is dropped without firing, keeping its spent
                            // cooldown, and it waits as a pause for 1 to 3 units.
                            _curEnemySkill = GetSkill(enemyPause, timeOffset);
                        }
                        else
                        {
                            // Ties go to the enemy, since only a strictly larger damageA wins.
                            BattleLog.text += "<color=red>" + enemyUnit.unitName + "</color>压制了对手\n";
                            actionSkill(enemyUnit, playerUnit, _curEnemySkill);
                            _curPlaySkill = GetSkill(pause, timeOffset);
                            _curEnemySkill = GetSkill(ref _enemySkillList, _curEnemySkill);
                        }
                    }
                    else if (clashRoll < 70)
                    {
                        BattleLog.text += "伤害被抵消了\n";

                        // Both skills are wasted and replaced by pauses of their base ReleaseTime;
                        // the side with lower or equal damage waits 1 to 3 units longer.
                        if (damageA <= damageB)
                        {
                            _curPlaySkill = GetSkill(pause, _curPlaySkill.ReleaseTime + timeOffset);
                            _curEnemySkill = GetSkill(enemyPause, _curEnemySkill.ReleaseTime);
                        }
                        else
                        {
                            _curPlaySkill = GetSkill(pause, _curPlaySkill.ReleaseTime);
                            _curEnemySkill = GetSkill(enemyPause, _curEnemySkill.ReleaseTime + timeOffset);
                        }
                    }
                    else
                    {
                        //大爆炸
                        var totalDamage = (int)((damageA + damageB) * 1.5);
                        // The explosion deals 1.5 times the combined damage to both sides,
                        // truncated: 100 and 80 give 270.
                        BattleLog.text += "产生了大爆炸，";

                        // The HP checks run before the explosion damage is applied.
                        if (totalDamage >= playerUnit.currentHP && totalDamage >= enemyUnit.currentHP)
                        {
                            BattleLog.text += "产生了大爆炸，双方受到了<color=red><size=40>致命伤害</size></color>\n";
                            // A blast that would kill both leaves both at 1 HP instead, and the
                            // fight goes on.
                            playerUnit.currentHP = 1;
                            enemyUnit.currentHP = 1;
                        }
                        else if (totalDamage >= playerUnit.currentHP && totalDamage < enemyUnit.currentHP)
                        {
                            // Only the player falls, so the enemy is recorded as the winner.
                            playerUnit.TakeDamage(totalDamage);
                            enemyUnit.TakeDamage(totalDamage);
                            BattleLog.text += "双方受到了<color=red><size=40>" + totalDamage + "</size></color>伤害\n";
                            // isEnd is set directly, so the loop stops after this step's cooldown
                            // update.
                            isEnd = true;
                            processEnd(enemyUnit, playerUnit);
                        }
                        else if (totalDamage < playerUnit.currentHP && totalDamage >= enemyUnit.currentHP)
                        {
                            playerUnit.TakeDamage(totalDamage);
                            enemyUnit.TakeDamage(totalDamage);
                            BattleLog.text += "双方受到了<color=red><size=40>" + totalDamage + "</size></color>伤害\n";
                            isEnd = true;
                            processEnd(playerUnit, enemyUnit);
                        }
                        else
                        {
                            // Both survive and the fight continues.
                            playerUnit.TakeDamage(totalDamage);
                            enemyUnit.TakeDamage(totalDamage);
                            BattleLog.text += "双方受到了<color=red>" + totalDamage + "</color>伤害\n";
                        }


                        // After the blast both sides wait their base ReleaseTime as pauses.
                        _curPlaySkill = GetSkill(pause, _curPlaySkill.ReleaseTime);
                        _curEnemySkill = GetSkill(enemyPause, _curEnemySkill.ReleaseTime);
                    }
                }
                else
                {
                    //时间短的才出招 时间长的减去时间
                    if (_curPlaySkill.CurReleaseTime < _curEnemySkill.CurReleaseTime)
                    {
                        // Outside a clash the sooner skill fires and the other's remaining time
                        // shrinks by that amount; on equal times the enemy acts first. E.g. 2
                        // against 5: the player fires, the enemy has 3 left, and 2 units pass.
                        actionSkill(playerUnit, enemyUnit, _curPlaySkill);
                        _curEnemySkill.CurReleaseTime -= _curPlaySkill.CurReleaseTime;
                        spandTime = _curPlaySkill.CurReleaseTime;
                        _curPlaySkill = GetSkill(ref _playerSkillList, _curPlaySkill);
                    }
                    else
                    {
                        actionSkill(enemyUnit, playerUnit, _curEnemySkill);
                        _curPlaySkill.CurReleaseTime -= _curEnemySkill.CurReleaseTime;
                        spandTime = _curEnemySkill.CurReleaseTime;
                        _curEnemySkill = GetSkill(ref _enemySkillList, _curEnemySkill);
                    }
                }
            }

            // Negative elapsed time is clamped to 0, so cooldowns never grow back.
            if (spandTime < 0) spandTime = 0;
            //更新技能CD
            updateCooldown(spandTime);
            //更新BUFF
            updateState(spandTime);
        }
    }

    /// <summary>
    /// 为当前正在CD的技能 -=spandTime  并更新当前技能模板的CD
    /// </summary>
    /// <param name="spandTime"></param>
    private void updateCooldown(float spandTime)
    {
        foreach (var battleSkill in _playerSkillList)
        {
            // Cooldowns tick by the elapsed time and are floored at 0, where GetSkill treats the
            // skill as ready.
            battleSkill.CurCooldown -= spandTime;
            if (battleSkill.CurCooldown < 0f)
            {
                battleSkill.CurCooldown = 0f;
            }
        }

        foreach (var battleSkill in _enemySkillList)
        {
            battleSkill.CurCooldown -= spandTime;
            if (battleSkill.CurCooldown < 0f)
            {
                battleSkill.CurCooldown = 0f;
            }
        }
    }

    private void updateState(float spandTime)
    {
        // States stop updating once the fight is over; the elapsed time is truncated to int, so
        // 1.9 passes 1 and anything below 1 passes 0.
        if (isEnd) return;

        _battleLogic.updateState(playerUnit,(int) spandTime, BattleLog);
        _battleLogic.updateState(enemyUnit, (int)spandTime, BattleLog);
    }

    private double damageExpression(UnitQuick orignUnit, UnitQuick targetUnit, BattleSkill curSkill)
    {
        var exp = curSkill.damageExpression;

        double damage = 0;
        // Only the part after the first '*' is read: "atk1*1.5" gives 1.5 times the 攻击-adjusted
        // atk, and an expression without '*' gives plain atk; double.Parse uses the current
        // culture.
        var items = exp.Split('*');
        var atk = orignUnit.setStateUp((int)UnitStateStandard.攻击, orignUnit.atk);
        if (items.Length < 2)
        {
            damage = atk;
        }
        else
        {
            damage = double.Parse(items[1]) * atk;
        }

        return damage;
    }


    /// <summary>
    /// Maps each element to the id given to the attacker's setAttrUp for its element bonus;
    /// getDamage adds 50 to the same id for the target's resistance, e.g. 火 uses 2 and 52.
    /// </summary>
    Dictionary<SkillElement, int> elementMap = new Dictionary<SkillElement, int>
    {
        {SkillElement.水, 1},
        {SkillElement.火, 2},
        {SkillElement.土, 3},
        {SkillElement.风, 4},
        {SkillElement.雷, 5},
        {SkillElement.无, 6}
    };

    /// <summary>
    /// 获取技能伤害
    /// </summary>
    /// <param name="orignUnit"></param>
    /// <param name="targetUnit"></param>
    /// <param name="curSkill"></param>
    /// <returns></returns>
    private int getDamage(UnitQuick orignUnit, UnitQuick targetUnit, BattleSkill curSkill)
    {
        // The order is: base from the expression, a random spread, crit, root bonus, combo and
        // attacker element bonus. Skills not aimed at the caster then go through target
        // resistance, the defence formula, scaling bands and 免伤. A skill of type 无 deals 0.
        if (curSkill.type == SkillTypes.无) return 0;

        //目前直接 atk*X%
        var damage = damageExpression(orignUnit, targetUnit, curSkill);

        // The random factor spreads the result by up to 10% either way.
        damage *= Random.Range(0.9f, 1.1f);

        isCri = _battleLogic.isCritical(orignUnit, targetUnit, curSkill);
        //暴击减成
        if (isCri)
        {
            // The crit multiplier starts from the target's criBonus and is then adjusted by the
            // skill's and the attacker's 暴击 values.
            float cri = targetUnit.criBonus;
            cri = _battleLogic.setSkillAttrUp((int)UnitStateStandard.暴击, cri, curSkill);
            cri = orignUnit.setAttrUp((int)UnitStateStandard.暴击, cri);
            damage *= cri;
        }

        if (lingGenUp(orignUnit, curSkill))
        {
            // A matching spiritual root multiplies by 1.4 for 五行门 casters and by 1.25 for everyone
            // else.
            if (Singleton<GlobalDataMgr>.Instance.gangs[orignUnit.soul.SuoShu].comeFrom == "五行门")
            {
                damage *= 1.4;
            }
            else
            {
                damage *= 1.25;
            }
        }

        //混元天功技能连击
        if (curSkill.curComboTime > 1)
        {
            // Each hit after the first multiplies by comboUp again: the third hit with comboUp 1.2
            // gives 1.44 times.
            for (int i = 1; i < curSkill.curComboTime; i++)
            {
                damage *= curSkill.comboUp;
            }
        }


        damage = orignUnit.setAttrUp(elementMap[curSkill.element], (float)damage);


        if (curSkill.target != SkillTarget.自身)
        {
            // Resistance divides the damage, with setAttrUp given a base of 1. The formula then
            // computes (d² − d) / (2·def + d): d 300 and def 100 give 89700/500 = 179.4, d of 1
            // gives 0, and d below 1 gives a negative value clamped to 0 below.
            damage /= targetUnit.setAttrUp(elementMap[curSkill.element] + 50, 1f);
            //通用伤害公式
            damage = (damage * damage - damage) / (targetUnit.setStateUp((int)UnitStateStandard.防御, targetUnit.def) * 2 + damage);
            //用来压血量太厚的

            if (damage / targetUnit.def > 10)
            {
                // After the formula, damage above ten times def is cut by 25%, and damage above
                // five times def by 15%.
                damage *= 0.75;
            }
            else if (damage / targetUnit.def > 5)
            {
                damage *= 0.85;
            }

            // When def/atk exceeds 2 and again when it exceeds 3, a further 15% cut applies, so
            // both together give ×0.7225.
            if (targetUnit.def / orignUnit.atk > 2)
            {
                //太肉坦
                damage *= 0.85;
            }

            if (targetUnit.def / orignUnit.atk > 3)
            {
                //太肉坦
                damage *= 0.85;
            }

            if (damage / targetUnit.def < 1)
            {
                // Damage below the target's def is raised by 20%.
                damage *= 1.2;
            }

            // The target's 免伤 value adjusts the result last.
            damage = targetUnit.setAttrUp((int)UnitStateStandard.免伤, (float)damage);
        }

        if (damage < 0) damage = 0;

        return (int)damage;
    }

    private bool lingGenUp(UnitQuick orignUnit, BattleSkill curSkill)
    {
        // The element's ToString must match an entry of lingGen exactly, e.g. 火.
        return orignUnit.lingGen.Contains(curSkill.element.ToString());
    }


    /// <summary>
    /// zhanBai() results index this table for the shown after-fight status; a value outside 0 to 2
    /// throws in processEnd.
    /// </summary>
    private Dictionary<int, string> afterStatusMap = new Dictionary<int, string>
    {
        {0, "<color=white>未受伤</color>"},
        {1, "<color=yellow>轻伤</color>"},
        {2, "<color=red>重伤</color>"}
    };
}
