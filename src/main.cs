/*
 * Drives the main game screen by wiring the global UI manager to its child panels, loading or
 * starting a save, and then advancing an in-game calendar from FixedUpdate. checkInit must run
 * before anything else, because it registers the mainJs, buildJs, infoContent and welcomeJs
 * references that later steps use. On iPhone, Start skips checkInit, and setSavePath later sets
 * the path and runs it. Every two seconds of unpaused time becomes one month, which drives each
 * role's cultivation and tribulation, yearly upkeep, random events, periodic saves and
 * battle-readiness recovery.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class main : MonoBehaviour
{
    
    // Start is called before the first frame update
    private EventHappen eventHappen;
    void Start()
    {
        eventHappen = new EventHappen();
        if(Application.platform == RuntimePlatform.IPhonePlayer){
            PlatformMgr.getRealPath();
        }else{
            Singleton<GlobalSaveMgr>.Instance.savePath = Application.persistentDataPath + "/save.json";
            checkInit();
        }
    }
    /// <summary>
    /// Appends one message row to infoContent by cloning a hidden template child. A message
    /// containing "fight" must be dash-separated with at least three parts: "fight-1-42" gives
    /// fightType "1", fid "42" and the 掠夺战 label, while any type other than "1" gets 突袭战.
    /// </summary>
    public void showMessage(string info){
        // 初始化ui
        
        if(info.Contains("fight")){
            Transform infoItem = Singleton<GlobalUiMgr>.Instance.infoContent.Find("pupilItem");
            GameObject itemObj = GameObject.Instantiate(infoItem.gameObject);
            itemObj.transform.SetParent(Singleton<GlobalUiMgr>.Instance.infoContent);
            RectTransform infoRect = itemObj.GetComponent<RectTransform>();
            // Scale is reset after SetParent, because SetParent by default keeps the world
            // transform and can leave the clone scaled by the canvas.
            infoRect.localScale = new Vector3(1, 1, 1);
            itemObj.SetActive(true);
            // 战斗
            string[] arr = info.Split('-');
            RelateItem relateItem = itemObj.GetComponent<RelateItem>();
            relateItem.fightType = arr[1];
            relateItem.fid = arr[2]; 
            if(arr[1] == "1"){
                itemObj.transform.Find("type").GetComponent<Text>().text = "掠夺战";
            }else{
                itemObj.transform.Find("type").GetComponent<Text>().text = "突袭战";
            }
        }else{
            Transform infoItem = Singleton<GlobalUiMgr>.Instance.infoContent.Find("Text");
            GameObject itemObj = GameObject.Instantiate(infoItem.gameObject);
            itemObj.transform.SetParent(Singleton<GlobalUiMgr>.Instance.infoContent);
            RectTransform infoRect = itemObj.GetComponent<RectTransform>();
            infoRect.localScale = new Vector3(1, 1, 1);
            itemObj.SetActive(true);
            itemObj.GetComponent<Text>().text = info;
        }
        
        Transform basePanel = transform.Find("BasePanel");
        ScrollRect infoScroll = basePanel.Find("InfoScroll").GetComponent<ScrollRect>();
        // Layout is forced before the position is set to 0, so the scroll uses a content height
        // that includes the new row and keeps the newest message in view.
        Canvas.ForceUpdateCanvases();
        infoScroll.verticalNormalizedPosition = 0f;
        Canvas.ForceUpdateCanvases();

    }
    /// <summary>
    /// Removes messages from infoContent while keeping its first two children and the last store
    /// children. Destroy is deferred to the end of the frame, so childCount stays fixed during the
    /// loop. With 110 children and store 100, indices 2 to 9 are destroyed, leaving 102; with store
    /// 0, every child after the first two is removed.
    /// </summary>
    private void destroyInfo(int store){
        if(Singleton<GlobalUiMgr>.Instance.infoContent.childCount > store+2){
            for(int i =2;i < Singleton<GlobalUiMgr>.Instance.infoContent.childCount - store;i++){
                GameObject info = Singleton<GlobalUiMgr>.Instance.infoContent.GetChild(i).gameObject;
                Destroy(info);
            }
        }
    }
    /// <summary>
    /// The order of steps matters here. welcomeJs must be set before initData, which activates the
    /// welcome panel. LoadGame must run before initUI, loadResources and the battle manager's init,
    /// so that those steps see the loaded data. A false result from LoadGame is treated as a new
    /// game.
    /// </summary>
    private void checkInit(){
        Singleton<GlobalUiMgr>.Instance.mainJs = this;
        Transform basePanel = transform.Find("BasePanel");
        Singleton<GlobalUiMgr>.Instance.buildJs = basePanel.Find("build").GetComponent<Build>();
        Singleton<GlobalUiMgr>.Instance.infoContent = basePanel.Find("InfoScroll").Find("Viewport").Find("Content");
        GameObject welcomePanel = loadPartView("Welcome");
        Singleton<GlobalUiMgr>.Instance.welcomeJs = welcomePanel.GetComponent<Script.Scene.Welcome>();
        // 初始化数据
        bool haveSave = Singleton<GlobalSaveMgr>.Instance.LoadGame();
        if(!haveSave){
           this.initData();
        }
        // 初始化界面
        this.initUI();
        // 根据数据设定相关
        Singleton<GlobalStoreMgr>.Instance.loadResources();
        Singleton<GlobalBattleMgr>.Instance.init();
    }
    /// <summary>
    /// Second entry point into checkInit, using a folder supplied by the caller. Each checkInit
    /// call instantiates the panels again, so checkInit should run only once per scene.
    /// </summary>
    public void setSavePath(string path){
        Singleton<GlobalSaveMgr>.Instance.savePath =  path + "/save.json";
        checkInit();
    }
    /// <summary>
    /// Instantiates each panel prefab in a hidden state and stores its script on GlobalUiMgr. The
    /// battle script is taken from a BattleLogic child rather than from the panel root.
    /// </summary>
    private void initUI(){
        Transform basePanel = transform.Find("BasePanel");
        GameObject rankPanel = loadPartView("ranks");
        Singleton<GlobalUiMgr>.Instance.rankJs = rankPanel.GetComponent<Pupils>();
        GameObject storehousePanel = loadPartView("StoreHouse");
        Singleton<GlobalUiMgr>.Instance.StorehouseJs = storehousePanel.GetComponent<StorehouseManager>();
        GameObject menpaiPanel = loadPartView("Menpai");
        Singleton<GlobalUiMgr>.Instance.menpaiJs = menpaiPanel.GetComponent<Menpai>();
        GameObject lianYinPanel = loadPartView("LianYin");
        Singleton<GlobalUiMgr>.Instance.lianYinJs = lianYinPanel.GetComponent<LianYin>();
        GameObject pupilsPanel = loadPartView("pupils");
        Singleton<GlobalUiMgr>.Instance.pupilsJs = pupilsPanel.GetComponent<Pupils>();
        GameObject infoPanel = loadPartView("Info");
        Singleton<GlobalUiMgr>.Instance.infoJs = infoPanel.GetComponent<RoleInfo>();
        GameObject tuxiPanel = loadPartView("Tuxi");
        Singleton<GlobalUiMgr>.Instance.TuxiJs = tuxiPanel.GetComponent<Tuxi>();
        GameObject tips = loadPartView("Tip");
        Singleton<GlobalUiMgr>.Instance.tipJs = tips.GetComponent<Tips>();
        GameObject BattlePanel = loadPartView("BattlePanel");
        Singleton<GlobalUiMgr>.Instance.battleJs = BattlePanel.transform.Find("BattleLogic").GetComponent<BattleSystemQuick>();
        
      
        // On screens wider than 1600 pixels, the info scroll is inset 46 units on the left and the
        // first Text row is narrowed by 46 on the right. The row's offsetMax.y is also set to 0.
        if(Screen.width > 1600){
            Transform infoScroll = basePanel.Find("InfoScroll");
            RectTransform infoRect = infoScroll.GetComponent<RectTransform>();
            infoRect.offsetMin = new Vector2(46,0);
            RectTransform firstInfoRect = infoScroll.Find("Viewport").Find("Content").Find("Text").GetComponent<RectTransform>();
            firstInfoRect.offsetMax = new Vector2(firstInfoRect.offsetMax.x - 46,0);
        }
    }
    /// <summary>
    /// Loads the prefab Prefebs/Main/&lt;name&gt; from a Resources folder, parents the clone under
    /// this object and hides it. It then zeroes both offsets so that a stretched RectTransform
    /// fills its parent.
    /// </summary>
    private GameObject loadPartView(string name){
        GameObject part = Resources.Load<GameObject>("Prefebs/Main/"+name);
        GameObject info = GameObject.Instantiate(part);
        info.transform.SetParent(transform);
        info.SetActive(false);
        RectTransform infoRect = info.GetComponent<RectTransform>();
        infoRect.offsetMax = new Vector2(0,0);
        infoRect.offsetMin = new Vector2(0,0);
        infoRect.localScale = new Vector3(1, 1, 1);
        return info;
    }
    /// <summary>
    /// New-game path: it passes 0 to GlobalUiMgr.changeTimeStatus and shows the welcome panel.
    /// </summary>
    private void initData(){
        Singleton<GlobalUiMgr>.Instance.changeTimeStatus(0);
        Singleton<GlobalUiMgr>.Instance.welcomeJs.gameObject.SetActive(true);
    }
    public void changeTimeStatus(){
        Singleton<GlobalUiMgr>.Instance.changeTimeStatus(-1);
    }
    /// <summary>
    /// Starts at 1.5, so the first month passes 0.5 seconds after play begins instead of a full 2
    /// seconds.
    /// </summary>
    float time = 1.500f;
    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so months advance on the
    /// physics clock. updateView is called before the pause check, but it also returns early while
    /// stopTime is set.
    /// </summary>
    private void FixedUpdate() {
        updateView();
        if(Singleton<GlobalDataMgr>.Instance.stopTime) return;
        time += Time.deltaTime;
        // Each tick adds one to commonInt["month"] and resets time to 0, which drops any overshoot
        // past 2 seconds.
        if(time >= 2f){
            Singleton<GlobalDataMgr>.Instance.commonInt["month"]++;
            int month = Singleton<GlobalDataMgr>.Instance.commonInt["month"];
            time = 0f;
            Transform basePanel = transform.Find("BasePanel");
            Text dateTxt = basePanel.Find("Resources").Find("date").GetComponent<Text>();
            // month counts from 0, so month 13 gives year 2, month 2. Month 12 gives year 2, month
            // 1, which triggers oneYear(2).
            int year =  month / 12 + 1;
            int mon = month%12 + 1;
            string yearStr = year + "年";

            dateTxt.text = "第" + yearStr + mon + "月";

            // 每月工作
            Singleton<GlobalUiMgr>.Instance.buildJs.monthWork();

            foreach(KeyValuePair<int,Role> kvp in Singleton<GlobalDataMgr>.Instance.roleIndex){
                Role r = kvp.Value;
                // 修炼
                study(r,1);
                // 渡劫
                leiJie(r);
            }
            if(mon == 1){
                // 每年工作
                oneYear(year);
            }

            // 随机事件
            eventHappen.eventYearMonth(year,mon);

            // Autosaves in odd months, which is six times a year.
            if(mon%2 == 1){
                // 保存
                Singleton<GlobalSaveMgr>.Instance.SaveGame();
            }
            // Battle readiness and the boss timer move once per month, after the month's events.
            updateRoleBattleStatus();
            updateBossStatus();
        }
    
    }
    /// <summary>
    /// Raises each role's battleStatus by 0.01 per month, capped at 1, so a role at 0 recovers
    /// fully in 100 months.
    /// </summary>
    private void updateRoleBattleStatus(){
        foreach(KeyValuePair<int,Role> kvp in Singleton<GlobalDataMgr>.Instance.roleIndex){
           Role r = kvp.Value; 
           r.battleStatus += 0.01f;
           if(r.battleStatus > 1f)r.battleStatus = 1f;
        }
    }
    /// <summary>
    /// Bosses recover at 0.005 per month, taking 200 months to go from 0 to 1. bossData.leftTime
    /// counts down in months; when it reaches 0, it restarts at 360, defeated is cleared, and the
    /// current boss is replaced by a random other boss that has isShenShou set. The choice is
    /// uniform because Random.Range excludes its int maximum.
    /// </summary>
    private void updateBossStatus(){
        foreach(KeyValuePair<int,Boss> kvp in Singleton<GlobalStoreMgr>.Instance.preloadBoss){
           Boss r = kvp.Value; 
           r.battleStatus += 0.005f;
           if(r.battleStatus > 1f)r.battleStatus = 1f;
        }
        Singleton<GlobalDataMgr>.Instance.bossData.leftTime--;
        
        if(Singleton<GlobalDataMgr>.Instance.bossData.leftTime <= 0){
            Singleton<GlobalDataMgr>.Instance.bossData.leftTime = 360;
            //刷新神兽
            int cur = Singleton<GlobalDataMgr>.Instance.bossData.CurBossId;
            List<int> others = new List<int>();
            foreach(KeyValuePair<int,Boss> kvp in Singleton<GlobalStoreMgr>.Instance.preloadBoss){
                if(kvp.Key != cur && kvp.Value.isShenShou){
                    others.Add(kvp.Key);
                }
               
            }
            int index = Random.Range(0,others.Count);
            Singleton<GlobalDataMgr>.Instance.bossData.CurBossId = others[index];
            Singleton<GlobalDataMgr>.Instance.bossData.defeated = false;
        }
        
    }
    /// <summary>
    /// Runs once a year. Keeps only the newest 100 messages.
    /// </summary>
    private void oneYear(int year){
        // 清空之前的消息
        destroyInfo(100);
        // With diziReload at 5, new-disciple notices appear in years 6, 11, 16 and so on. oneYear
        // first runs at year 2, because month 12 is the first January tick.
        if(year % Singleton<GlobalDataMgr>.Instance.diziReload == 1){
            // 更新弟子
            string msg = "有新的弟子申请入门";
            Singleton<GlobalUiMgr>.Instance.showEvent(1,msg,false);
        }
        if(year % Singleton<GlobalDataMgr>.Instance.storeReload == 1){
            string msg = "仙市物品更新了";
            Singleton<GlobalUiMgr>.Instance.showEvent(1,msg,false);
        }
  
        List<int> removeRoles = new List<int>();
        // 支出俸禄
        bool changed = false;
        int money = 0;
        
        int caiLiao = 0;
        foreach(KeyValuePair<int,Role> kvp in Singleton<GlobalDataMgr>.Instance.roleIndex){
           Role r = kvp.Value;
           // Ages advance here, once per year. A role that turns exactly 18 with SuoShu -1 joins
           // gangs[1].
           r.age++;
           if(r.age == 18 && r.SuoShu == -1){
              string msg = "【"+r.name+"】 成年了";
              Singleton<GlobalUiMgr>.Instance.showEvent(0,msg,false);
              var pais = Singleton<GlobalDataMgr>.Instance.gangs;
              pais[1].join(r);
           }
           // 门派弟子结算俸禄和材料
           if(r.SuoShu == 1){
               // Within three years of maxAge, a sect member with autoXumin gets ageDanUse(r,
               // true) tried. The warning appears only when autoXumin is off or ageDanUse returns
               // false, and only while the role is still below maxAge; for example, age 78 with
               // maxAge 80 warns of 2 years left.
               if(r.age+3 >= r.maxAge){
                    if(!(r.autoXumin && Singleton<GlobalUiMgr>.Instance.infoJs.ageDanUse(r,true))){
                        if(r.age != r.maxAge && r.age < r.maxAge){
                            string msg = "【"+r.name+"】"+"只剩"+(r.maxAge-r.age)+"年寿命";
                            Singleton<GlobalUiMgr>.Instance.showEvent(1,msg,false);
                        }
                    }
               }
               
               // Salary comes from heroMoney indexed by grade, and only amounts that RedMoney
               // accepts are added to the reported total. Each refusal lowers Relate by 5, and
               // once Relate falls below -50 the role leaves the sect unless work is 9.
               int yearMoney = Singleton<GlobalDataMgr>.Instance.heroMoney[r.grade];
               if(Singleton<GlobalDataMgr>.Instance.RedMoney(yearMoney)){
                   money+=yearMoney;
               }else{
                   r.Relate = r.Relate - 5;
                   changed = true;
                   if(r.Relate < -50 && r.work != 9){
                       Singleton<GlobalDataMgr>.Instance.gangs[r.SuoShu].quit(r);
                       string msg = "【"+r.name+"】"+"对门派欠薪做法不满，选择离开";
                       Singleton<GlobalUiMgr>.Instance.showEvent(2,msg,false);
                   }
               }
               
                // Material income uses integer division, so a combat power of 95 adds 9.
                int zhanli = r.getZhanLi();
                caiLiao += zhanli/10;
           }
           // Expired roles are only collected here, and dead() is called after the loop, so dead()
           // never runs while roleIndex is being enumerated.
           if(r.age >= r.maxAge){
               removeRoles.Add(r.id);
           }
        }

        // The report is labeled year-1 because this code runs in the first month of the new year.
        string strMsg = "第"+(year-1)+"年弟子俸禄支出 -"+money;
        Singleton<GlobalUiMgr>.Instance.showEvent(0,strMsg,false);

        // 增加材料
        if(Singleton<GlobalDataMgr>.Instance.gangs[1].comeFrom == "器宗"){
            caiLiao = (int)(caiLiao*1.3);
        }
        Singleton<GlobalDataMgr>.Instance.commonInt["caiLiao"] += caiLiao;
        string caiMsg = "弟子在外除魔卫道，本年上缴兽丹 +"+caiLiao;
        Singleton<GlobalUiMgr>.Instance.showEvent(0,caiMsg,false);

        if(changed){
            string chMsg = "门派入不敷出，弟子们开始抱怨";
            Singleton<GlobalUiMgr>.Instance.showEvent(2,chMsg,false);
        }
       
        
        // 移除寿命到了的人
        foreach(int id in removeRoles){
            Role r = Singleton<GlobalDataMgr>.Instance.roleIndex[id];
            r.dead();
        }

        // In years 16, 36, 56 and so on, gangs with ids above 1 are checked in enumeration order.
        // Each has a 20% chance (a roll of 80 to 99) and is skipped at waiJiao 20 or more; the
        // first gang that passes loses 10 relation and the loop stops, so at most one gang changes
        // per check.
        if(year%20 == 16){
            // 变化外交关系
            foreach(KeyValuePair<int,Gangs> kvp in Singleton<GlobalDataMgr>.Instance.gangs){
                Gangs gang = kvp.Value;
                if(gang.id <= 1)continue;
                int rate = Random.Range(0,100);
                if(rate < 80)continue;
                if(gang.waiJiao >= 20)continue;
                int changeNum = -10;
                gang.changeWaiJiao(changeNum);
                string msg = "<"+gang.name+"> 与我派边境发生摩擦，关系降低"+changeNum;
                Singleton<GlobalUiMgr>.Instance.showEvent(2,msg,false);
                break;
            }
        }
    }
    /// <summary>
    /// Refreshes the header counters from commonInt. xianZhi is people minus those assigned to
    /// yaoShan, lingKuang, fuMo, danFang and qiFang, so 50 people with 40 assigned shows 10. Any
    /// failure, such as a missing key or child, is logged and skips the rest of that refresh.
    /// </summary>
    private void updateView(){
        if(Singleton<GlobalDataMgr>.Instance.stopTime) return;
        try{
            Transform basePanel = transform.Find("BasePanel");
            Transform resource = basePanel.Find("Resources");
            resource.Find("pupil").GetComponent<Text>().text = Singleton<GlobalDataMgr>.Instance.gangs[1].pupils.Count.ToString();
            Dictionary<string,int> commonInt = Singleton<GlobalDataMgr>.Instance.commonInt;
            int xianzhi = commonInt["people"] - commonInt["yaoShan"] - commonInt["lingKuang"] - commonInt["fuMo"] - commonInt["danFang"] - commonInt["qiFang"];
            resource.Find("follower").GetComponent<Text>().text = ""+commonInt["people"];
            resource.Find("xianZhi").GetComponent<Text>().text = ""+xianzhi;
            resource.Find("caoYao").GetComponent<Text>().text = "草药:"+Singleton<GlobalDataMgr>.Instance.commonInt["caoYao"];
            resource.Find("lingShi").GetComponent<Text>().text = "灵石:"+Singleton<GlobalDataMgr>.Instance.commonInt["lingShi"];
            resource.Find("shouDan").GetComponent<Text>().text = "兽丹:"+Singleton<GlobalDataMgr>.Instance.commonInt["caiLiao"];
        }catch(System.Exception ex){
            Debug.Log(ex.Message);
        }
    }
    /// <summary>
    /// Applies only at ages 998 and 999, and because it is called every month it rolls up to 24
    /// times. Random.Range(1,100) yields 1 to 99, and the role fails with zhanBai when the roll is
    /// at least chance. With a base of 30 and a getCommontArr bonus of 0, 29 of the 99 possible
    /// rolls are safe.
    /// </summary>
    private void leiJie(Role r){
        if(r.age < 998) return;
        if(r.age / 1000 != 0) return;
        if(r.SuoShu == 1){
            string msg = "【"+r.name+"】 经历了雷劫";
            Singleton<GlobalUiMgr>.Instance.showEvent(2,msg,false);
        }
        string[] tiandao = new string[]{"天命之子","天谴之子"};
        int chance = 30;
        chance += r.getCommontArr(tiandao);

        if(Random.Range(1,100) >= chance){
            // 失败
            
            r.zhanBai();
        }
    }
    /// <summary>
    /// Roles under 18 gain nothing. Sect members gain getXiShou per month, while others also get
    /// month/120 + 5, so at month 240 that bonus is 7. Above maxLingQi[grade], lingqi resets to 0,
    /// and a roll of 0 to 99 at or below getTupo()+other calls upGrade. other applies only outside
    /// the sect and equals month/120 minus grade squared, floored at 0; month 600 with grade 2
    /// gives 1.
    /// </summary>
    private void study(Role r,int type){
        if(r.age < 18)return;
        int month = Singleton<GlobalDataMgr>.Instance.commonInt["month"];
        // 门派弟子和其他人的修炼效率
        if(r.SuoShu == 1){
            r.lingqi += r.getXiShou();
        }else{
            r.lingqi += r.getXiShou() + month / (12*10) + 5;
        }
        if(r.lingqi > Singleton<GlobalDataMgr>.Instance.maxLingQi[r.grade]){
           r.lingqi = 0;
           int other = 0;
           if(r.SuoShu != 1){
               other = month / (12*10) - (r.grade*r.grade);
               if(other < 0)other = 0;
           }
           int tupoChance = Random.Range(0,100);
           if(tupoChance <= (r.getTupo()+other)){
               r.upGrade();
           }
        }
    }
    /// <summary>
    /// Hides the pupils and info panels first, then opens the panel for tags 1 to 7. Any other tag
    /// only hides those two panels.
    /// </summary>
    public void openView(int tag){

        //关闭perfab面板
        Singleton<GlobalUiMgr>.Instance.pupilsJs.hide();
        Singleton<GlobalUiMgr>.Instance.infoJs.hide();
        switch(tag){
            case 1: Singleton<GlobalUiMgr>.Instance.rankJs.showRank(1);break;
            case 2: Singleton<GlobalUiMgr>.Instance.pupilsJs.showNew();break;
            case 3: Singleton<GlobalUiMgr>.Instance.pupilsJs.show(0, null);break;
            case 4:Singleton<GlobalUiMgr>.Instance.StorehouseJs.show(1, null);break;
            case 5:Singleton<GlobalUiMgr>.Instance.StorehouseJs.show(3, null);break;
            case 6:Singleton<GlobalUiMgr>.Instance.lianYinJs.show(1);break;//炼体
            case 7:Singleton<GlobalUiMgr>.Instance.lianYinJs.show(2);break;//炼器
        }
    }
    /// <summary>
    /// A manual save shows a type 4 event message, while the monthly autosave shows none.
    /// </summary>
    public void saveGame(){
        Singleton<GlobalSaveMgr>.Instance.SaveGame();
        string msg = "进度已保存";
        Singleton<GlobalUiMgr>.Instance.showEvent(4, msg, false);
    }
    /// <summary>
    /// Only reloads through GlobalSaveMgr, and the bool result is ignored.
    /// </summary>
    public void LoadGameForBtn(){
        Singleton<GlobalSaveMgr>.Instance.LoadGame();
    }
    /// <summary>
    /// Clears the saved data, removes every message after the first two children of infoContent,
    /// and reruns the new-game path that shows the welcome panel.
    /// </summary>
    public void ClearData(){
        Singleton<GlobalSaveMgr>.Instance.ClearData();
        destroyInfo(0);
        this.initData();
    }
}
