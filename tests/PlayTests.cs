/*
 * These tests drive the one shared game from Game through the player's command lines (click, pick,
 * type, wait and look on hierarchy paths) and check both what the views show and the state in
 * GlobalDataMgr and GlobalStoreMgr. Every test but the first starts with Game.NewGame, because the
 * game lives for the whole process and each test would otherwise inherit the previous one's state.
 * Where the UI path would be slow or random, state is set directly (stones, disciples, items,
 * skills) before acting through the views. In a path, "(Clone)" names a shown view and "#n" picks
 * the nth row of a list, as Game.Row builds from tempRoleList.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>What a player does in the game, driven as a player drives it.</summary>
public class PlayTests
{
    static GlobalDataMgr Data => GlobalDataMgr.Instance;
    static GlobalStoreMgr Store => GlobalStoreMgr.Instance;

    [Fact]
    public void New_game_from_the_welcome_view()
    {
        // FirstWelcome was captured by Game's static constructor before any save existed, so it
        // still holds the welcome text whatever earlier tests left behind.
        Assert.Contains("开始修仙", Game.FirstWelcome);
        // Clearing brings back the Welcome view, and time is stopped while it is up; after a
        // successful start, time runs again, as the end of this test checks.
        Game.Run("click BasePanel/Menu/clear");
        Assert.True(Data.stopTime);
        Game.Run("pick Welcome(Clone)/Dropdown 0");
        // With no text after the path, the typed name is empty, and go refuses it with a tip
        // asking for a sect name.
        Game.Run("type Welcome(Clone)/InputField");
        Game.Run("click Welcome(Clone)/go");
        Assert.Contains("请输入门派名字", Game.Look("Tip(Clone)/alert"));

        // Option 2 is a sect type that is still locked. Its description shows, go only reports
        // that it must be unlocked, and the PlayerPrefs key menpai2 stays 0.
        Game.Run("pick Welcome(Clone)/Dropdown 2");
        Assert.Contains("嗜血的门派", Game.Look("Welcome(Clone)/texing"));
        Game.Run("click Welcome(Clone)/go");
        Assert.Contains("解锁", Game.Look("Welcome(Clone)/go"));
        Assert.Equal(0, PlayerPrefs.GetInt("menpai2"));

        Game.Run("pick Welcome(Clone)/Dropdown 1");
        Game.Run("type Welcome(Clone)/InputField 青云门");
        Game.Run("click Welcome(Clone)/go");
        // A named sect of option 1 starts the game. Welcome is hidden, the gang table holds keys
        // -1 through 8, and gang 1 is the player's, with the typed name and its origin. Each gang
        // from 1 to 8 has a master equal to its own key.
        Assert.Equal("Welcome(Clone) is not shown", Game.Look("Welcome(Clone)"));
        Assert.Equal(new[] { -1, 0, 1, 2, 3, 4, 5, 6, 7, 8 }, Data.gangs.Keys.OrderBy(k => k));
        Assert.Equal(("青云门", "无忧谷"), (Data.gangs[1].name, Data.gangs[1].comeFrom));
        Assert.All(Enumerable.Range(1, 8), id => Assert.Equal(id, Data.gangs[id].master));
        Assert.False(Data.stopTime);
    }

    [Fact]
    public void Months_pass_and_the_time_button_pauses()
    {
        Game.NewGame();
        // After wait 4.1 the month counter is anywhere from 1 to 3, depending on where the ticks
        // fall. The date label shows month + 1, so month counts from 0.
        Game.Run("wait 4.1");
        int month = Data.commonInt["month"];
        Assert.InRange(month, 1, 3);
        Assert.Contains("第1年" + (month + 1) + "月", Game.Look("BasePanel/Resources/date"));
        Assert.Contains("灵石:" + Game.Stones, Game.Look("BasePanel/Resources/lingShi"));

        // The time button toggles. The first click pauses time, so wait 10 leaves the month
        // unchanged; the second click resumes it, and the month then moves on.
        Game.Run("click BasePanel/Resources/timeBtn");
        Assert.Contains("世界时间停止转动", Game.Info);
        Game.Run("wait 10");
        Assert.Equal(month, Data.commonInt["month"]);
        Game.Run("click BasePanel/Resources/timeBtn");
        Game.Run("wait 10");
        Assert.True(Data.commonInt["month"] > month);
    }

    [Fact]
    public void Save_load_clear_and_restart_into_the_save()
    {
        Game.NewGame();
        // The stones are set directly and then saved. The key lingShi must not appear in
        // save.json, yet the separate process below still reads 12345 from that save.
        Game.Stones = 12345;
        Game.Run("click BasePanel/Menu/save");
        Assert.Contains("进度已保存", Game.Info);
        var file = Path.Combine(Game.DataPath, "save.json");
        Assert.DoesNotContain("lingShi", File.ReadAllText(file));

        // A second process runs Player.dll against the same PERSISTENT_DATA_PATH and takes its
        // commands from standard input. It starts straight into the save, showing the saved stones
        // and no Welcome view, and ends on quit.
        var player = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "Player.dll"))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            Environment = { ["PERSISTENT_DATA_PATH"] = Game.DataPath },
        });
        player.StandardInput.WriteLine("look BasePanel/Resources/lingShi\nlook Welcome(Clone)\nquit");
        // All output is read before WaitForExit, so the child cannot block on a full output pipe
        // while this process waits for it.
        var shown = player.StandardOutput.ReadToEnd();
        player.WaitForExit();
        Assert.Contains("灵石:12345", shown);
        Assert.Contains("Welcome(Clone) is not shown", shown);

        // Load puts back 12345 over the 1 set here. Clear then deletes save.json and shows Welcome
        // again.
        Game.Stones = 1;
        Game.Run("click BasePanel/Menu/load");
        Assert.Equal(12345, Game.Stones);
        Game.Run("click BasePanel/Menu/clear");
        Assert.False(File.Exists(file));
        Assert.Contains("开始修仙", Game.Look("Welcome(Clone)"));
    }

    [Fact]
    public void Recruit_accepts_an_applicant()
    {
        // Recruit fills tempRoleList with four applicants shown as rows. renMing on row 0 accepts
        // the first one, who joins gang 1 and leaves three entries in newDizi.
        Game.NewGame();
        Game.Run("click BasePanel/Menu/recruit");
        Assert.Equal(4, Data.tempRoleList.Count);
        var applicant = Data.tempRoleList[0];
        Game.Run("click pupils(Clone)/scroll/Viewport/Content/#0/renMing");
        Assert.Contains("【" + applicant.name + "】 成功加入本门", Game.Info);
        Assert.Contains(applicant.id, Data.gangs[1].pupils);
        Assert.Equal(3, Data.newDizi.Count);
    }

    [Fact]
    public void Disciples_sort_and_open_their_details()
    {
        Game.NewGame();
        // After three disciples are added the list holds four roles, so the new sect starts with
        // one of its own.
        for (int i = 0; i < 3; i++) Game.AddDisciple();
        Game.Run("click BasePanel/Menu/pupils");
        // Sort 0 is picked first so that picking 1 is a change, since a Dropdown fires nothing for
        // its current value. Option 1 must order the rows by getZhanLi, descending.
        Game.Run("pick pupils(Clone)/sort 0");
        Game.Run("pick pupils(Clone)/sort 1");
        var shown = Data.tempRoleList.Select(r => r.getZhanLi()).ToList();
        Assert.Equal(4, shown.Count);
        Assert.Equal(shown.OrderByDescending(z => z), shown);

        Game.Run("click pupils(Clone)/scroll/Viewport/Content/#0/name");
        // The details view is filled only after a short wait, so each look at a freshly opened
        // view follows a wait 0.02.
        Game.Run("wait 0.02");
        Assert.Contains(Data.tempRoleList[0].name, Game.Look("Info(Clone)/base/name"));
    }

    [Fact]
    public void Details_feed_pills_and_expel()
    {
        Game.NewGame();
        var r = Game.AddDisciple();
        // The second argument of AddItem is the category that getItemNum takes later, and the
        // third is a count, which gives the label 聚灵丹(2).
        Store.AddItem("聚灵丹", 1, 2);
        Store.AddItem("小还丹", 1);
        Store.AddItem("筑基丹", 1);
        Game.Run("click BasePanel/Menu/pupils");
        Game.Run("click " + Game.Row("pupils(Clone)", r) + "/name");
        Game.Run("wait 0.02");
        Assert.Contains("聚灵丹(2)", Game.Look("Info(Clone)/base/lingdan"));

        // Each of the three pill buttons feeds one pill: +150 lingqi, +5 maxAge and +5 getTupo.
        // One of the two 聚灵丹 is left.
        int lingqi = r.lingqi, maxAge = r.maxAge, tupo = r.getTupo();
        Game.Run("click Info(Clone)/base/lingdan");
        Game.Run("click Info(Clone)/base/xuming");
        Game.Run("click Info(Clone)/base/danyao");
        Assert.Equal((lingqi + 150, maxAge + 5, tupo + 5), (r.lingqi, r.maxAge, r.getTupo()));
        Assert.Equal(1, Store.getItemNum(1, "聚灵丹"));

        // A friend from another sect is not in the list that next walks: the view stays on it.
        var friend = Game.AddDisciple(3);
        r.friends.Add(friend.id);
        Game.Run("click Info(Clone)/tabs/relates");
        Game.Run("wait 0.02");
        // haoyou1 opens the friend's details, so next walks on from a role that is outside the
        // list. The log mark taken just before lets the test check that no exception was logged by
        // that step.
        Game.Run("click Info(Clone)/relates/haoyou1");
        int mark = Game.Log.ToString().Length;
        Game.Run("click Info(Clone)/base/next");
        Game.Run("wait 0.02");
        Assert.Contains(friend.name, Game.Look("Info(Clone)/base/name"));
        Assert.DoesNotContain("Exception", Game.LogSince(mark));
        // r is reopened from the pupils list so that the toggle and the expel below act on r
        // rather than on the friend.
        Game.Run("click " + Game.Row("pupils(Clone)", r) + "/name");
        Game.Run("wait 0.02");

        Game.Run("click Info(Clone)/base/Toggle");
        Assert.True(r.autoXumin);

        Game.Run("click Info(Clone)/base/out");
        Assert.Contains("【" + r.name + "】 不敢相信你的决定，愤然离开", Game.Info);
        Assert.DoesNotContain(r.id, Data.gangs[1].pupils);
    }

    [Fact]
    public void Skills_learned_from_the_master_and_forgotten()
    {
        Game.NewGame();
        // The pupil's master is set to a disciple who knows 落石术, so row 0 of the learn list offers
        // that skill at a cost of 练功丹.
        var master = Game.AddDisciple();
        master.skills.Add("落石术");
        var pupil = Game.AddDisciple();
        pupil.master = master.id;
        Game.Run("click BasePanel/Menu/pupils");
        Game.Run("click " + Game.Row("pupils(Clone)", pupil) + "/name");
        Game.Run("click Info(Clone)/tabs/TianFu");
        Game.Run("wait 0.02");
        const string learn = "Info(Clone)/TianFu/sturdy/scroll/Viewport/Content/#0";
        Assert.Contains("需练功丹", Game.Look(learn));
        Game.Run("click " + learn + "/name");
        // With no 练功丹 the learning is refused. With two, one pill buys the skill, and a second try
        // is refused as already known, so one pill remains at the end.
        Assert.Contains("您没有足够的 练功丹", Game.Look("Tip(Clone)/alert"));

        Store.AddItem("练功丹", 1, 2);
        Game.Run("click " + learn + "/name");
        Assert.Equal(new[] { "落石术" }, pupil.skills);
        Game.Run("click " + learn + "/name");
        Assert.Contains("已经有这个功法", Game.Look("Tip(Clone)/alert"));

        // yongyou lists the skills the pupil holds. Its row 0 shows the skill's tip at rank 2, and
        // play followed by yes forgets the skill.
        Game.Run("wait 0.02");
        Game.Run("click Info(Clone)/TianFu/sturdy/yongyou/Viewport/Content/#0/name");
        Assert.Contains("落石术 2阶", Game.Look("Tip(Clone)/skill/title"));
        Game.Run("click Info(Clone)/TianFu/sturdy/yongyou/Viewport/Content/#0/play");
        Game.Run("click Tip(Clone)/alert/yes");
        Assert.Empty(pupil.skills);

        // Six skills fill the pupil's limit, so learning is refused again and no pill is spent.
        pupil.skills.AddRange(new[] { "风刃", "水箭术", "火球术", "掌心雷", "毒手", "金刚诀" });
        Game.Run("click " + learn + "/name");
        Assert.Contains("已经满6个功法了", Game.Look("Tip(Clone)/alert"));
        Assert.Equal(1, Store.getItemNum(1, "练功丹"));
    }

    [Fact]
    public void Invite_a_friend_and_list_children()
    {
        Game.NewGame();
        var loyal = Game.AddDisciple();
        // This setup gives the invite list exactly one role: the gang-3 friend of a disciple with
        // Relate 50.
        loyal.Relate = 50;
        var friend = Game.AddDisciple(3);
        loyal.friends.Add(friend.id);

        Game.Run("click BasePanel/Menu/recruit");
        Game.Run("click pupils(Clone)/menu/invite");
        Assert.Equal(new[] { friend }, Data.tempRoleList);
        // With no stones the invite fails. With plenty it succeeds: it costs stones, sets the
        // friend's SuoShu to 1 and drops gang 3's waiJiao to -20.
        Game.Stones = 0;
        Game.Run("click pupils(Clone)/scroll/Viewport/Content/#0/renMing");
        Assert.Contains("您没有足够的灵石", Game.Info);
        Game.Stones = 1000000;
        Game.Run("click pupils(Clone)/scroll/Viewport/Content/#0/renMing");
        Assert.Equal(1, friend.SuoShu);
        Assert.Equal(-20, Data.gangs[3].waiJiao);
        Assert.True(Game.Stones < 1000000);

        // A role joined to gang -1 is the one that the child list shows.
        var child = Game.AddDisciple(-1);
        Game.Run("click pupils(Clone)/menu/child");
        Assert.Equal(new[] { child }, Data.tempRoleList);
    }

    [Fact]
    public void Rankings_of_disciples_and_sects()
    {
        Game.NewGame();
        // The rank view lists eight roles, ordered by getZhanLi descending. The sect tab shows
        // eight rows, counted by their "rank:" labels, and one of them is marked 本门.
        Game.Run("click BasePanel/Menu/rank");
        var power = Data.tempRoleList.Select(r => r.getZhanLi()).ToList();
        Assert.Equal(8, power.Count);
        Assert.Equal(power.OrderByDescending(z => z), power);

        Game.Run("click ranks(Clone)/sect");
        var rows = Game.Look("ranks(Clone)/scroll");
        Assert.Contains("本门", rows);
        Assert.Equal(8, rows.Split("rank:").Length - 1);
        // Row 0's name opens that sect's Menpai view, which shows its relation.
        Game.Run("click ranks(Clone)/scroll/Viewport/Content/#0/name");
        Assert.Contains("关系:", Game.Look("Menpai(Clone)"));
    }

    [Fact]
    public void Another_sect_peace_raid_and_plunder()
    {
        Game.NewGame();
        var fighter = Game.AddDisciple();
        // Role 1 loses the 交际花 trait before the sect actions, whose waiJiao results are checked
        // below as exact numbers.
        Data.roleIndex[1].teXing.Remove("交际花");
        GlobalUiMgr.Instance.menpaiJs.show(Data.gangs[2]);
        Game.Stones = 0;
        Game.Run("click Menpai(Clone)/caozuo/zhengYu");
        Assert.Contains("你并没有那么多灵石", Game.Look("Tip(Clone)/alert"));
        Game.Stones = 1000000;
        // Peace (zhengYu) is refused with no stones; with enough, it sets gang 2's waiJiao to 10.
        // The raid (tuXi) then lowers it by 80 to -70 and shows a result of 胜 or 败.
        Game.Run("click Menpai(Clone)/caozuo/zhengYu");
        Assert.Equal(10, Data.gangs[2].waiJiao);

        Game.Run("click Menpai(Clone)/caozuo/tuXi");
        Assert.Equal(-70, Data.gangs[2].waiJiao);
        var raid = Game.Look("Tuxi(Clone)/scroll");
        Assert.Matches("win: [胜败]", raid);

        // Plunder asks for a fighter. One at 0.5 battleStatus is refused under the 60% rule, while
        // one at 1 fights, shows in BattlePanel and lowers waiJiao by five more to -75.
        Data.roleIndex[2].battleStatus = 1;
        fighter.battleStatus = 0.5f;
        Game.Run("click Menpai(Clone)/caozuo/lueDuo");
        Game.Run("click " + Game.Row("pupils(Clone)", fighter) + "/renMing");
        Assert.Contains("状态低于60%，不愿出战", Game.Look("Tip(Clone)/alert"));
        fighter.battleStatus = 1;
        Game.Run("click " + Game.Row("pupils(Clone)", fighter) + "/renMing");
        Assert.Contains(fighter.name, Game.Look("BattlePanel(Clone)/Player/name"));
        Assert.Contains("击败了", Game.Look("BattlePanel(Clone)/BattleLog"));
        Assert.Equal(-75, Data.gangs[2].waiJiao);
    }

    [Fact]
    public void Storehouse_shows_items_and_gives_gear()
    {
        Game.NewGame();
        var r = Game.AddDisciple();
        // The storehouse lists 聚灵丹 first. Buy opens the pupils list, and picking r uses one of the
        // two pills.
        Store.AddItem("聚灵丹", 1, 2);
        Store.AddItem("含光剑", 2);
        Game.Run("click BasePanel/Menu/store");
        Assert.Contains("name: 聚灵丹", Game.Look("StoreHouse(Clone)/ItemList/Panel/List/#0"));
        Game.Run("click StoreHouse(Clone)/ItemList/Panel/List/#0");
        Assert.Contains("聚灵丹 1阶", Game.Look("StoreHouse(Clone)/DetailPannel/name"));
        Game.Run("click StoreHouse(Clone)/DetailPannel/buy");
        Game.Run("click " + Game.Row("pupils(Clone)", r) + "/renMing");
        Assert.Equal(1, Store.getItemNum(1, "聚灵丹"));

        // On the equip tab, 含光剑 shows 攻击 +10%. Giving it to r sets r.equip and leaves none in
        // category 2.
        Game.Run("click StoreHouse(Clone)/TabPannel/equip");
        Game.Run("click StoreHouse(Clone)/ItemList/Panel/List/#0");
        Assert.Contains("攻击 +10%", Game.Look("StoreHouse(Clone)/DetailPannel/scroll"));
        Game.Run("click StoreHouse(Clone)/DetailPannel/buy");
        Game.Run("click " + Game.Row("pupils(Clone)", r) + "/renMing");
        Assert.Equal("含光剑", r.equip);
        Assert.Equal(0, Store.getItemNum(2, "含光剑"));
    }

    [Fact]
    public void Market_goods_need_a_watched_reward_video()
    {
        Game.NewGame();
        // The market offers three goods. Buying without a watched reward video pauses time and
        // adds nothing to the store.
        Game.Run("click BasePanel/Menu/market");
        Assert.Equal(3, Store.ItemList.Count);
        Game.Run("click StoreHouse(Clone)/ItemList/Panel/List/#0");
        var item = Store.ItemList.Keys.First();
        Game.Run("click StoreHouse(Clone)/DetailPannel/buy");
        Assert.True(Data.stopTime);
        Assert.Equal(3, Store.ItemList.Count);
        Assert.Equal(0, Store.getItemNum(1, item) + Store.getItemNum(2, item));

        // With rewardWatched set, the buy goes through: the item is stored, the market drops to
        // two goods and time runs again. The flag is cleared right after, so later tests see no
        // watched video.
        GlobalUiMgr.Instance.mainJs.GetComponent<Example>().rewardWatched = true;
        Game.Run("click StoreHouse(Clone)/ItemList/Panel/List/#0");
        Game.Run("click StoreHouse(Clone)/DetailPannel/buy");
        GlobalUiMgr.Instance.mainJs.GetComponent<Example>().rewardWatched = false;
        Assert.Equal(1, Store.getItemNum(1, item) + Store.getItemNum(2, item));
        Assert.Equal(2, Store.ItemList.Count);
        Assert.Contains("获得" + item + "，已放入仓库", Game.Info);
        Assert.False(Data.stopTime);
    }

    [Fact]
    public void Marriage_and_apprenticeship()
    {
        Game.NewGame();
        var boy = Game.AddDisciple();
        var girl = Game.AddDisciple();
        // Gender 1 and 0 decide which side each role fills. Both are picked from the pupils list,
        // and the girl's name then shows in her slot.
        boy.gender = 1;
        girl.gender = 0;
        Game.Run("click BasePanel/Menu/marry");
        Game.Run("click LianYin(Clone)/LianYin/boy");
        Game.Run("click " + Game.Row("pupils(Clone)", boy) + "/renMing");
        Game.Run("click LianYin(Clone)/LianYin/girl");
        Game.Run("click " + Game.Row("pupils(Clone)", girl) + "/renMing");
        Assert.Contains(girl.name, Game.Look("LianYin(Clone)/LianYin/girl"));
        // 10000 stones are not enough for the wedding, but 20000 are, after which each spouse
        // field holds the other's id.
        Game.Stones = 10000;
        Game.Run("click LianYin(Clone)/LianYin/jieHun");
        Assert.Contains("你并没有足够灵石为他们举办婚礼", Game.Look("Tip(Clone)/alert"));
        Game.Stones = 20000;
        Game.Run("click LianYin(Clone)/LianYin/jieHun");
        Assert.Equal((girl.id, boy.id), (boy.spouse, girl.spouse));

        // BaiShi with the same pair makes the boy the girl's master and lists her among his
        // pupils.
        Game.Run("click BasePanel/Menu/master");
        Game.Run("click LianYin(Clone)/BaiShi/boy");
        Game.Run("click " + Game.Row("pupils(Clone)", boy) + "/renMing");
        Game.Run("click LianYin(Clone)/BaiShi/girl");
        Game.Run("click " + Game.Row("pupils(Clone)", girl) + "/renMing");
        Game.Run("click LianYin(Clone)/BaiShi/baishi");
        Assert.Equal(boy.id, girl.master);
        Assert.Contains(girl.id, boy.pupils);
    }

    [Fact]
    public void Buildings_hall_mine_alchemy_and_world()
    {
        Game.NewGame();
        var elder = Game.AddDisciple();
        Game.Building(1);
        // 10000 stones pay exactly for the hall's upgrade to level 2, which raises people to 200.
        // jiCheng stores elder's id in work8; after a wait his name shows, and the next upgrade
        // costs 40000.
        Game.Stones = 10000;
        Game.Run("click BasePanel/build/DaDian/Zhangmen/up");
        Assert.Equal((2, 200, 0), (Data.commonInt["daDianLv"], Data.commonInt["people"], Game.Stones));
        Game.Run("click BasePanel/build/DaDian/Zhangmen/jiCheng");
        Game.Run("click " + Game.Row("pupils(Clone)", elder) + "/renMing");
        Assert.Equal(elder.id, Data.commonInt["work8"]);
        Game.Run("wait 2");
        Assert.Contains(elder.name, Game.Look("BasePanel/build/DaDian/Zhangmen/jiCheng"));
        Assert.Contains("升级消耗：40000灵石", Game.Look("BasePanel/build/DaDian/Zhangmen/up"));

        Game.Building(2);
        // On tab 2, add sets lingKuang to 101, and after a wait the yield label shows the same
        // number per month.
        Game.Run("click BasePanel/build/FuMo/guDing/add");
        Assert.Equal(101, Data.commonInt["lingKuang"]);
        Game.Run("wait 0.02");
        Assert.Contains("灵石产量：+101/月", Game.Look("BasePanel/build/FuMo/guDing/chanliang"));

        Game.Building(4);
        // On tab 4, option 3 is refused because it needs hall level 3, while option 2 sets danType
        // to 1 and shows 传功丹 as its gain.
        Game.Run("pick BasePanel/build/QiFang/select/Dropdown 3");
        Assert.Contains("请先将大殿等级升到3级", Game.Look("Tip(Clone)/alert"));
        Game.Run("pick BasePanel/build/QiFang/select/Dropdown 2");
        Assert.Equal(1, Data.commonInt["danType"]);
        Assert.Contains("传功丹", Game.Look("BasePanel/build/QiFang/select/gain"));

        Game.Building(6);
        Game.Run("wait 0.02");
        // On tab 6 the beast is 凤凰. Sending elder against it opens a battle and reports his
        // defeat, and addRole then adds 马老师 to gang 1 and hides the world view.
        Assert.Contains("凤凰", Game.Look("BasePanel/build/World/shenshou/name"));
        Game.Run("click BasePanel/build/World/shenshou/Button");
        Game.Run("click " + Game.Row("pupils(Clone)", elder) + "/renMing");
        Assert.Contains("凤凰", Game.Look("BattlePanel(Clone)/Enemy/name"));
        Assert.Contains("【" + elder.name + "】战败", Game.Info);

        Game.Run("click BasePanel/build/World/test/addRole");
        Assert.Contains(Data.gangs[1].pupils, id => Data.roleIndex[id].name == "马老师");
        Assert.Equal("BasePanel/build/World is not shown", Game.Look("BasePanel/build/World"));
    }

    [Fact]
    public void A_fight_is_logged_and_replayed_from_the_info_list()
    {
        Game.NewGame();
        Game.Building(6);
        // testFight runs a fight for a role named 测试员 and shows it in BattlePanel. The log text is
        // kept for comparison with the replay.
        Game.Run("click BasePanel/build/World/test/testFight");
        var log = Game.Look("BattlePanel(Clone)/BattleLog");
        Assert.Contains("测试员", Game.Look("BattlePanel(Clone)/Player/name"));
        Assert.Contains("击败了", log);
        Assert.Contains("攻击：", Game.Look("BattlePanel(Clone)/Enemy/attr/atk"));

        // The newest battle log's index goes into a type 99 info entry, "fight-1-<index>".
        // Clicking that entry after closing the panel must show the same log again.
        int logId = GlobalBattleMgr.Instance.battleHistoryLog.Count - 1;
        GlobalUiMgr.Instance.showEvent(99, "fight-1-" + logId);
        Game.Run("click BattlePanel(Clone)/close");
        Assert.Contains("掠夺战", Game.Info);
        Game.Run("click BasePanel/InfoScroll/Viewport/Content/pupilItem(Clone)");
        Assert.Equal(log, Game.Look("BattlePanel(Clone)/BattleLog"));
    }

    [Fact]
    public void The_info_list_keeps_the_newest_100_and_tips_confirm()
    {
        Game.NewGame();
        // 150 messages are posted. After the wait, the info list holds between 100 and 126 rows,
        // and the oldest one, 消息0, is gone.
        for (int i = 0; i < 150; i++) GlobalUiMgr.Instance.showEvent(0, "消息" + i);
        Game.Run("wait 26");
        var content = GlobalUiMgr.Instance.infoContent;
        Assert.InRange(content.childCount, 100, 102 + 24);
        // A newline is added after Info so that the pattern can match 消息0 even if it were the last
        // line.
        Assert.DoesNotContain("消息0\n", Game.Info + "\n");

        bool confirmed = false;
        // Both tips get a callback that sets confirmed. Clicking the alert's yes sets it and hides
        // the whole Tip view, exception text included.
        GlobalUiMgr.Instance.tipJs.showException("出错了", () => confirmed = true);
        Assert.Contains("出错了", Game.Look("Tip(Clone)/exception"));
        GlobalUiMgr.Instance.tipJs.showAlert("确定？", () => confirmed = true);
        Game.Run("click Tip(Clone)/alert/yes");
        Assert.True(confirmed);
        Assert.Equal("Tip(Clone) is not shown", Game.Look("Tip(Clone)"));
    }
}
