/*
 * Shows the current boss held in GlobalDataMgr.bossData and lets the player challenge it. Start
 * caches the text and button references, and updateView writes to them on every FixedUpdate. It
 * shows either the defeated state with the button hidden, or the preloaded Boss's getJingJie text,
 * status and drops for its stored level, plus the remaining time. ChallengeShenShou opens the
 * pupil picker, refuses roles below 60% status, and starts a fight through battleJs. A win grants
 * the drops, raises the boss level by 3 up to 21 and marks the boss defeated. The remaining
 * methods load RoleData assets, either to add roles to gangs[1] or to run test fights.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class World : MonoBehaviour
{
    private Text jingjie;
    private Text name;
    private Text status;
    private Text leftTime;
    private Text gain;
    private Button challengeBtn;

    // Start is called before the first frame update
    void Start()
    {
        // updateView needs these references, and Unity runs Start before this component's first
        // FixedUpdate.
        var shenshou = this.transform.Find("shenshou");
        this.jingjie = shenshou.Find("jingjie").GetComponent<Text>();
        this.name = shenshou.Find("name").Find("text").GetComponent<Text>();
        this.status = shenshou.Find("status").GetComponent<Text>();
        this.gain = shenshou.Find("gain").GetComponent<Text>();
        this.leftTime = shenshou.Find("leftTime").GetComponent<Text>();
        this.challengeBtn = shenshou.Find("Button").GetComponent<Button>();

    }
    public void show()
    {
        this.gameObject.SetActive(!this.gameObject.activeSelf);
    }

    public void hide()
    {
        this.gameObject.SetActive(false);
    }

    void FixedUpdate()
    {
        updateView();
    }

    private void updateView()
    {
        // While time is stopped, updateView returns early and the panel keeps its last text.
        if (Singleton<GlobalDataMgr>.Instance.stopTime) return;
        // An exception is logged with its message only; fields not yet written in that step keep
        // their previous text.
        try {
            string leftTimeStr = "剩余时间：";

            if (Singleton<GlobalDataMgr>.Instance.bossData.defeated)
            {
                this.jingjie.text = "";
                this.name.text = "无";
                this.status.text = "神兽已离开";
                this.gain.text = "无";
                this.challengeBtn.gameObject.SetActive(false);
            }
            else
            {
                Boss boss = Singleton<GlobalStoreMgr>.Instance.preloadBoss[Singleton<GlobalDataMgr>.Instance.bossData.CurBossId];
                // Each boss's level is kept in bossData.levels by id and is passed to both
                // getJingJie and getDrops.
                this.jingjie.GetComponent<Text>().text = boss.getJingJie(Singleton<GlobalDataMgr>.Instance.bossData.levels[Singleton<GlobalDataMgr>.Instance.bossData.CurBossId]);
                this.name.text = boss.name;
                this.status.text = "当前状态:" + (boss.battleStatus * 100f).ToString("#0.0") + "%";
                this.gain.text = "战利品：";
                var drops = boss.getDrops(Singleton<GlobalDataMgr>.Instance.bossData.levels[Singleton<GlobalDataMgr>.Instance.bossData.CurBossId]);
                foreach (DropInfo dropInfo in drops)
                {
                    // Drop entries are appended one after another with no separator between them.
                    this.gain.text += Singleton<GlobalDataMgr>.Instance.renderString(dropInfo.item.Name, dropInfo.item.ItemRarity) + " * " + dropInfo.amount;
                }
                this.challengeBtn.gameObject.SetActive(true);
            }
            this.leftTime.text = leftTimeStr + getTime(Singleton<GlobalDataMgr>.Instance.bossData.leftTime);
        }
        catch(Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    private string getTime(int time)
    {
        // time counts months: 27 gives 2 years and 3 months, and 24 gives just the year part with
        // no month text.
        var year = time / 12;
        var month = time - year * 12;

        return year + "年" + (month!=0? month + "个月":"");

    }


    public void ChallengeShenShou()
    {
        // If time is stopped, changeTimeStatus(1) is called before the picker opens.
        if (Singleton<GlobalDataMgr>.Instance.stopTime) Singleton<GlobalUiMgr>.Instance.changeTimeStatus(1);
        string addText = "";
        Singleton<GlobalUiMgr>.Instance.pupilsJs.show(101, (role) =>
        {
            // A role whose battleStatus is below 0.6 gets an alert, and the picker stays open
            // because hide is reached only after a fight starts.
            if (role.battleStatus<0.6)
            {
                var tips = "【"+ role.name + "】状态低于60%，不愿出战";
                Singleton<GlobalUiMgr>.Instance.tipJs.showAlert(tips);
                return;
            }
            var fightData = new Dictionary<string, int>();
            fightData["player"] = role.id;
            fightData["enemy"] = Singleton<GlobalDataMgr>.Instance.bossData.CurBossId;
            fightData["type"] = 1;
            fightData["showDetail"] = 1;
            Singleton<GlobalUiMgr>.Instance.battleJs.fight(fightData, (data) =>
            {
                // The fight result arrives as strings, and only "1" counts as a win.
                if (data["win"] == "1")
                {
                    addText = "【"+role.name+"】胜利,神兽离开了";
                    Singleton<GlobalUiMgr>.Instance.showEvent(0, addText, false);
                    var bossId = Singleton<GlobalDataMgr>.Instance.bossData.CurBossId;
                    var boss = Singleton<GlobalStoreMgr>.Instance.preloadBoss[bossId];
                    // Drops are computed from the level before the increase below, so the reward
                    // matches what the panel listed.
                    var drops = boss.getDrops(Singleton<GlobalDataMgr>.Instance.bossData.levels[bossId]);
                    foreach (DropInfo dropInfo in drops)
                    {
                        Singleton<GlobalStoreMgr>.Instance.AddItem(dropInfo.item, dropInfo.amount);
                        addText = "获得了【" + dropInfo.item.Name+"】x "+dropInfo.amount;
                        Singleton<GlobalUiMgr>.Instance.showEvent(3, addText, false);
                    }

                    // The level rises by 3 with a ceiling of 21: 18 becomes 21, and 20 becomes 23,
                    // which is capped to 21. The preloaded Boss's grade is then synced to the same
                    // value.
                    Singleton<GlobalDataMgr>.Instance.bossData.levels[bossId] += 3;
                    if(Singleton<GlobalDataMgr>.Instance.bossData.levels[bossId] >= 21) Singleton<GlobalDataMgr>.Instance.bossData.levels[bossId] = 21;
                    Singleton<GlobalStoreMgr>.Instance.preloadBoss[bossId].grade = Singleton<GlobalDataMgr>.Instance.bossData.levels[bossId];
                    // From here on, updateView shows the departed state and hides the challenge
                    // button.
                    Singleton<GlobalDataMgr>.Instance.bossData.defeated = true;
                }
                else
                {
                    addText = "【" + role.name + "】战败";
                    Singleton<GlobalUiMgr>.Instance.showEvent(0, addText, false);
                }
            });
            // The picker is hidden right after fight is called.
            Singleton<GlobalUiMgr>.Instance.pupilsJs.hide();
            
        });
    }

    public void addRole()
    {
        Role role = new Role();
        // The role gets an id from setRoleId before it joins gangs[1], and then this panel closes.
        var file = Resources.Load<RoleData>("Scriptable/Role/Boss/马老师");
        role.load(file);
        Singleton<GlobalDataMgr>.Instance.setRoleId(role);
        Singleton<GlobalDataMgr>.Instance.gangs[1].join(role);
        this.gameObject.SetActive(false);
    }
    public void addRole2()
    {
        Role role = new Role();
        var file = Resources.Load<RoleData>("Scriptable/Role/Boss/测试员");
        role.load(file);
        Singleton<GlobalDataMgr>.Instance.setRoleId(role);
        Singleton<GlobalDataMgr>.Instance.gangs[1].join(role);
        this.gameObject.SetActive(false);
    }

    public void testFight()
    {
        // Both roles are built from assets only for battleJs.testFight; neither gets an id or
        // joins a gang.
        Role atk = new Role();
        var file = Resources.Load<RoleData>("Scriptable/Role/Boss/测试员");
        atk.load(file);
        Role deft = new Role();
        file = Resources.Load<RoleData>("Scriptable/Role/Boss/测试员靶子");
        deft.load(file);
        Singleton<GlobalUiMgr>.Instance.battleJs.testFight(atk,deft);
    }

    public void testShenshou()
    {
        Role atk = new Role();
        var file = Resources.Load<RoleData>("Scriptable/Role/Boss/测试员");
        atk.load(file);
        Role deft = new Role();
        file = Resources.Load<RoleData>("Scriptable/Role/Boss/凤凰");
        deft.load(file);
        Singleton<GlobalUiMgr>.Instance.battleJs.testFight(atk, deft);
    }
}
