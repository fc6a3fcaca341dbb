/*
 * Central game state shared by the other managers: the role registry, sect data, world boss
 * progress, a string-keyed counter table, and fixed lookup tables for grades and items. initData
 * builds fresh state for a new game and reads boss definitions that GlobalStoreMgr.loadResources
 * must already have loaded. When a game is loaded, GlobalSaveMgr replaces roleIndex, gangs,
 * newDizi, commonInt and bossData outright. setRoleId and getRole keep roleIndex and the maxRoleId
 * counter in step, and RedMoney spends the lingShi counter.
 */
using System.Collections.Generic;
using UnityEngine;
using Script.Model;

public class GlobalDataMgr : Singleton<GlobalDataMgr>
{   //占存系统数据
    public int diziReload = 20;
    public int storeReload = 50;
    //<rid,role>
    public Dictionary<int, Role> roleIndex;
    //世界boss
    public Script.Model.WorldBossData bossData;

    public Dictionary<int, Gangs> gangs;
    public List<Role> tempRoleList;

    public List<Role> newDizi;
    //游戏额外数据
    //maxRoleId   //最大角色id
    //month       //当前游戏月份
    //lastReload  //上次刷招募列表月份
    //lastStoreReload //上次刷商店日期
    //caoYao      //灵草
    //lingShi     //灵石
    //caiLiao     //材料
    //daDianLv    //大殿等级
    public Dictionary<string, int> commonInt;
    //灵矿
    // work3farmer       //农夫数量
    // work4Collector    //采集数量
    // work5Painter      //画师数量
    // work6Smithy       //铁匠数量
    // work7Cook         //厨子数量
    // work8Guard        //守卫数量
    // yaoShan           //药山数量
    // lingKuang         //灵矿数量

    // fuMo              //修辅木数量
    // danFang           //炼丹房数量
    // qiFang            //炼器房数量
    // danType           //炼丹类型
    // danProgre         //炼丹进度
    // qiType            //炼器类型
    // qiProgre          //炼器进度
    public UnityEngine.Color[] levelColor = new Color[]{new Color(0.8f,0.8f,0.8f,1),Color.white,Color.green,Color.cyan,Color.magenta,Color.yellow,Color.red};
    

    /// <summary>
    /// Only read here; GlobalUiMgr.changeTimeStatus sets or toggles it, and
    /// GlobalStoreMgr.adCallback resumes time through that method.
    /// </summary>
    public bool stopTime = false;
    //丹药信息
    public string[] danyaoInfo = new string[]{"筑基丹","结金丹","成婴丹","出窍丹","洞虚丹","大乘丹","无"};
    //仙石信息
    public string[][] xianShiInfo = new string[][]{
       new string[]{"小还丹","聚灵丹","结金丹","筑基丹", "储灵器", "含光剑"},    //筑基
       new string[]{"成婴丹","结金丹","续命丹","聚灵丹", "黑衣", "冰银环", "龙鳞甲","神行靴","混元伞"},   //结金
       new string[]{"成婴丹","温灵宝玉","续命丹","摄魂幡","龙鳞甲","嗜血幡","纳气丹","出窍丹","洗髓丹","逆天丹"},   //成婴
       new string[]{"烈焰剑","出窍丹","九转点星枪","续命丹","洞虚丹","捆仙绳","龙皇鳞甲","洗髓丹","逆天丹"}    //出窍
    };
    public string[][] danyaoPinJie = new string[][]
    { 
        new string[]{"筑基丹","小还丹","练功丹"},
        new string[]{"结金丹","聚灵丹","小还丹","筑基丹","传功丹"},
        new string[]{"成婴丹","续命丹","结金丹","传功丹","聚灵丹"},
        new string[]{"出窍丹","续命丹","成婴丹","纳气丹","一品丹"},
        new string[]{"洞虚丹","出窍丹","续命丹","混元丹","纳气丹"}
    };
    //法宝
    public string[][] fabaoInfo = new string[][]{
        new string[]{"便衣","桃木剑","木甲","钻石镐","玉铲"},
        new string[]{"护身符","护心镜","缩地尺","含光剑","锋吟剑","乾坤鼎","蓝色火种"},
        new string[]{"救命毫毛","金箍棒","碧玉葫芦","龙泉剑","雷霆剑","紫色火种","封魔塔","温灵宝玉"},
        new string[]{"镇海珠","混天绫","风火轮","定风珠","镇海珠","暖阳宝玉","烈焰剑"},
        new string[]{"龙皇鳞甲","九转点星枪","诛仙剑","捆仙绳","暖阳宝玉","烈焰剑"}
    };
    //对应境界的基础战力
    public int[] baseZhanli = new int[]{
        0,100,120,140,
        300,350,400,800,900,1000,
        2000,2300,2600,6000,6600,7000,
        10000,11000,12000,20000,22000,24000,
        30000
    };

    /// <summary>
    /// Has 22 entries, while baseZhanli and maxLingQi have 23, so an index that is valid in those
    /// tables can run past the end of this one.
    /// </summary>
    public int[] maxYear = new int[]{
        0,0,5,5,
        100,10,10,200,25,25,
        500,50,50,1000,100,100,
        2000,200,200,4000,400,400};
    //丹药成品最大数量
    public int[] maxDan =new int[]{
        100,500,2000,10000,30000,100000,500000
    };
    //灵气最大值
    public int[] maxLingQi =new int[]{
       0,500,1000,1500,
       3000,4000,5000,10000,15000,20000,
       80000,100000,120000,200000,250000,300000,
       600000,700000,800000,1200000,1400000,1400000,0
    };
    public int[] upChance = new int[]{
        10,50,50,20,
        40,40,15,30,30,10,
        20,20,5,10,10,3,
        5,5,1,3,3,0
    };

    public int[] heroMoney = new int[]{
        0,30,40,50,
        80,100,120,200,220,240,
        350,400,450,600,700,800,
        1200,1400,1600,2500,2900,3500
    };

    /// <summary>
    /// Wraps info in a Unity rich-text color tag taken from levelColor, which has seven entries, so
    /// lv must be 0 to 6 or the lookup throws; for lv 2 the color is Color.green, giving
    /// "&lt;color=#00FF00&gt;info&lt;/color&gt;".
    /// </summary>
    public string renderString(string info,int lv){
        string hExStr = "#"+ColorUtility.ToHtmlStringRGB(GlobalDataMgr.Instance.levelColor[lv]);
        return "<color="+hExStr+">"+info+"</color>";
    }


    // 游戏启动程序
    public void initData(){
        roleIndex = new Dictionary<int, Role>();
        gangs = new Dictionary<int, Gangs>(); 
        commonInt = new Dictionary<string, int>();
        // Runs before the counters are added and only needs GlobalStoreMgr.preloadBoss; if that
        // dictionary is still empty, no boss levels are recorded.
        initShenShou();

        // maxRoleId starts at 10, so the first role passed to setRoleId gets id 11.
        commonInt.Add("maxRoleId",10);
        commonInt.Add("month",0);
        // The last-reload months start at the negative of the reload intervals, -20 and -50 with
        // the default fields.
        commonInt.Add("lastReload",-diziReload);
        commonInt.Add("lastStoreReload",-storeReload);
        commonInt.Add("caoYao",0);
        commonInt.Add("lingShi",0);
        commonInt.Add("caiLiao",0);
        // people is not among the keys in the notes above but is seeded here at 100.
        commonInt.Add("people",100);
        commonInt.Add("daDianLv",1);


        // The worker counters use the short keys work3 to work8, not the longer names in the notes
        // above.
        commonInt.Add("work3",0);
        commonInt.Add("work4",0);
        commonInt.Add("work5",0);
        commonInt.Add("work6",0);
        commonInt.Add("work7",0);
        commonInt.Add("work8",0);
        commonInt.Add("yaoShan",0);
        commonInt.Add("lingKuang",100);
        commonInt.Add("fuMo",0);
        commonInt.Add("danFang",0);
        commonInt.Add("qiFang",0);
        commonInt.Add("danType",0);
        commonInt.Add("danProgre",0);
        commonInt.Add("qiType",0);
        commonInt.Add("qiProgre",0);
    }

    /// <summary>
    /// Records the base grade of each boss flagged isShenShou, keyed by bossId; preloadBoss is
    /// itself keyed by bossId, so these Add calls cannot collide.
    /// </summary>
    private void initShenShou(){
        bossData = new Script.Model.WorldBossData();
        foreach(KeyValuePair<int,Boss> pair in GlobalStoreMgr.Instance.preloadBoss){
            if(pair.Value.isShenShou){
                bossData.levels.Add(pair.Value.bossId,pair.Value.baseGrade);
            }
        }
    }

    /// <summary>
    /// Returns null rather than throwing when rid is not registered.
    /// </summary>
    public Role getRole(int rid){
        if(roleIndex.ContainsKey(rid)){
            return roleIndex[rid];
        }else return null;
    }

    /// <summary>
    /// Overwrites any id the role already had; with the initial counter of 10 the first call
    /// assigns 11 and the next 12.
    /// </summary>
    public void setRoleId(Role r){
        int nextId = commonInt["maxRoleId"] + 1;
        commonInt["maxRoleId"] = nextId;

        r.id = nextId;
        roleIndex.Add(r.id ,r);
    }

    /// <summary>
    /// Spends v lingShi only if the balance stays strictly above zero: with 50 lingShi, v = 49
    /// succeeds and leaves 1, while v = 50 returns false and changes nothing.
    /// </summary>
    public bool RedMoney(int v){
        if(commonInt["lingShi"] - v > 0){
            commonInt["lingShi"] -= v;
            return true;
        }else return false;
    } 


    public int eventIndex = 0;
}
