/*
 * Checks the rules play rests on, and the data tables they read. Game.Start runs before every
 * test, and most tests call Game.NewGame before changing game state. The Data and Store shortcuts
 * read shared singletons, so what one test writes can be seen by tests that run after it. Tests
 * drive the game by setting fields directly, calling rule methods, or issuing scripted UI commands
 * through Game.Run. The last test runs a long simulation and searches only its own slice of
 * Game.Log for exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Script.Battle;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The game's rules that play rests on, and the data they read.</summary>
public class RuleTests
{
    /// <summary>
    /// Both shortcuts resolve to static Instance singletons. Values a test writes through them,
    /// such as commonInt entries, gang fields or boss grades, remain there until something
    /// overwrites them.
    /// </summary>
    static GlobalDataMgr Data => GlobalDataMgr.Instance;
    static GlobalStoreMgr Store => GlobalStoreMgr.Instance;

    /// <summary>
    /// xUnit builds a fresh instance of the class for each test, so Game.Start runs once before
    /// every test.
    /// </summary>
    public RuleTests() => Game.Start();

    [Fact]
    public void Every_name_the_code_looks_up_is_in_the_data()
    {
        // The pill names are danyaoInfo without the "无" entry, every name in each danyaoPinJie
        // tier, and ten names listed by hand. Each name must map to a ConsumableItem.
        var pills = Data.danyaoInfo.Where(n => n != "无").Concat(Data.danyaoPinJie.SelectMany(t => t))
            .Concat(new[] { "聚灵丹", "纳气丹", "小还丹", "续命丹", "洗髓丹", "逆天丹", "练功丹", "传功丹", "一品丹", "混元丹" });
        // Indexing preloadDic with a name it lacks throws KeyNotFoundException, so a missing name
        // fails the test as an exception rather than a type mismatch.
        Assert.All(pills, n => Assert.IsType<ConsumableItem>(Store.preloadDic[n]));
        Assert.All(Data.fabaoInfo.SelectMany(t => t), n => Assert.IsType<EquipItem>(Store.preloadDic[n]));
        // Market goods only need to exist in preloadDic, as any item type.
        Assert.All(Data.xianShiInfo.SelectMany(t => t), n => Assert.Contains(n, Store.preloadDic.Keys));
        // InRange is inclusive, so rarities 1 through 6 pass.
        Assert.All(Store.preloadDic.Values, i => Assert.InRange(i.ItemRarity, 1, 6));
        // Each dictionary key must equal the item's own Name, so a lookup by name returns the item
        // that carries that name.
        Assert.All(Store.preloadDic, p => Assert.Equal(p.Key, p.Value.Name));

        // The preloaded bosses and four RoleData assets loaded from Resources by path are checked
        // together against the same rule.
        var roles = Store.preloadBoss.Values.Cast<Role>().ToList();
        foreach (var path in new[] { "马老师", "测试员", "测试员靶子", "凤凰" })
        {
            var role = new Role();
            role.load(Resources.Load<RoleData>("Scriptable/Role/Boss/" + path));
            roles.Add(role);
        }
        // Each role needs a positive getZhanLi, and every skill it lists must exist in
        // preloadSkill.
        Assert.All(roles, r => Assert.True(r.getZhanLi() > 0 && r.skills.All(Store.preloadSkill.ContainsKey)));
        // At least one isShenShou boss has bossId 0, and the next line requires at least two
        // isShenShou bosses in all.
        Assert.Contains(Store.preloadBoss.Values, b => b.isShenShou && b.bossId == 0);
        Assert.True(Store.preloadBoss.Values.Count(b => b.isShenShou) >= 2);
        Assert.Contains(Store.preloadFeature.Values, f => f.ItemRarity == 5 && f.canGet);

        // Each root, and 无, has a skill to learn at every rarity that learnSkill rolls.
        foreach (var element in new[] { SkillElement.土, SkillElement.风, SkillElement.水, SkillElement.火, SkillElement.雷, SkillElement.无 })
            for (int rarity = 2; rarity <= 5; rarity++)
                Assert.Contains(Store.preloadSkill.Values, s => s.Element == element && s.ItemRarity == rarity);
    }

    [Fact]
    public void The_market_restocks_three_different_goods_in_every_tier()
    {
        // The tier index is Min((year + 50) / 100, 3). Years 0, 60, 160 and 260 give tiers 0, 1, 2
        // and 3, and each year repeats 20 times to cover random picks.
        Game.NewGame();
        foreach (int year in new[] { 0, 60, 160, 260 })
            for (int i = 0; i < 20; i++)
            {
                Data.commonInt["month"] = year * 12;
                // This places the last restock storeReload years before the current year. The test
                // then expects the market click to produce a fresh stock.
                Data.commonInt["lastStoreReload"] = year - Data.storeReload;
                Game.Run("click BasePanel/Menu/market");
                // ItemList is keyed by item, so three entries mean three different goods. Subset
                // requires every one of them to come from that year's tier.
                Assert.Equal(3, Store.ItemList.Count);
                Assert.Subset(Data.xianShiInfo[System.Math.Min((year + 50) / 100, 3)].ToHashSet(), Store.ItemList.Keys.ToHashSet());
            }
    }

    [Fact]
    public void Relations_scale_gains_and_stay_within_100()
    {
        Game.NewGame();
        var gang = Data.gangs[2];
        // These two fields are pinned before any change, and the expected values below assume
        // them.
        Data.gangs[1].comeFrom = "无忧谷";
        Data.roleIndex[1].teXing.Remove("交际花");
        gang.changeWaiJiao(10);
        // The values are cumulative. The relation reads 15 after +10, then 5 after -10. Adding 200
        // from 5 is capped at 100, and subtracting 300 from 100 stops at -100.
        Assert.Equal(15, gang.waiJiao);
        gang.changeWaiJiao(-10);
        Assert.Equal(5, gang.waiJiao);
        gang.changeWaiJiao(200);
        Assert.Equal(100, gang.waiJiao);
        gang.changeWaiJiao(-300);
        Assert.Equal(-100, gang.waiJiao);
    }

    [Fact]
    public void Drops_come_by_level_with_the_last_entry_above_the_table()
    {
        // Key 0 of preloadBoss is the boss under test.
        var boss = Store.preloadBoss[0];
        // Across 50 rolls at level 6, every drop returned must carry level 6.
        Assert.All(Enumerable.Range(0, 50).SelectMany(_ => boss.getDrops(6)), d => Assert.Equal(6, d.level));
        Assert.Contains(boss.getDrops(6), d => d.item.Name == "筑基丹" && d.amount == 2);
        // Level 30 is above every row of the table. Each drop returned must be the same object as
        // the table's last entry, and the 50 rolls together must yield at least one.
        var above = Enumerable.Range(0, 50).SelectMany(_ => boss.getDrops(30)).ToList();
        Assert.NotEmpty(above);
        Assert.All(above, d => Assert.Same(boss.drops.Last(), d));
    }

    [Fact]
    public void Gear_lines_show_multipliers_as_percent_and_small_additions_as_percent()
    {
        // This joins the createDes lines with "|", so a two-line description compares as a single
        // string.
        string Lines(string name) => string.Join("|", ((EquipItem)Store.preloadDic[name]).createDes());
        Assert.Equal("受到伤害 -15%", Lines("混元伞"));
        Assert.Equal("闪避 +3%", Lines("护身符"));
        Assert.Equal("防御 +3", Lines("便衣"));
        Assert.Equal("攻击 +10%|暴击率 +3%", Lines("锋吟剑"));
    }

    [Fact]
    public void Battle_states_stun_burn_down_to_one_hp_and_wear_off()
    {
        Game.NewGame();
        // A fresh GameObject with a Text component serves as the battle log that updateState
        // writes into.
        var unit = new UnitQuick();
        unit.Load(Data.roleIndex[1]);
        var log = new GameObject("log").AddComponent<Text>();
        var logic = BattleLogic.Instance;
        var stun = Store.preloadState["眩晕"];
        // CurDuration is set to the full Duration before addState. This writes to the shared
        // preloaded state object.
        stun.CurDuration = stun.Duration;
        logic.addState(unit, stun);
        Assert.False(logic.canMove(unit));

        var burn = Store.preloadState["灼烧"];
        burn.CurDuration = burn.Duration;
        logic.addState(unit, burn);
        // HP is set one point above the burn's DamagePerTime. After updateState with 5 it must end
        // at exactly 1, while both states have worn off and the unit can move again.
        unit.currentHP = burn.DamagePerTime + 1;
        logic.updateState(unit, 5, log);
        Assert.Equal(1, unit.currentHP);
        Assert.Contains("被烈焰灼烧", log.text);
        Assert.Empty(unit.state);
        Assert.True(logic.canMove(unit));
        Object.Destroy(log.gameObject);
    }

    [Fact]
    public void Each_unit_holds_its_own_state_and_state_crit_counts()
    {
        Game.NewGame();
        // Traits are cleared so they cannot change attributes or state handling during the checks.
        UnitQuick Fighter()
        {
            var role = Game.AddDisciple();
            role.teXing.Clear();
            var unit = new UnitQuick();
            unit.Load(role);
            return unit;
        }
        var (a, b) = (Fighter(), Fighter());
        var log = new GameObject("log").AddComponent<Text>();
        var logic = BattleLogic.Instance;
        var burn = Store.preloadState["灼烧"];
        var skill = new BattleSkill(Resources.Load<RoleSkill>("Scriptable/Role/Skill/攻击"));
        // A rate of 1 on the burn entry is set on this skill so that isAttachState is expected to
        // attach the burn every time.
        skill.StateRate = new List<StateRate> { new StateRate { State = burn, rate = 1 } };
        logic.isAttachState(skill, a, b);
        logic.isAttachState(skill, b, a);
        logic.updateState(a, 1, log);
        // Only a was ticked, yet b's burn still holds its full Duration, so the two units do not
        // share state.
        Assert.Equal(burn.Duration, b.state.Single().CurDuration);
        logic.isAttachState(skill, b, a);
        // A second burn stacks into a's single entry. For example, with a Duration of 3, one tick
        // leaves 2, and adding 3 gives 5, which is 2*3-1.
        Assert.Equal(2 * burn.Duration - 1, a.state.Single().CurDuration);
        Object.Destroy(log.gameObject);

        // With a's base cri at zero, the added state's attribute is the only thing left that can
        // make isCritical return true.
        a.cri = 0;
        var keen = new BattleState();
        keen.Attribute.Add(new ObjectAttribute { type = 104, operatorStr = OperatorStr.加, value = 1 });
        a.state.Add(keen);
        Assert.True(logic.isCritical(a, b, skill));
    }

    [Fact]
    public void Men_only_traits_go_to_men()
    {
        Game.NewGame();
        Data.commonInt["month"] = 121;
        // Rolling 600 roles makes it very likely that some roll 快男 or 持久; NotEmpty guards against
        // a sample with none.
        var roles = Enumerable.Range(0, 600).Select(_ => { var r = new Role(); r.initData(); return r; }).ToList();
        var rolled = roles.Where(r => r.teXing.Contains("快男") || r.teXing.Contains("持久")).ToList();
        Assert.NotEmpty(rolled);
        Assert.All(rolled, r => Assert.Equal(1, r.gender));
    }

    [Fact]
    public void Another_sects_master_is_followed_by_its_own_disciple()
    {
        Game.NewGame();
        var successor = Game.AddDisciple();
        Game.Building(1);
        Game.Run("click BasePanel/build/DaDian/Zhangmen/jiCheng");
        // The player's chosen successor is appointed through the DaDian jiCheng panel before the
        // other sect's master dies.
        Game.Run("click " + Game.Row("pupils(Clone)", successor) + "/renMing");
        var heir = Game.AddDisciple(2);
        Data.roleIndex[Data.gangs[2].master].dead();
        // Gang 2's master passes to the disciple added to gang 2, with work 9. The player's
        // successor keeps work8 and work 8 untouched.
        Assert.Equal((heir.id, 9), (Data.gangs[2].master, heir.work));
        Assert.Equal((successor.id, 8), (Data.commonInt["work8"], successor.work));
    }

    [Fact]
    public void Unit_attributes_fold_gear_traits_and_passive_skills_only()
    {
        Game.NewGame();
        var role = Game.AddDisciple();
        role.teXing = new List<string>();
        role.skills = new List<string> { "焚天诀", "火球术" };
        role.equip = "含光剑";
        var unit = new UnitQuick();
        unit.Load(role);
        // 含光剑 ×1.1, then 焚天诀 ×1.2; 火球术 is not passive.
        Assert.Equal(10 * 1.1f * 1.2f, unit.setAttrUp(101, 10), 3);
        // Type 310 yields 0.1 from a base of 0, so a multiplier alone could not have produced it;
        // some of its value is added.
        Assert.Equal(0.1f, unit.setAttrUp(310, 0), 3);
        Assert.Equal(role.GetAtk(), unit.atk);
    }

    [Fact]
    public void Breakthroughs_learn_skills_of_the_roles_roots_only()
    {
        Game.NewGame();
        var role = Game.AddDisciple();
        role.lingGen = new List<string> { "土" };
        for (int i = 0; i < 30; i++)
        {
            role.upGrade();
            // The list is cleared whenever it reaches six, so the rule is checked against the
            // skills learned in each stretch.
            if (role.skills.Count >= 6) role.skills.Clear();
            Assert.All(role.skills.Select(s => Store.preloadSkill[s]), s =>
                Assert.True((s.Element == SkillElement.土 || s.Element == SkillElement.无) && s.ItemRarity >= 2));
        }
        Assert.Contains("炼气前期", role.getJingJie(1));
        // After 30 upGrade calls the role must reach grade 21 and still read 炼气前期 from
        // getJingJie(1).
        Assert.Equal(21, role.grade);
    }

    [Fact]
    public void Fights_end_between_the_strongest_and_the_weakest()
    {
        Game.NewGame();
        var battle = GlobalUiMgr.Instance.battleJs;
        var weak = Game.AddDisciple();
        foreach (var boss in Store.preloadBoss.Values)
        {
            boss.grade = 21;
            // battleStatus is set back to 1 before each fight. Each fight, boss against weak
            // disciple and then two grade-1 disciples, must log "击败了".
            weak.battleStatus = 1;
            battle.testFight(weak, boss);
            Assert.Contains("击败了", Game.Look("BattlePanel(Clone)/BattleLog"));
            weak.battleStatus = 1;
            var twin = Game.AddDisciple();
            twin.grade = weak.grade = 1;
            battle.testFight(weak, twin);
            Assert.Contains("击败了", Game.Look("BattlePanel(Clone)/BattleLog"));
        }
        // Boss grades are rewritten from bossData.levels because the preloaded bosses are shared
        // with other tests.
        foreach (var boss in Store.preloadBoss.Values) boss.grade = Data.bossData.levels[boss.bossId];
    }

    [Fact]
    public void Combo_hits_keep_the_skills_cast_time()
    {
        Game.NewGame();
        var role = Game.AddDisciple();
        role.skills = new List<string> { "混元天功" };
        var skill = Resources.Load<RoleSkill>("Scriptable/Role/Skill/混元天功");
        // This edits the loaded asset. Setting comboRate to 1 is meant to force a second hit, and
        // the line after the fight writes 0.5 back.
        skill.comboRate = 1;
        var battle = GlobalUiMgr.Instance.battleJs;
        battle.testFight(role, Game.AddDisciple());
        skill.comboRate = 0.5f;
        Assert.Contains("第2次", Game.Look("BattlePanel(Clone)/BattleLog"));
        // Reflection reads the private _playerSkillList so the combo's copy of the skill can be
        // compared with the asset's ReleaseTime.
        var list = (List<BattleSkill>)typeof(BattleSystemQuick)
            .GetField("_playerSkillList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(battle);
        Assert.Equal(skill.ReleaseTime, list.Single(s => s.Name == "混元天功").ReleaseTime);
    }

    [Fact]
    public void The_pupil_list_leaves_out_the_chosen_master()
    {
        Game.NewGame();
        var master = Game.AddDisciple();
        var pupil = Game.AddDisciple();
        Game.Run("click BasePanel/Menu/master");
        Game.Run("click LianYin(Clone)/BaiShi/boy");
        // The master is chosen for the boy slot; opening the girl slot then rebuilds tempRoleList
        // without that master.
        Game.Run("click " + Game.Row("pupils(Clone)", master) + "/renMing");
        Game.Run("click LianYin(Clone)/BaiShi/girl");
        Assert.DoesNotContain(master, GlobalDataMgr.Instance.tempRoleList);
        Assert.Contains(pupil, GlobalDataMgr.Instance.tempRoleList);
    }

    [Fact]
    public void A_sect_with_workers_runs_100_years_without_an_exception()
    {
        // The starting length of Game.Log marks where this test's output begins, so LogSince skips
        // earlier tests' lines.
        int mark = Game.Log.ToString().Length;
        Game.NewGame();
        Game.Run("click BasePanel/Menu/recruit");
        // Row #0 is clicked four times, each time appointing whoever sits at the top of the list.
        for (int i = 0; i < 4; i++) Game.Run("click pupils(Clone)/scroll/Viewport/Content/#0/renMing");
        Game.Building(2);
        Game.Run("slide BasePanel/build/FuMo/guDing/Slider 0.5");
        Game.Building(3);
        Game.Run("slide BasePanel/build/FuMo/guDing/Slider 0.5");
        Game.Building(4);
        Game.Run("slide BasePanel/build/QiFang/guDing/Slider 0.5");
        Game.Run("pick BasePanel/build/QiFang/select/Dropdown 1");
        // A month is 2 s as Time.deltaTime sums it: 101 steps of 0.02.
        Game.Run("wait 2424");
        Assert.True(Data.commonInt["month"] >= 1199);
        Assert.DoesNotContain("Exception", Game.LogSince(mark));
        Assert.True(Store.consumableList.Count > 0);
        Assert.True(GlobalBattleMgr.Instance.battleHistoryLog.Count > 0);
    }
}
