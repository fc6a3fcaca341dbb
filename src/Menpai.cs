/*
 * Runs the panel for one gang. show stores the gang, and every FixedUpdate then redraws its
 * relation, head count, strength and per-realm pupil counts from GlobalDataMgr. The actions all
 * work on that stored gang: zhengYu pays to raise waiJiao, tuXi sends the player gang's fighters
 * against the target's pupils in a chain of battles, and lueDuo lets the player pick one pupil to
 * fight the target's first fighter. Each battle win feeds gainZiYuan, which rolls one random
 * reward scaled by the defeated role's grade. show must run before any action, because they all
 * read the gangs field.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Timers;
using System.Linq;
using Sirenix.OdinInspector;
using Unity.Mathematics;
using Random = UnityEngine.Random;

public class Menpai : BaseUI
{
    /// <summary>
    /// Set only by show. It stays null until then, which keeps updateView idle.
    /// </summary>
    private Gangs gangs;
    void Start()
    {

    }

    /// <summary>
    /// Redraws on every physics step, so values changed elsewhere, such as waiJiao after an action,
    /// show up without an explicit refresh.
    /// </summary>
    void FixedUpdate()
    {
        updateView();
    }

    public void show(Gangs g)
    {
        gameObject.SetActive(true);
        gangs = g;
        updateView();
    }


    private void updateView()
    {
        if (gangs == null) return;

        transform.Find("relate").GetComponent<Text>().text = "关系: " + gangs.waiJiao;
        transform.Find("name").GetComponent<Text>().text = gangs.name;
        transform.Find("count").GetComponent<Text>().text = "人数: " + gangs.pupils.Count;
        transform.Find("zhanli").GetComponent<Text>().text = "战力: " + gangs.getZhanLi(true);

        var caozuo = transform.Find("caozuo");
        // Id 1 is the gang that tuXi reads as the player's own (gangs[1]), so the action block is
        // hidden for it.
        if (gangs.id == 1)
        {
            caozuo.gameObject.SetActive(false);
        }
        else
        {
            caozuo.gameObject.SetActive(true);
        }

        caozuo.Find("need").GetComponent<Text>().text = "需灵石" + getWaiJiaoNeed();
 
        Dictionary<string, int> jingjies = new Dictionary<string, int>();

        foreach (int pupilId in gangs.pupils)
        {
            Role r = Singleton<GlobalDataMgr>.Instance.getRole(pupilId);
            if (r == null) continue;

            // Groups grades in threes into realm indexes: grades 1–3 give 0, 4–6 give 1 and 19–21
            // give 6. Integer division truncates toward zero, so grade 0 also gives 0. A grade of
            // 22 or more gives 7 or higher; it is counted but never displayed by the loop below.
            int jing = ((r.grade-1) / 3);

            if (jingjies.ContainsKey("jingjie"+jing))
            {
                jingjies["jingjie"+jing] += 1;
            } else
            {
                jingjies["jingjie" + jing] = 1; 
            }
        }
        string[] stepName = new string[7] { "炼气期", "筑基期", "金丹期", "元婴期", "出窍期", "洞虚期", "大乘期" };
        // Writes all seven realm labels and falls back to 0, so a count left over from a
        // previously shown gang is always overwritten.
        for (var i = 0; i < 7; i++)
        {
            string name = Singleton<GlobalDataMgr>.Instance.renderString(stepName[i], i);
            if (jingjies.ContainsKey("jingjie"+i))
            {
                 transform.Find("jingjie ("+i+")").GetComponent<Text>().text = name + "：" + jingjies["jingjie"+i];
            } else
            {
                transform.Find("jingjie (" + i + ")").GetComponent<Text>().text = name + "：0";
            }
        }
    }
    /// <summary>
    /// The cost grows with the size of waiJiao in either direction and with game years. For
    /// example, month 600 gives Year 51, so with waiJiao -20 the cost is 5000 + 10000 + 5000 =
    /// 20000. The year term adds 5000 only for each full 50 years.
    /// </summary>
    public int getWaiJiaoNeed()
    {
        int month = Singleton<GlobalDataMgr>.Instance.commonInt["month"];
        int Year = (month / 12) + 1;
        return 5000 + math.abs(gangs.waiJiao) * 500 + (Year / 50) * 5000;
    }

    public void zhengYu()
    {
        // waiJiao changes only when RedMoney returns true for this amount.
        if (Singleton<GlobalDataMgr>.Instance.RedMoney(getWaiJiaoNeed()))
        {
            gangs.changeWaiJiao(10);
            var title = "<" + gangs.name + "> 与我派关系小幅提升";
            Singleton<GlobalUiMgr>.Instance.showEvent(3, title);
        }
        else
        {
            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("你并没有那么多灵石");
        }
    }
    public void tuXi()
    {
        // Resumes time before the raid if it was stopped.
        if (Singleton<GlobalDataMgr>.Instance.stopTime == true)
            Singleton<GlobalUiMgr>.Instance.changeTimeStatus(1);

        Gangs player = Singleton<GlobalDataMgr>.Instance.gangs[1];

        var fighters = player.getZhanShi(5,0.6f);


        if (fighters.Count <= 0)
        {
            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("弟子们都不在状态，不愿出战");
            return;
        }

        var title = "<" + gangs.name + "> 与本门友好度大幅降低";
        Singleton<GlobalUiMgr>.Instance.showEvent(2, title);
        // The relation penalty is applied before any battle, so it stands even when no fight
        // happens.
        gangs.changeWaiJiao(-80);
        int pi = 0;
        List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
        int pupils = 0;
        // Two cursors walk the two sides: pi over the player's fighters and pupils over the
        // target's pupil list. Apart from the skip below, both advance only inside the fight
        // callback. The loop therefore relies on fight invoking the callback before it returns.
        // The list check after the loop relies on this too.
        while (pupils < gangs.pupils.Count)
        {
            if (pi >= fighters.Count) break;

            var role = Singleton<GlobalDataMgr>.Instance.roleIndex[gangs.pupils[pupils]];
            // Target pupils below 40% battleStatus sit out and are skipped.
            if (role.battleStatus < 0.4)
            {
                pupils++;
                continue;
            }

            var userInfo = new Dictionary<string, int>
            {
                ["player"] = fighters[pi].id,
                ["enemy"] = role.id,
                ["showDetail"] = 0,
                ["type"] = 2,

            };

            Singleton<GlobalUiMgr>.Instance.battleJs.fight(userInfo, (Dictionary<string, string> data) =>
            {
                // The winner stays in. After a win, the enemy always moves on, and the player
                // fighter is replaced only when below half HP. After a loss, the player fighter
                // always moves on, and the enemy is replaced only when below half HP. Example: a
                // win with pchp 30 of pmhp 100 gives a ratio of 0.3, so pi and pupils both
                // advance.
                if (data["win"] == "1")
                {
                    gainZiYuan(role);
                    var php = float.Parse(data["pchp"]);
                    var pmhp = float.Parse(data["pmhp"]);
                    if (php / pmhp < 0.5)
                    {
                        pi++;
                    }
                    pupils++;

                }
                else
                {

                    var echp = float.Parse(data["echp"]);
                    var emhp = float.Parse(data["emhp"]);
                    if (echp / emhp < 0.5)
                    {
                        pupils++;
                    }
                    pi++;

                }

                list.Add(data);
            });



        }
       

        // An empty list means no fight ran: the target had no pupils, or all of them were skipped
        // for low status.
        if (list.Count <= 0)
        {
            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("对方选择避战，未发生战斗");
            return;
        }
        else
        Singleton<GlobalUiMgr>.Instance.TuxiJs.show(list);
    }

    public void lueDuo()
    {
        if (Singleton<GlobalDataMgr>.Instance.stopTime == true)
            Singleton<GlobalUiMgr>.Instance.changeTimeStatus(1);
        // The first fighter returned for the target gang becomes the opponent. If there is none,
        // there is nothing to take.
        var fighters = gangs.getZhanShi(1, 0.6f);

        if (fighters.Count < 1)
        {
            var title = "对方太穷了，什么也拿不到";
            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert(title);

            return;
        }

        var enemy = fighters[0];
        // The callback runs for each chosen role. A role below 60% status is rejected and the
        // picker stays open, because hide is reached only after acceptance. Each accepted pick
        // costs 5 waiJiao before the battle.
        Singleton<GlobalUiMgr>.Instance.pupilsJs.show(101, (Role role) =>
        {

            if (role.battleStatus < 0.6)
            {
                var title = "【" + role.name + "】状态低于60%，不愿出战";
                Singleton<GlobalUiMgr>.Instance.tipJs.showAlert(title);
                return;
            }

            var wj = -5;
            gangs.changeWaiJiao(wj);
            var addText = "与<" + gangs.name  + "> 关系降低 " +  wj;
            Singleton<GlobalUiMgr>.Instance.showEvent(0, addText);
            var userInfo = new Dictionary<string, int>
            {
                ["player"] = role.id,
                ["enemy"] = enemy.id,
                ["showDetail"] = 1,
                ["type"] = 2,

            };

            Singleton<GlobalUiMgr>.Instance.battleJs.fight(userInfo, (Dictionary<string, string> data) =>
            {
                if (data["win"] == "1")
                {
                    gainZiYuan(enemy);
                }
                else
                {
                    addText = "【" + role.name + "】战败";
                    Singleton<GlobalUiMgr>.Instance.showEvent(0, addText);
                }

            });
            Singleton<GlobalUiMgr>.Instance.pupilsJs.hide();
        });
      
    }

    public int getLueDuoValue(Role t)
    {
        // Squares the number of full grade tiers and adds a linear remainder. Grade 7 gives
        // 2*2*1000 + 1*200 + 200 = 4400, and grade 0 gives 200.
        int value = (t.grade / 3) * (t.grade / 3) * 1000 + (t.grade % 3) * 200 + 200;
        return value;
    }
    private void gainZiYuan(Role t)
    {
        string addText;

        // Range with int arguments excludes the upper bound, so type is 3 to 7 and each listed
        // case is equally likely. The default branch is not reached.
        var type = UnityEngine.Random.Range(3, 8);
        int v = getLueDuoValue(t);
        switch (type)
        {
            case 3:
                addText = "掠夺到灵石 +" + v;
                Singleton<GlobalDataMgr>.Instance.commonInt["lingShi"] += v;
                Singleton<GlobalUiMgr>.Instance.showEvent(3, addText);
                break;
            case 4:
                addText = "掠夺到草药 +" + v;
                Singleton<GlobalDataMgr>.Instance.commonInt["caoYao"] += v;
                Singleton<GlobalUiMgr>.Instance.showEvent(3, addText);
                break;
            case 5:
                addText = "掠夺到兽丹 +" + v;
                Singleton<GlobalDataMgr>.Instance.commonInt["caiLiao"] += v;
                Singleton<GlobalUiMgr>.Instance.showEvent(3, addText);
                break;
            case 6:
                // The grade tier picks the row of the item table, capped at row 4. For example,
                // grade 12 gives row 2, rendered with level 3.
                int grade = t.grade / 5 ;
                if (grade > 4) grade = 4;
                string[] danyaoIds = Singleton<GlobalDataMgr>.Instance.danyaoPinJie[grade];
                int pinJie = UnityEngine.Random.Range(0, danyaoIds.Length);
                string danyaoId = danyaoIds[pinJie];
                string name = Singleton<GlobalDataMgr>.Instance.renderString(danyaoId, grade + 1);

                Singleton<GlobalStoreMgr>.Instance.AddItem(danyaoId, 1, 1);
                addText = "掠夺到丹药 " + name;
                Singleton<GlobalUiMgr>.Instance.showEvent(3, addText);
                break;
            case 7:
                // Uses the same capped tier as the pill case, but over the fabaoInfo table.
                int grade2 = t.grade / 5;
                if (grade2 > 4) grade2 = 4;
                string[] fabaoIds = Singleton<GlobalDataMgr>.Instance.fabaoInfo[grade2];
                int pinJie2 = UnityEngine.Random.Range(0, fabaoIds.Length);
                string name2 = Singleton<GlobalDataMgr>.Instance.renderString(fabaoIds[pinJie2], grade2 + 1);
                Singleton<GlobalStoreMgr>.Instance.AddItem(fabaoIds[pinJie2], 2, 1);
                addText = "掠夺到法宝 " + name2;
                Singleton<GlobalUiMgr>.Instance.showEvent(3, addText);

                break;
            default:
                addText = "掠夺到灵石 +" + v;
                Singleton<GlobalDataMgr>.Instance.commonInt["lingShi"] += v;
                Singleton<GlobalUiMgr>.Instance.showEvent(0, addText);
                break;
        }
    }
    public void hide()
    {
        // Redraws the rank view with type 2 before this panel deactivates.
        Singleton<GlobalUiMgr>.Instance.rankJs.showRank(2);
        gameObject.SetActive(false);
    }
}
