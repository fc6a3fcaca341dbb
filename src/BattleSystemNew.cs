/*
 * Runs an automatic battle between a player unit and an enemy unit on a shared timeline. Every
 * frame Update calls Battle, which works only while canMove is set. Battle takes each side's next
 * ready skill, casts whichever finishes first (both on a tie) through actionSkill, and advances
 * all cooldowns by the elapsed release time. actionSkill starts the playAnim coroutine, scores the
 * hit with getDamage and shows the number, and playAnim sets canMove again once its waits end.
 * SetupBattle, run from Start, must fill both skill lists before the first Battle call.
 */
using Script.Tools;
using CodingSeb.ExpressionEvaluator;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BattleSystemNew : MonoBehaviour
{
    public GameObject playerGO;
    public GameObject enemyGO;
    Unit playerUnit;
    Unit enemyUnit;
    BattleSkill _curPlaySkill;
    BattleSkill _curEnemySkill;
    List<BattleSkill> _playerSkillList;
    List<BattleSkill> _enemySkillList;
    
    public Image SkillAnim;
    Animator _skillAnimator;
    AnimatorOverrideController animatorOverrideController;
    /// <summary>
    /// Battle clears this flag when a step begins, and playAnim sets it again after its waits; when
    /// neither side has a skill ready, Battle sets it again at once.
    /// </summary>
    bool canMove = true;

    void Start()
    {
        SetupBattle();
    }
    void Update()
    {
        Battle();
    }
    void Battle()
    {
        //一帧只走一格
        if (canMove)
        {
            if (_curPlaySkill == null)
            {
                // A side that holds no skill retries on every step, so a skill whose cooldown
                // reached zero during the last step is picked up here.
                _curPlaySkill = GetSkill(ref _playerSkillList);
            }
            if (_curEnemySkill == null)
            {
                _curEnemySkill = GetSkill(ref _enemySkillList);
            }

            canMove = false;
            //计算技能释放时间
            float releasTime = 0f;
            if (_curPlaySkill == null && _curEnemySkill == null)//都没技能
            {
                // With nothing ready, one time unit passes. canMove is restored here because no
                // animation runs to restore it.
                releasTime = 1;
                canMove = true;
            }
            else if (_curPlaySkill == null && _curEnemySkill != null)//敌方有技能
            {                
                actionSkill(enemyUnit, playerUnit, _curEnemySkill);

                releasTime = _curEnemySkill.CurReleaseTime;
                _curEnemySkill = GetSkill(ref _enemySkillList);
            }
            else if (_curPlaySkill != null && _curEnemySkill == null)//自己有技能
            {
                actionSkill(playerUnit, enemyUnit, _curPlaySkill);

                releasTime = _curPlaySkill.CurReleaseTime;
                _curPlaySkill = GetSkill(ref _playerSkillList);
            }
            else //都有技能
            {
                // On a tie in cast time both skills are cast, the higher-damage one first.
                if (_curPlaySkill.CurReleaseTime == _curEnemySkill.CurReleaseTime)//释放时间一致，同时释放
                {
                    releasTime = _curPlaySkill.CurReleaseTime; 
                    //拼点，算伤害，伤害高的先释放技能
                    int pDamage = getDamage(playerUnit, enemyUnit, _curPlaySkill);
                    int eDamage = getDamage(enemyUnit, playerUnit, _curEnemySkill);
                    // Equal damage falls to the else branch, so the enemy casts first.
                    if (pDamage > eDamage)
                    {
                        actionSkill(playerUnit, enemyUnit, _curPlaySkill);
                        actionSkill(enemyUnit, playerUnit, _curEnemySkill);
                    }
                    else
                    {
                        actionSkill(enemyUnit, playerUnit, _curEnemySkill);
                        actionSkill(playerUnit, enemyUnit, _curPlaySkill);
                    }
                    
                    _curPlaySkill = GetSkill(ref _playerSkillList);
                    _curEnemySkill = GetSkill(ref _enemySkillList);
                }
                else if (_curPlaySkill.CurReleaseTime < _curEnemySkill.CurReleaseTime)//自己技能释放时间短
                {
                    actionSkill(playerUnit, enemyUnit, _curPlaySkill);

                    // Example: player release time 2 and enemy 5; the player casts, the enemy
                    // keeps its skill with 3 left, and 2 units are passed to updateCooldown.
                    _curEnemySkill.CurReleaseTime -= _curPlaySkill.CurReleaseTime;

                    releasTime = _curPlaySkill.CurReleaseTime;
                    _curPlaySkill = GetSkill(ref _playerSkillList);
                }
                else //敌方技能释放时间短
                {
                    actionSkill(enemyUnit, playerUnit, _curEnemySkill);
                    // The player keeps its skill, with the time it still needs reduced by the
                    // enemy's release time.
                    _curPlaySkill.CurReleaseTime -= _curEnemySkill.CurReleaseTime;

                    releasTime = _curEnemySkill.CurReleaseTime;
                    _curEnemySkill = GetSkill(ref _enemySkillList);
                }
            }
            // setSkill is skipped for a side that has no skill ready.
            if (_curPlaySkill != null)
                playerUnit.setSkill(_curPlaySkill);
            if (_curEnemySkill != null)
                enemyUnit.setSkill(_curEnemySkill);

            // Every skill on both sides loses the elapsed time from its cooldown, including skills
            // just picked, because they stay in their lists.
            updateCooldown(releasTime);
        }
    }

    /// <summary>
    /// Starts the cast animation, then applies the damage to the target and shows it. The coroutine
    /// runs up to its first wait before the damage is computed.
    /// </summary>
    void actionSkill(Unit orignUnit,Unit targetUnit,BattleSkill curSkill)
    {
        StartCoroutine(playAnim(orignUnit, targetUnit));
        int damage = getDamage(orignUnit, targetUnit, curSkill);
        bool isDie = targetUnit.TakeDamage(damage);
        popDamage(targetUnit.transform,damage);
    }

    /// <summary>
    /// Takes the first skill in list order whose cooldown has reached zero, resets its cooldown and
    /// release time, and moves it to the end so other ready skills come first next time. Returns
    /// null for an empty list or when no skill is ready. The method returns before the foreach
    /// advances past the edited list.
    /// </summary>
    BattleSkill GetSkill(ref List<BattleSkill> skillList)
    {
        BattleSkill result = null;
        foreach (BattleSkill item in skillList)
        {
            if (item.CurCooldown <= 0)
            {
                result = item;
                skillList.Remove(item);
                item.CurCooldown = item.Cooldown;
                item.CurReleaseTime = item.ReleaseTime;
                skillList.Add(item);
                return result;
            }
        }
        return result;
    }

    void SetupBattle()
    {
        playerUnit = playerGO.GetComponent<Unit>();
        enemyUnit = enemyGO.GetComponent<Unit>();
        // Units load the shared battle data only when a player was handed over, but SetHud is
        // called either way with the same shared values.
        if (Singleton<GlobalBattleMgr>.Instance.player!=null)
        {
            playerUnit.Load(Singleton<GlobalBattleMgr>.Instance.player);
            enemyUnit.Load(Singleton<GlobalBattleMgr>.Instance.enemy);
        }
        
        playerUnit.SetHud(Singleton<GlobalBattleMgr>.Instance.player);
        enemyUnit.SetHud(Singleton<GlobalBattleMgr>.Instance.enemy);
        Singleton<GlobalBattleMgr>.Instance.player = null;
        Singleton<GlobalBattleMgr>.Instance.enemy = null;

        animatorOverrideController = new AnimatorOverrideController();
        _playerSkillList = new List<BattleSkill>();
        _enemySkillList = new List<BattleSkill>();

        //设置技能
        foreach (RoleSkill item in playerUnit.skills)
        {
            BattleSkill ss = new BattleSkill(item);
            // Each skill starts at a third of its cooldown, by integer division: Cooldown 7 begins
            // at 2.
            ss.CurCooldown = ss.Cooldown/3;
            _playerSkillList.Add(ss);
        }
        // Sorting by ascending base cooldown makes GetSkill try short-cooldown skills first when
        // several are ready at the start.
        _playerSkillList.Sort((BattleSkill l, BattleSkill r) => { return l.Cooldown.CompareTo(r.Cooldown); });
        foreach (RoleSkill item in enemyUnit.skills)
        {
            BattleSkill ss = new BattleSkill(item);
            ss.CurCooldown = ss.Cooldown/3;
            _enemySkillList.Add(ss);
        }
        _enemySkillList.Sort((BattleSkill l, BattleSkill r) => { return l.Cooldown.CompareTo(r.Cooldown); });
        _skillAnimator = SkillAnim.GetComponent<Animator>();
    }
    void popDamage(Transform t,int damage)
    {
        // Shows the damage as a red floating number at the target, with a random vertical scale
        // between 1.2 and 3.
        HUDTextInfo info = new HUDTextInfo(t, "-" + damage);
        info.Color = Color.red;
        info.Size = 42;
        info.Speed = 1; //also is fade speed
        info.VerticalAceleration = 1;
        info.VerticalFactorScale = UnityEngine.Random.Range(1.2f, 3);
        info.Side = bl_Guidance.Random;
        info.VerticalPositionOffset = 0;
        info.AnimationSpeed = 1;
        info.ExtraDelayTime = 0.1f;
        info.FadeSpeed = 200;
        info.ExtraFloatSpeed = -8;
        bl_UHTUtils.GetHUDText.NewText(info);
    }
    /// <summary>
    /// Reads the clip from _curPlaySkill or _curEnemySkill instead of a parameter. This gets the
    /// casting skill because Battle calls actionSkill before it replaces those fields, and the code
    /// up to the first yield runs at once.
    /// </summary>
    IEnumerator playAnim(Unit orignUnit,Unit targetUnit)
    {
        int transX = 0;
        // Player casts mirror the effect and step the caster's avatar one unit toward +x; enemy
        // casts keep normal scale and step toward -x.
        if (orignUnit.isPlayer)
        {
            transX = 1;
            SkillAnim.transform.localScale = new Vector3(-1, 1, 1);
            animatorOverrideController = new AnimatorOverrideController(_skillAnimator.runtimeAnimatorController);
            animatorOverrideController["Skill"] = _curPlaySkill.ac;
            _skillAnimator.runtimeAnimatorController = animatorOverrideController;
        }
        else
        {
            transX = -1;
            SkillAnim.transform.localScale = new Vector3(1, 1, 1);
            animatorOverrideController = new AnimatorOverrideController(_skillAnimator.runtimeAnimatorController);
            animatorOverrideController["Skill"] = _curEnemySkill.ac;
            _skillAnimator.runtimeAnimatorController = animatorOverrideController;
        }
        SkillAnim.transform.parent.position = targetUnit.transform.position;
        _skillAnimator.Play("Skill", 0, 0);            
        orignUnit.Avator.transform.Translate(transX, 0f,0f);
        yield return new WaitForSeconds(.1f);
        orignUnit.Avator.transform.Translate(-transX, 0f,0f);
        yield return new WaitForSeconds(1f);
        // Releases the battle loop about 1.1 seconds after the cast. In a tie, both coroutines set
        // the flag.
        canMove = true;
    }

    /// <summary>
    /// Subtracts the time spent from every skill's remaining cooldown and clamps at zero: a skill
    /// 0.5 from ready ends at 0 after 2 units, not -1.5.
    /// </summary>
    void updateCooldown(float spandTime)
    {
        foreach (BattleSkill item in _playerSkillList)
        {
            item.CurCooldown -= spandTime;
            if (item.CurCooldown<0)
            {
                item.CurCooldown = 0;
            }
        }
        foreach (BattleSkill item in _enemySkillList)
        {
            item.CurCooldown -= spandTime;
            if (item.CurCooldown < 0)
            {
                item.CurCooldown = 0;
            }
        }
    }

    int getDamage(Unit orignUnit,Unit targetUnit,BattleSkill curSkill)
    {
        // Evaluates the skill's expression, where atk1 and mtk1 take the caster's atk and mtk and
        // def2 takes the target's def, then reshapes the result against the target's def.
        ExpressionEvaluator ee = new ExpressionEvaluator();
        string exp = curSkill.damageExpression;
        List<string> vars = new List<string>();
        List<string> vals = new List<string>();
        // Only the names found in the expression are bound, so an expression may use any subset of
        // them.
        if (exp.Contains("atk1"))
        {
            vars.Add("atk1");
            vals.Add("(double)" + orignUnit.atk);
        }
        if (exp.Contains("mtk1"))
        {
            vars.Add("mtk1");
            vals.Add("(double)" + orignUnit.mtk);
        }
        if (exp.Contains("def2"))
        {
            vars.Add("def2");
            vals.Add("(double)" + targetUnit.def);
        }
        //将表达式转换为function: ((a,b) => a+b)(3,2)
        var body = "((" + string.Join(",",vars)+ ") => " + exp + ")(" + string.Join(",", vals) + ")";
        double res = ee.Evaluate<double>(body);
        // Continuing the example: (16*16 - 16) / (4 + 16) = 240 / 20 = 12 damage. A raw result of
        // 1 gives 0.
        res = ((res * res) - res) / (targetUnit.def + res);
        // A negative or undefined (0/0) result is floored at zero damage, and the cast to int
        // truncates.
        if (!(res >= 0)) res = 0;
        return (int)res;
    }
}
