/*
 * Runs the sect simulation's random events. Each call to eventYearMonth gives personal events to a
 * rolling window of roles from GlobalDataMgr.roleIndex, then starts sect-level events picked by
 * month and year. The events read and change shared GlobalDataMgr state: gangs' waiJiao, roles'
 * Relate and ties, and the commonInt resource counts. Results are reported through
 * GlobalUiMgr.showEvent. Sect id 1 is the player's own sect, and rival sect handling skips every
 * id of 1 or less. Combat events pass role pairs to battleJs.fight and apply defeat losses through
 * zhanBai inside its callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class EventHappen
{
    /// <summary>
    /// Reached from eventYearMonth in month 7. It runs the raid roll before the role-departure
    /// roll, and each does its own year check: raids happen in odd years, departures when year % 20
    /// is 18.
    /// </summary>
    public void gangsEvent(int year)
    {
        lueDuo(year);
        liZhi(year);
    }

    // 世界资源紧张
	private void wordBeng(int year){
		// Fires once per 200-year cycle, for example in years 188 and 388. The -5 is negative, so
		// changeWaiJiao applies it unscaled and clamps the result at -100.
		if (year % 200 == 188) {
			int value = -5;
			string addText = "世界资源紧张，各派之间关系下降 " + value;
			Singleton<GlobalUiMgr>.Instance.showEvent(4, addText);
			foreach (var item in Singleton<GlobalDataMgr>.Instance.gangs) {
				Gangs g = item.Value;
				if (g.id <= 1) continue;
				g.changeWaiJiao (value);
			}
		}
	}

    // 某门派蛊惑弟子
    private void gangsTaoZei()
    {
        // Unity's integer Random.Range excludes its upper bound, so this returns on rolls 0–79 and
        // the event goes ahead 20% of the time.
        if (UnityEngine.Random.Range(0, 100) < 80) return;

        
        foreach (var item in Singleton<GlobalDataMgr>.Instance.gangs)
        {
            Gangs g = item.Value;
            if (g.id <= 1) continue;

            // Only sects below -20 waiJiao qualify, and each one passes the roll on 30 of the 99
            // values 1–99.
            if (g.waiJiao >= -20 || UnityEngine.Random.Range(1, 100) < 70) continue;

            int value = -10;

            foreach (var rId in g.pupils)
            {
                Role r = Singleton<GlobalDataMgr>.Instance.roleIndex[rId];
                // The amount is applied and displayed with the same variable.
                r.Relate += value;
            }

            string addText = "<" + g.name + "> 对内蛊惑弟子，导致该门派弟子对本门好感度下降" + value;
            Singleton<GlobalUiMgr>.Instance.showEvent(2, addText);

            // Stops after the first sect that acts, so at most one sect's pupils are affected per
            // call.
            break;
        }
    }

    // 某门派挑拨离间
    private void gangsFeiBang()
    {
        // Every sect below -50 may sow discord, and each one hits at most one other sect because
        // the break below exits only the inner loop.
        foreach (var item in Singleton<GlobalDataMgr>.Instance.gangs)
        {
            Gangs g = item.Value;
            if (g.id <= 1) continue;
            if (g.waiJiao >= -50) continue;

            foreach (var item2 in Singleton<GlobalDataMgr>.Instance.gangs)
            {
                Gangs g2 = item2.Value;
                // A sect already pinned at -100 is skipped, as is any sect at 80 or above.
                if (g2.id <= 1 || g == g2 || g2.waiJiao >= 80 || g2.waiJiao == -100) continue;
                if (UnityEngine.Random.Range(1, 100) < 70) continue;

                int value = -10;
                g2.changeWaiJiao(value);

                string addText = "<" + g.name + ">挑拨离间，导致<" + g2.name + ">与本派关系下降" + value;
                Singleton<GlobalUiMgr>.Instance.showEvent(4, addText);

                break;
            }
            
        }
    }

    // 门派奖励
	private void gangsZeng(int year){
		// Gifts come only in years ending in 7, such as 17 or 27. The call happens in month 5.
		if (year % 10 != 7)
			return;

		foreach (var item in Singleton<GlobalDataMgr>.Instance.gangs) {
			Gangs g = item.Value;
			if (g.id <= 1)
				continue;

			// A sect needs waiJiao of 40 or more and must then pass the roll on 50 of 99 values.
			if (g.waiJiao < 40 || UnityEngine.Random.Range (1, 100) < 50)
				continue;

			int type;

			// Friendliness picks the gift tier. At 40–59, Range(3,6) yields 3–5, a bulk resource.
			// At 60 and above, Range(6,8) yields 6 or 7, a pill or a fabao.
			if (g.waiJiao < 60) {
				type = UnityEngine.Random.Range (3, 6);
			} else {
				type = UnityEngine.Random.Range (6, 8);
			}
			
			string addText ;
			// Used only by the resource cases. The range is 5000 to 13999 inclusive.
			int cnt = UnityEngine.Random.Range (5000, 14000);

			switch (type) {
			case 3:
				addText= "<" + g.name + ">送来了灵石" + cnt;
				Singleton<GlobalDataMgr>.Instance.commonInt ["lingShi"] += cnt;
				Singleton<GlobalUiMgr>.Instance.showEvent(4, addText);
				break;
			case 4:
				addText = "<" + g.name + ">送来了草药" + cnt;
				Singleton<GlobalDataMgr>.Instance.commonInt ["caoYao"] += cnt;
				Singleton<GlobalUiMgr>.Instance.showEvent (4, addText);
				break;
			case 5:
				addText = "<" + g.name + ">送来了兽丹" + cnt;
				Singleton<GlobalDataMgr>.Instance.commonInt ["caiLiao"] += cnt;
				Singleton<GlobalUiMgr>.Instance.showEvent (4, addText);
				break;
			case 6:
				// Grade index 1–3 of danyaoPinJie; the message names the pill given.
				int pjIdx = UnityEngine.Random.Range (1, 4);
				string[] arr = Singleton<GlobalDataMgr>.Instance.danyaoPinJie[pjIdx];
				int dIdx = UnityEngine.Random.Range (0, arr.Length);
				Singleton<GlobalStoreMgr>.Instance.AddItem (arr [dIdx], 1, 1);
				addText = "<" + g.name + ">送来了丹药 " + arr [dIdx];
				Singleton<GlobalUiMgr>.Instance.showEvent (4, addText);
				break;
			case 7:
				int fIdx = UnityEngine.Random.Range (1, 4);
				string[] sourceFb = Singleton<GlobalDataMgr>.Instance.fabaoInfo [fIdx];
				int fbIdx = UnityEngine.Random.Range (0, sourceFb.Length);
				// The second AddItem argument is 2 here and 1 for pills; the rest of the call
				// matches.
				Singleton<GlobalStoreMgr>.Instance.AddItem (sourceFb [fbIdx], 2, 1);

				addText = "<" + g.name + ">送来了法宝 " + sourceFb [fbIdx];
				Singleton<GlobalUiMgr>.Instance.showEvent (4, addText);
				break;
			}

		}
	}

    // 门派离职
    private void liZhi(int year)
    {
        // Departures happen in years where year % 20 is 18. Every branch that changes a role ends
        // with break, so at most one role leaves or joins per call.
        if (year % 20 == 18) {
            foreach (var item in Singleton<GlobalDataMgr>.Instance.roleIndex) {
                Role r = item.Value;

                // Any role holding a post (work above 0) is passed over before the sect checks
                // below.
                if (r.work > 0) continue;

                if (r.SuoShu == 1) { // 本门
                    if (r.work == 9) continue;
                    if (r.Relate >= -20) continue;

                    if (UnityEngine.Random.Range (1, 100) < 30) {
                        Singleton<GlobalDataMgr>.Instance.gangs [r.SuoShu].quit (r);
                        string addText = "【" + r.name + "】与现任掌门不合，离开门派，成为一名散修";
                        Singleton<GlobalUiMgr>.Instance.showEvent (2, addText);

                        break;
                    }
                } else if (r.SuoShu == 0) { // 散修
                    // The roll is 1–99, so it always passes. Every sect-less role reaching here is
                    // placed unless gId is 1.
                    if (UnityEngine.Random.Range (1, 100) < 100) {

                        // Draws 1–7. On 1 the role is skipped and the loop moves to the next role,
                        // so gangs must hold keys 2 through 7 or the indexer throws.
                        int gId = UnityEngine.Random.Range (1, 8);
                        if (gId == 1)
                            continue;

                        Gangs g = Singleton<GlobalDataMgr>.Instance.gangs [gId];
                        g.join (r);

                        // The defamation penalty applies only when the recruit's Relate toward the
                        // player's sect is -60 or lower.
                        if (r.Relate <= -60) {
                            int value = -10;
                            g.changeWaiJiao (value);
                            string addText = "【" + r.name + "】加入新门派<" + g.name + ">，并诽谤本门，导致该门派对本门友好度下降" + value;
                            Singleton<GlobalUiMgr>.Instance.showEvent (2, addText);
                        }

                        break;
                    }
                } else if (r.SuoShu < 0) { // 野人
                    continue;
                }else { // 其他门
                    if (UnityEngine.Random.Range (1, 100) < 10) {
                        Singleton<GlobalDataMgr>.Instance.gangs [r.SuoShu].quit (r);
                        break;
                    }
                }
            }
        }
    }

    // 突袭
    private void tuXi(int year)
    {
        Gangs g1 = Singleton<GlobalDataMgr>.Instance.gangs[1];
        // Raids happen in odd years, in month 3, and only when the player's sect has more than 5
        // pupils.
        if (year % 2 == 1 && g1.pupils.Count > 5) {
            Gangs g2 = null;

            foreach (var item in Singleton<GlobalDataMgr>.Instance.gangs) {
                if (item.Value.id <= 1) continue;
                // Only sects below -70 waiJiao can raid. The first one that passes the roll
                // attacks.
                if (item.Value.waiJiao >= -70) continue;

                if (UnityEngine.Random.Range (1, 100) < 70) continue;

                g2 = item.Value;
				break;
            }

            if (g2 == null) return;

            string addText = "<" + g2.name + "> 对本门发动突袭";
            Singleton<GlobalUiMgr>.Instance.showEvent(2, addText);

			// 获取战力较高人员
			List<Role> tpRoles = g2.getZhanShi(5, 0.6f);

			List<Dictionary<string,string>> logs = new List<Dictionary<string,string>>();

			// i indexes attackers in tpRoles and j indexes defenders in g1.pupils. The loop ends
			// when either side runs out.
			int i = 0;
			int j = 0;
			// Both indices move only inside the fight callback, so this loop relies on fight
			// calling it before returning.
			while (j < g1.pupils.Count) {
				if (i >= tpRoles.Count) break;

				Role zhanshi = Singleton<GlobalDataMgr>.Instance.roleIndex [g1.pupils [j]];

				// Defenders below 0.4 battleStatus are skipped without fighting.
				if (zhanshi.battleStatus < 0.4) {
					j++;
					continue;
				}

				Dictionary<string,int> dict = new Dictionary<string, int> ();
				dict ["player"] = zhanshi.id;
				dict ["enemy"] = tpRoles [i].id;
				dict ["showDetail"] = 0;
				Singleton<GlobalUiMgr>.Instance.battleJs.fight (dict, (data) => {
					if(data["win"]=="1"){ // 玩家胜利

						float pchp = float.Parse(data["pchp"]);
						float pmhp = float.Parse(data["pmhp"]);
						// 玩家受伤严重，战败
						if(pchp / pmhp < 0.5){
							j++;
						}
						i++;
					}else{ // 玩家失败
						// Each lost duel costs the sect resources through zhanBai before the
						// attacker's HP is checked.
						zhanBai (zhanshi);

						float echp = float.Parse(data["echp"]);
						float emhp = float.Parse(data["emhp"]);
						// 敌人受伤严重，战败
						if(echp / emhp < 0.5){
							i++;
						}
						j++;
					}
					logs.Add(data);
				});
				
			}

            if (logs.Count <= 0) {
                addText = "并未发生战斗";
                Singleton<GlobalUiMgr>.Instance.showEvent(0, addText);
            } else {
                // histId is the list count before Add, so it equals the index the new log gets.
                // The message "fight-2-histId" shown with type 99 refers to that entry.
                int histId = Singleton<GlobalBattleMgr>.Instance.tuxiHistoryLog.Count;
                Singleton<GlobalBattleMgr>.Instance.tuxiHistoryLog.Add(logs);
                addText = "fight-2-" + histId;
                Singleton<GlobalUiMgr>.Instance.showEvent(99, addText);
            }
        }
    }

    // 掠夺
    private void lueDuo(int year)
    {
        // Raids happen in odd years. The loop stops at the first sect with negative waiJiao that
        // passes the roll. If that sect has no pupil at 0.8 battleStatus or above, enemy stays
        // null and nothing happens.
        if (year % 2 == 1) {
            Role enemy = null;
            Gangs ganger = null;

            foreach (var item in Singleton<GlobalDataMgr>.Instance.gangs) {
                if (item.Value.id <= 1) continue;
                if (item.Value.waiJiao >= 0) continue;

                if (UnityEngine.Random.Range (1, 100) < 70) continue;

                enemy = item.Value.getZhanShi (1, 0.8f).FirstOrDefault();
                break;
            }

            if (enemy == null) return;

            Role yingZhan = Singleton<GlobalDataMgr>.Instance.gangs [1].getZhanShi (1, 0.6f).FirstOrDefault();
            // The raider's sect is looked up from the enemy role's SuoShu rather than kept from
            // the loop.
            ganger = Singleton<GlobalDataMgr>.Instance.gangs [enemy.SuoShu];

            string addText = "<" + ganger.name + "> 对我方领地进行掠夺";
            Singleton<GlobalUiMgr>.Instance.showEvent(0, addText);

            // Without a defender at 0.6 status or above, the raid is only announced and no
            // resources are lost.
            if (yingZhan == null) {
                addText = "无人应战";
                Singleton<GlobalUiMgr>.Instance.showEvent(0, addText);
                return;
            }

            Dictionary<string,int> dict = new Dictionary<string, int> ();
            dict ["player"] = yingZhan.id;
            dict ["enemy"] = enemy.id;
            dict ["showDetail"] = 0;
            dict ["type"] = 2;
            Singleton<GlobalUiMgr>.Instance.battleJs.fight (dict, (data) => {
                addText = "fight-1-" + data["logId"];
                Singleton<GlobalUiMgr>.Instance.showEvent (99, addText);

                if(data["win"]=="1"){
                    addText = "本门弟子【" + yingZhan.name + "】击退来犯敌人";
                    Singleton<GlobalUiMgr>.Instance.showEvent(3, addText);
                }else{
                    zhanBai(yingZhan);
                }
            });
        }
    }

    private void zhanBai(Role r){
        // Picks one of three stocks at random. The amount comes from getLueDuoValue and is capped
        // at the current stock, so a count never goes negative. For example, losing 800 with 500
        // lingShi takes only 500.
        int[] types = new int[] { 3, 4, 5 };
        int idx = UnityEngine.Random.Range(0,types.Length);
        int addType = types[idx];

        int value = Singleton<GlobalUiMgr>.Instance.menpaiJs.getLueDuoValue(r);

        switch(addType){
            case 3:
                if(value > Singleton<GlobalDataMgr>.Instance.commonInt["lingShi"]) 
                    value = Singleton<GlobalDataMgr>.Instance.commonInt["lingShi"];
                // Spirit stones go through RedMoney, while the other two stocks are reduced in
                // commonInt directly.
                Singleton<GlobalDataMgr>.Instance.RedMoney (value);
                // The message is skipped when the stock was already empty.
                if(value > 0){
                    string item = "灵石 -" + value;
                    Singleton<GlobalUiMgr>.Instance.showEvent(2, item);
                }
                break;
            case 4:
                if(value > Singleton<GlobalDataMgr>.Instance.commonInt["caoYao"]) 
                    value = Singleton<GlobalDataMgr>.Instance.commonInt["caoYao"];
                Singleton<GlobalDataMgr>.Instance.commonInt["caoYao"] -= value;
                if(value > 0){
                    string item = "草药 -" + value;
                    Singleton<GlobalUiMgr>.Instance.showEvent(2, item);
                }
                break;
            case 5:
                if(value > Singleton<GlobalDataMgr>.Instance.commonInt["caiLiao"]) 
                    value = Singleton<GlobalDataMgr>.Instance.commonInt["caiLiao"];
                Singleton<GlobalDataMgr>.Instance.commonInt["caiLiao"] -= value;
                if(value > 0){
                    string item = "兽丹 -" + value;
                    Singleton<GlobalUiMgr>.Instance.showEvent(2, item);
                }
                break;
        }
    }

    /// <summary>
    /// Resumes from the saved eventIndex and resets it to 0 when it is at or beyond the role count.
    /// That happens after the whole dictionary was walked or after roles were removed.
    /// </summary>
    public void eventYearMonth(int year, int month)
    {
        int idx = Singleton<GlobalDataMgr>.Instance.eventIndex;

        int len = Singleton<GlobalDataMgr>.Instance.roleIndex.Count;

        if (idx >= len) idx = 0;

        int now = 0;
        // The window is min(10, len/3). The break below lets roles idx through idx+count run, so
        // count+1 roles are handled. For example, idx 0 with count 10 handles positions 0–10 and
        // saves 11. Fewer than 3 roles gives count 0, so one role per call.
        int count = 10;
        if (count > len / 3)
            count = len / 3;

        foreach (var item in Singleton<GlobalDataMgr>.Instance.roleIndex) {

            if (now < idx) {
                now++;
                continue;
            }

            if (now - count > idx)
                break;

            Role r = item.Value;

            roleEvent (r);

            if (r.SuoShu == 1) {
                ourRoleEvent (r);
            }

            now++;
        }

        // When the loop runs to the end, now equals the role count, and the next call starts over
        // at 0.
        Singleton<GlobalDataMgr>.Instance.eventIndex = now;

        switch (month) {
            case 1:
                break;
            case 2:
                zhaoMu (year);
                break;
            case 3:
                tuXi (year);
                break;
            case 4:
                // Discord happens only in years where year % 20 is 7, in month 4.
                if (year % 20 == 7) {
                    gangsFeiBang ();
                }
                break;
            case 5: {
                gangsTaoZei ();
                gangsZeng (year);
                break;
            }
            case 6:
                shengYu();
                break;
            case 7:
                gangsEvent (year);
                break;
            case 9: {
                wordBeng (year);
                break;
            }
        }
    }

    // 生育
    private void shengYu()
    {
        // Runs 20% of the time. At most one couple has a child per call.
        if (UnityEngine.Random.Range(0, 100) < 80) return;

        Role r1 = null;
        Role r2 = null;
        foreach(int rId in Singleton<GlobalDataMgr>.Instance.gangs[1].pupils)
        {
            Role r = Singleton<GlobalDataMgr>.Instance.roleIndex[rId];
            if (r.SuoShu == 1 && r.spouse > 0)
            {
                Role sRole = Singleton<GlobalDataMgr>.Instance.getRole(r.spouse);

                if (sRole == null || sRole.SuoShu != 1) continue;

                // Only the partner whose gender is not 0 and who has fewer than 3 children can
                // start it. Even then 9 of 99 rolls skip them.
                if (r.children.Count >= 3 || r.gender == 0 || UnityEngine.Random.Range(1, 100) < 10) continue;
                
                r1 = r;
                r2 = sRole;
                break;
            }
        }


        if (r1 != null )
        {
            Role r = new Role();
            r.initData();

            r.age = 1;
            r.grade = 0;

            // 迦蓝缘隐藏属性
            int hideCommon = 0;
            // Sect origin "迦蓝" adds a flat 10 to each of the four inherited attributes.
            if(Singleton<GlobalDataMgr>.Instance.gangs[1].comeFrom == "迦蓝")
            {
                hideCommon = 10;
            }

            // 父母属性对子女影响
            double yly = 0.15;
            // Each attribute gains 15% of the parents' sum, truncated to int, on top of the
            // initData value, and is capped at 100. For example, parents with qili 50 and 70 give
            // 7.5 + 10.5 = 18.
            r.qili += (int)(r1.qili * yly + r2.qili * yly) + hideCommon;
            if (r.qili > 100)
                r.qili = 100;
            r.tiZhi += (int)(r1.tiZhi * yly + r2.tiZhi * yly) + hideCommon;
            if (r.tiZhi > 100)
                r.tiZhi = 100;
            r.xingYun += (int)(r1.xingYun * yly + r2.xingYun * yly) + hideCommon;
            if (r.xingYun > 100)
                r.xingYun = 100;
            r.wuXing += (int)(r1.wuXing * yly + r2.wuXing * yly) + hideCommon;
            if (r.wuXing > 100)
                r.wuXing = 100;

            // The id must be assigned before it is stored as a child of both parents.
            Singleton<GlobalDataMgr>.Instance.setRoleId(r);
            r.father = r1.id;
            r.mother = r2.id;
            r1.children.Add(r.id);
            r2.children.Add(r.id);

            // The child joins the sect keyed -1. liZhi skips any role whose SuoShu is negative.
            Singleton<GlobalDataMgr>.Instance.gangs[-1].join (r);

            string addText = "【" + r1.name + "】与【" + r2.name + "】生下了孩子【" + r.name + "】";
            Singleton<GlobalUiMgr>.Instance.showEvent (3, addText);
        }
    }

    // 招募
    public void zhaoMu(int year)
    {
        // Recruiting happens in years where year % 5 is 3, in month 2.
        if (year % 5 == 3) {
            foreach (var item in Singleton<GlobalDataMgr>.Instance.gangs) {
                // Together with the next check, this gives one new role to each sect keyed above 1
                // that has fewer than 30 pupils.
                if (item.Value.pupils.Count >= 30 && item.Key != 1) continue;
                
                if (item.Key <= 1) continue;
                Role r = new Role ();
                r.initData ();
                Singleton<GlobalDataMgr>.Instance.setRoleId (r);

                item.Value.join (r);
            }
        }
    }

    // 角色事件
    public void roleEvent(Role r)
    {
        // Three chained rolls: 2% for a friendship, then 2% for a feud only if that failed, then
        // 3% for sect roles above 1 to get new equipment. At most one of them happens per call.
        if (UnityEngine.Random.Range (0, 1000) < 20) {
			Role friend = null;

			if (r.teXing.Contains ("孤僻"))
				return;

			if (r.friends.Count >= 3)
				return;

            foreach (var item in Singleton<GlobalDataMgr>.Instance.roleIndex) {
                Role r2 = item.Value;

				// Both sides are capped at 3 friends, and a "孤僻" trait on either side blocks the
				// friendship.
				if (r == r2 || r2.friends.Count >= 3 || r2.teXing.Contains("孤僻"))
                    continue;

                // Pairs already linked as friends, enemies, master and pupil, or spouses are
                // skipped. The same filter is used for enemies below.
                if (r.friends.Contains (r2.id) || r.enemies.Contains (r2.id) || r.pupils.Contains(r2.id) || r2.pupils.Contains(r.id) || r.spouse == r2.id)
                    continue;

				// Values 0–10 pass, so each eligible candidate is taken with 11% chance. The first
				// one to pass becomes the friend.
				if(UnityEngine.Random.Range(0,100) > 10) continue;

                friend = r2;
                break;
            }

            if (friend == null) return;

            // Friendship is recorded on both roles so the 3-friend cap holds on each side.
            r.friends.Add (friend.id);
            friend.friends.Add (r.id);
        } else if (UnityEngine.Random.Range (0, 1000) < 20) {
			Role enemy = null;

			if (r.enemies.Count >= 3)
				return;

			if (r.teXing.Contains ("圆滑"))
				return;

			foreach (var item in Singleton<GlobalDataMgr>.Instance.roleIndex) {
				Role r2 = item.Value;

				if (r == r2 || r2.enemies.Count >= 3 || r2.teXing.Contains("圆滑"))
					continue;
				
				if (r.friends.Contains (r2.id) || r.enemies.Contains (r2.id) || r.pupils.Contains(r2.id) || r2.pupils.Contains(r.id) || r.spouse == r2.id)
					continue;

				// Enemies must belong to different sects. A "圆滑" trait on either side blocks the
				// feud.
				if(r.SuoShu == r2.SuoShu) continue;

				if(UnityEngine.Random.Range(0,100) > 10) continue;

				enemy = r2;
				break;
			}

			if (enemy == null) return;

			r.enemies.Add (enemy.id);
			enemy.enemies.Add (r.id);

		} else if (r.SuoShu > 1 && UnityEngine.Random.Range (0, 1000) < 30) {

            // 获取装备表
            string[] fbArr = Singleton<GlobalDataMgr>.Instance.fabaoInfo[r.grade / 6];

            //装备获得
            int index = UnityEngine.Random.Range(0, fbArr.Length);
            // The table is chosen by grade / 6, so for example grade 13 draws from fabaoInfo[2].
            r.equip = fbArr[index];
        }
    }

    /// <summary>
    /// An if/else-if chain for the player's own pupils, so at most one event happens per call. The
    /// rolls are out of 1000.
    /// </summary>
    public void ourRoleEvent(Role r)
    {
        int v = 18;
        // Base 18 per mille, plus the role's "非酋" value, raises the chance of losing all lingqi.
        // This applies only when lingqi is above 1000.
        v += r.getCommontValue("非酋");
        if (r.lingqi > 1000 && UnityEngine.Random.Range(0, 1000) < v)
        {
            r.lingqi = 0;
            string addText = "【" + r.name + "】 在闭关时受心魔反噬，灵气透支掏空";
            Singleton<GlobalUiMgr>.Instance.showEvent(2, addText);
        }
        else
        {

            v = 20;
            // Base 20 per mille, plus the "欧皇血统" value, for a breakthrough bonus.
            v += r.getCommontValue("欧皇血统");
            if (UnityEngine.Random.Range(0, 1000) < v)
            {
                string addText = "【" + r.name + "】 在闭关时突然顿悟,突破率提升";
                Singleton<GlobalUiMgr>.Instance.showEvent(3, addText);
                r.addTupo(10);
            }
            else if (r.enemies.Count > 0 && r.maxAge - r.age < 10 && UnityEngine.Random.Range(0, 1000) < 30)
            {
                foreach (int eId in r.enemies)
                {
                    Role enemy = Singleton<GlobalDataMgr>.Instance.getRole(eId);
                    if (enemy == null) continue;
                    // Only an enemy at most one grade below the role attacks. The first such enemy
                    // ends the search, so the role takes at most one zhanBai.
                    if (enemy.grade - r.grade >= -1)
                    {
                        string addText = "【" + r.name + "】受到仇人【" + enemy.name + "】偷袭，拼命杀出包围";
                        Singleton<GlobalUiMgr>.Instance.showEvent(0, addText);
						r.zhanBai ();
                        break;
                    }

                }
            }
            else if (UnityEngine.Random.Range(0, 1000) < 20 && r.spouse > 0)
            {

                Role spouse = Singleton<GlobalDataMgr>.Instance.getRole(r.spouse);
                if (spouse == null) return;

                // Gains at least 1000, otherwise doubles. For example, 400 becomes 1400 and 3000
                // becomes 6000.
                int v1 = r.lingqi;
                if (v1 < 1000) v1 = 1000;
                r.lingqi += v1;

                string addText = "【" + r.name + "】在双修后灵气大增";
                Singleton<GlobalUiMgr>.Instance.showEvent(3, addText);
            }
            else if (r.teXing.Contains("二五仔") && r.work != 9 && UnityEngine.Random.Range(0, 1000) < 100)
            {
                foreach (var pId in Singleton<GlobalDataMgr>.Instance.gangs[1].pupils)
                {
                    Role pRole = Singleton<GlobalDataMgr>.Instance.roleIndex[pId];
                    if (r.id == pRole.id || r.work == 9 || pRole.work == 9) continue;
                    if (UnityEngine.Random.Range(0, 100) < 80) continue;

                    int v2 = 5;
                    string addText = "【" + pRole.name + "】受到蛊惑，忠诚度降低" + v2;
                    Singleton<GlobalUiMgr>.Instance.showEvent(0, addText);

                    pRole.Relate -= 5;
                }
            }
            else if (r.Relate >= 80 && UnityEngine.Random.Range(0, 1000) < 50)
            {
                int v2 = 5;
                bool ok = false;
                foreach (var fId in r.friends)
                {
                    Role friend = Singleton<GlobalDataMgr>.Instance.getRole(fId);
                    if (friend != null)
                    {
                        friend.Relate += v2;
                        ok = true;
                    }
                }

                foreach (var pId in r.pupils)
                {
                    Role pupil = Singleton<GlobalDataMgr>.Instance.getRole(pId);
                    if (pupil != null)
                    {
                        pupil.Relate += v2;
                        ok = true;
                    }
                }

                foreach (var sId in r.children)
                {
                    Role sRole = Singleton<GlobalDataMgr>.Instance.getRole(sId);
                    if (sRole != null)
                    {
                        sRole.Relate += v2;
                        ok = true;
                    }
                }

                if (ok)
                {
                    string addText = "【" + r.name + "】到处宣传本门福利，使其好友，徒弟，子女忠诚提升" + v2;
                    Singleton<GlobalUiMgr>.Instance.showEvent(3, addText);
                }
            }
        }

    }
}
