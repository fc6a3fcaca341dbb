/*
 * Holds one disciple's stats, traits, skills and relations and derives game values from them.
 * initData fills a new role and load fills one from a RoleData; both are skipped once age is set.
 * Attack, defense, HP, crit, evasion, absorb speed, max age and efficiency pass their base values
 * through setAttrUp, which applies the equipped item, then traits, then passive skills. The SuoShu
 * setter, changeWork and dead keep gang pupil lists, roleIndex and the work holders in commonInt
 * in step with this role's fields. Event messages are shown only for roles whose SuoShu is 1.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using System.Linq;
public class Role
{
    public int id = 0;
    public string name;
    public int age;
    public int maxAge;
    public int gender;
    public bool autoXumin = false;
    /// <summary>
    /// Backing field for SuoShu. Writing through the property keeps the gang pupil lists in step.
    /// dead and its spouse check read this field directly.
    /// </summary>
    private int suoShu;
    public int grade;
    public int lingqi;
    public int tuPo;
    /// <summary>
    /// Base absorb speed set from the root count: 1 root gives 45, 2 give 30, 3 give 20, 4 give 15
    /// and 5 give 10. getXiShou applies modifiers to it.
    /// </summary>
    public float xiShou;
    public int qili;
    public int tiZhi;
    public int wuXing;
    public int xingYun;
    /// <summary>
    /// father, mother, master and spouse hold other roles' ids. The code tests them with &gt; 0, so
    /// 0 means none.
    /// </summary>
    public int father = 0;
    public int mother = 0;
    public int master = 0;
    public int spouse = 0;
    /// <summary>
    /// Kept within -100..100 by Relate and addRelate. initData and load write it directly.
    /// </summary>
    protected int relate = 0;
    public string equip;
    public float battleStatus = 1;
    public int work = 0;//内门弟子0，灵矿长老3药园长老4伏魔长老5炼丹长老6炼器长老7掌门继承人8掌门9

    public List<string> lingGen = new List<string>();
    public List<string> teXing = new List<string>();
    public List<string> skills = new List<string>();
    public List<int> children = new List<int>();
    public List<int> pupils = new List<int>();
    public List<int> friends = new List<int>();
    public List<int> enemies = new List<int>();

    /// <summary>
    /// Before gangs exists the value is only stored. After that, the id is removed from the old
    /// gang's list if present and added to the new gang's list, which must already be in gangs.
    /// Reassigning the same value removes and then re-adds the id, so this path leaves no
    /// duplicate.
    /// </summary>
    public int SuoShu
    {
        get
        {
            return suoShu;
        }
        set
        {
            //门派初始化之前不生效
            if (Singleton<GlobalDataMgr>.Instance.gangs == null)
            {
                suoShu = value;

            }
            else
            {
                //清除原有弟子
                if (Singleton<GlobalDataMgr>.Instance.gangs.ContainsKey(suoShu))
                {
                    var og = Singleton<GlobalDataMgr>.Instance.gangs[suoShu];
                    if (og.pupils.Contains(id))
                    {
                        og.pupils.Remove(id);
                    }
                }
                suoShu = value;
                Singleton<GlobalDataMgr>.Instance.gangs[suoShu].pupils.Add(id);
            }
        }
    }
    /// <summary>
    /// Clamps on every write: 95 plus 20 stores 100, and -90 minus 30 stores -100.
    /// </summary>
    public int Relate
    {
        get
        {
            return relate;
        }
        set
        {
            relate = value;
            if (relate > 100) relate = 100;
            if (relate < -100) relate = -100;
        }
    }

    /// <summary>
    /// Breakthrough chance is base tuPo plus the commonValue of 聪慧 from the equipped item or
    /// traits.
    /// </summary>
    public int getTupo()//突破基础
    {
        int a = 0;
        string[] arr = new string[] { "聪慧" };
        a += getCommontArr(arr);
        return tuPo + a;
    }

    public void initData()
    {
        // A role whose age is already set is left untouched, so a second call does not reroll it.
        // Roots and gender are set before traits because addTexing tests both lingGen and gender.
        if (age > 0) return;
        lingqi = 0;
        grade = 1;
        // upChance is indexed by grade, here 1. upGrade reads it again for each new grade.
        tuPo = Singleton<GlobalDataMgr>.Instance.upChance[grade];
        relate = 0;
        //灵根
        createLinggen();

        // 0 or 1. Elsewhere 1 is treated as male, and in the pairing screen 0 fills the girl slot.
        // Rolled before the traits, some of which are for men only.
        gender = UnityEngine.Random.Range(0, 2);
        //特性
        addTexing();
        // Int Range excludes its upper bound. Base max age is therefore 51..59 before the
        // attribute 201 modifiers, and the age set below is 19..24.
        maxAge = 50 + UnityEngine.Random.Range(1, 10);
        maxAge = (int)setAttrUp(201, maxAge);
        //寿命
        age = 18 + UnityEngine.Random.Range(1, 7);
        initZiZhi();

        name = Singleton<Tool>.Instance.getRandName(gender);

    }
    /// <summary>
    /// 初始化四属性
    /// </summary>
    public void initZiZhi()
    {
        // Each of the four attributes is 1..79.
        qili = UnityEngine.Random.Range(1, 80);
        tiZhi = UnityEngine.Random.Range(1, 80);
        wuXing = UnityEngine.Random.Range(1, 80);
        xingYun = UnityEngine.Random.Range(1, 80);
    }

    public void load(RoleData rd)
    {
        // Same guard as initData. The lists are appended to, not replaced. xiShou is rebuilt from
        // the root count as in createLinggen, and a count outside 1..5 keeps the previous xiShou.
        if (age > 0) return;
        name = rd.roleName;
        lingqi = 0;
        grade = rd.grade;
        tuPo = rd.tuPo;
        relate = rd.relate;
        foreach (string v in rd.lingGen)
        {
            lingGen.Add(v);
        }
        foreach (string v in rd.teXing)
        {
            teXing.Add(v);
        }
        foreach (string v in rd.skills)
        {
            skills.Add(v);
        }

        maxAge = rd.maxAge;
        age = rd.age;
        qili = rd.qili;
        tiZhi = rd.tiZhi;
        wuXing = rd.wuXing;
        xingYun = rd.xingYun;
        gender = rd.gender;
        switch (lingGen.Count)
        {
            case 1: xiShou = 45; break;
            case 2: xiShou = 30; break;
            case 3: xiShou = 20; break;
            case 4: xiShou = 15; break;
            case 5: xiShou = 10; break;
        }
        if (rd.equip != null || rd.equip != "") equip = rd.equip;

    }
    /// <summary>
    /// 给角色添加特性
    /// </summary>
    public void addTexing()
    {
        // The trait list is replaced, and i counts added traits up to 3. With lv 6, Range(1, 100)
        // < lv passes for 1..5, which is 5 of 99 outcomes. Root-tied traits can roll only after
        // month 120, checked in this fixed order, so earlier checks get first claim on the 3
        // slots. noRand keeps the same traits out of the general loop.
        teXing = new List<string>();
        int i = 0;
        int lv = 6;
        // 已包含的不计入加成
        List<string> noRand = new List<string>{
            "灵脉嗅觉","玄龟血脉",//土
            "海之子",//水
            "风之子",//风
            "土生木",//木
            "炼丹术士","火之力","凤凰血脉",//火
            "天命之子","夔牛血脉",//雷
            "快男","持久",
        };

        if (Singleton<GlobalDataMgr>.Instance.commonInt["month"] > 120)
        {
            if (i < 3 && lingGen.Contains("土") && UnityEngine.Random.Range(1, 100) < lv)
            {
                var tp = new string[2] { "灵脉嗅觉", "玄龟血脉" };
                var tr = UnityEngine.Random.Range(0, tp.Length);
                teXing.Add(tp[tr]);
                i++;
            }
            if (i < 3 && lingGen.Contains("水") && UnityEngine.Random.Range(1, 100) < lv)
            {
                var tp = new string[1] { "海之子" };
                var tr = UnityEngine.Random.Range(0, tp.Length);
                teXing.Add(tp[tr]);
                i++;
            }
            if (i < 3 && lingGen.Contains("风") && UnityEngine.Random.Range(1, 100) < lv)
            {
                var tp = new string[1] { "风之子" };
                var tr = UnityEngine.Random.Range(0, tp.Length);
                teXing.Add(tp[tr]);
                i++;
            }
            //木
            if (i < 3 && lingGen.Contains("土") && lingGen.Contains("水") && UnityEngine.Random.Range(1, 100) < lv)
            {
                var tp = new string[1] { "土生木" };
                var tr = UnityEngine.Random.Range(0, tp.Length);
                teXing.Add(tp[tr]);
                i++;
            }
            if (i < 3 && lingGen.Contains("火") && UnityEngine.Random.Range(1, 100) < lv)
            {
                var tp = new string[3] { "炼丹术士", "火之力", "凤凰血脉" };
                var tr = UnityEngine.Random.Range(0, tp.Length);
                teXing.Add(tp[tr]);
                i++;
            }
            if (i < 3 && lingGen.Contains("雷") && UnityEngine.Random.Range(1, 100) < lv)
            {
                var tp = new string[2] { "天命之子", "夔牛血脉" };
                var tr = UnityEngine.Random.Range(0, tp.Length);
                teXing.Add(tp[tr]);
                i++;
            }
            if (i < 3 && gender == 1 && UnityEngine.Random.Range(1, 100) < lv)//男
            {
                var tp = new string[2] { "快男", "持久" };
                var tr = UnityEngine.Random.Range(0, tp.Length);
                teXing.Add(tp[tr]);
                i++;
            }
        }
        // Every other feature marked canGet gets its own roll. Rarity 5 features are skipped until
        // month 240, and nothing more is added once 3 traits are held.
        foreach (var pair in Singleton<GlobalStoreMgr>.Instance.preloadFeature)
        {
            var key = pair.Value.Name;
            if (Singleton<GlobalDataMgr>.Instance.commonInt["month"] < 240 && pair.Value.ItemRarity == 5)
            {
                continue;
            }
            if (UnityEngine.Random.Range(1, 100) < lv && i < 3 && !noRand.Contains(key) && pair.Value.canGet)
            {
                teXing.Add(key);
                i++;
            }
        }
    }

    public void changeWork(int type)
    {
        // commonInt "work"+type holds the id of the slot's current holder, or 0 when empty. The
        // old holder drops to work 0, this role's previous slot is emptied, and then the slot is
        // given to this role. Example: a role at work 3 taking slot 5 leaves work3 = 0 and work5 =
        // its id, and the former holder of 5 drops to work 0.
        var oldId = Singleton<GlobalDataMgr>.Instance.commonInt["work" + type];
        if (oldId > 0)
        {
            Singleton<GlobalDataMgr>.Instance.roleIndex[oldId].work = 0;
        }
        if (work > 0) Singleton<GlobalDataMgr>.Instance.commonInt["work" + work] = 0;

        work = type;
        Singleton<GlobalDataMgr>.Instance.commonInt["work" + type] = id;
        Singleton<GlobalUiMgr>.Instance.pupilsJs.hide();
    }
    /// <summary>
    /// 获得吸收灵气的速度
    /// </summary>
    /// <returns></returns>
    public int getXiShou()
    {
        // Attribute 202 is applied to xiShou, then the result is truncated to int.
        return (int)setAttrUp(202, xiShou);
    }

    /// <summary>
    /// 仙逝
    /// </summary>
    public void dead()
    {
        // 从宗门里移除
        var gang = Singleton<GlobalDataMgr>.Instance.gangs[suoShu];
        // Steps run in order: removal from the gang list, the gang's xieRen, the spouse effect,
        // then removal from roleIndex. The spouse roll Range(1, 100) < 40 passes for 39 of 99
        // outcomes and lowers that spouse's tuPo by 10, not below 2. SuoShu still returns the old
        // gang afterwards, so the death message can still check it.
        gang.pupils.Remove(id);
        gang.xieRen(this);
        //机缘触发：灵魂连结
        if (spouse > 0)
        {

            Role sp = Singleton<GlobalDataMgr>.Instance.getRole(spouse);

            if (sp != null && sp.suoShu == 1 && Random.Range(1, 100) < 40)
            {
                sp.RedTupo(10);
                var msg = "【" + sp.name + "】 因仙侣的离去心境混乱，突破率降低";
                Singleton<GlobalUiMgr>.Instance.showEvent(2, msg);
            }

        }
        Singleton<GlobalDataMgr>.Instance.roleIndex.Remove(id);
        if (SuoShu == 1)
        {
            var msg = "【" + name + "】" + " 仙逝了";
            Singleton<GlobalUiMgr>.Instance.showEvent(2, msg);
        }

    }

    public int zhanBai()
    {

        // lvRate is 0..99. Below 10, a heavy wound cuts a fifth of maxAge and returns 2. From 10
        // to 39, a light wound cuts a tenth and returns 1. Otherwise the result is 0. Example:
        // maxAge 60 becomes 48 or 54.
        int reLv = 0;
        int lvRate = UnityEngine.Random.Range(0, 100);
        var oldMax = maxAge;
        if (lvRate < 10)
        {
            var nums = maxAge / 5;
            maxAge -= nums;

            if (SuoShu == 1)
            {
                var msg = "【" + name + "】" + " 受了重伤,寿命大量降低";
                Singleton<GlobalUiMgr>.Instance.showEvent(2, msg);
            }
            reLv = 2;
        }
        else if (lvRate < 40)
        {
            var nums = maxAge / 10;
            maxAge -= nums;

            if (SuoShu == 1)
            {
                var msg = "【" + name + "】" + " 受了轻伤,寿命轻微降低";
                Singleton<GlobalUiMgr>.Instance.showEvent(2, msg);
            }
            reLv = 1;
        }

        // If the cut leaves the role within 2 years of death but the old limit was more than 3
        // years away, maxAge is set to age + 2, so the wound does not kill at once. Example: age
        // 50, oldMax 60, cut to 48: 52 >= 48 and 53 < 60, so maxAge becomes 52.
        if (age + 2 >= maxAge && age + 3 < oldMax)
        {
            maxAge = age + 2;

            if (SuoShu == 1)
            {
                // With autoXumin set, ageDanUse is tried first, and the alert shows only when it
                // returns false.
                if (autoXumin && Singleton<GlobalUiMgr>.Instance.infoJs.ageDanUse(this, true)){

                }
                else
                {
                    string msg = "【" + name + "】" + " 危在旦夕，只剩2年寿命";
                    Singleton<GlobalUiMgr>.Instance.showEvent(1, msg);
                }

            }
        }
        return reLv;
    }

    /// <summary>
    /// 战力=第一属性4个（灵气，体质，悟性，幸运的平均数） * 境界对应的基础战力*技能及特性对应的倍率*装备的倍率
    /// </summary>
    /// <returns></returns>

    public int getZhanLi()
    {
        // The attribute average uses integer division. Skills count each rarity once, and rarity r
        // multiplies by 1 + 0.075(r - 1). Every trait multiplies the same way, and an item of
        // rarity r multiplies by 1 + 0.15r. Example: base 1000, average 50, skills of rarity 3, 3
        // and 5 give 1.15 × 1.3 = 1.495, so 1000 × 150 / 100 × 1.495 truncates to 2242.
        int shuxing = (qili + tiZhi + wuXing + xingYun) / 4;
        Dictionary<int, int> sameCheck = new Dictionary<int, int>();
        double bai = 1;
        foreach (var str in skills)
        {
            var skill = Singleton<GlobalStoreMgr>.Instance.preloadSkill[str];
            if (!sameCheck.ContainsKey(skill.ItemRarity))
            {
                bai *= (skill.ItemRarity - 1) * 0.075 + 1;
                sameCheck[skill.ItemRarity] = 1;
            }
        }
        foreach (var str in teXing)
        {
            var feat = Singleton<GlobalStoreMgr>.Instance.preloadFeature[str];
            bai *= (feat.ItemRarity - 1) * 0.075 + 1;

        }
        if (!string.IsNullOrEmpty(equip))
        {
            var wpn = Singleton<GlobalStoreMgr>.Instance.preloadDic[equip];
            bai *= wpn.ItemRarity * 0.15 + 1;
        }
        var jibenzhanli = Singleton<GlobalDataMgr>.Instance.baseZhanli[grade];
        int zhanli = (int)((double)jibenzhanli * (shuxing + 100) / 100 * bai);
        return zhanli;
    }

    public string getJingJie(int curGrade = -1)
    {
        string[] jingjieArr = new string[]{"未成年",
                "炼气前期",
                "炼气中期",
                "炼气后期",
                "筑基前期",
                "筑基中期",
                "筑基后期",
                "金丹前期",
                "金丹中期",
                "金丹后期",
                "元婴前期",
                "元婴中期",
                "元婴后期",
                "出窍前期",
                "出窍中期",
                "出窍后期",
                "洞虚前期",
                "洞虚中期",
                "洞虚后期",
                "大乘前期",
                "大乘中期",
                "大乘后期"};
        // curGrade names another grade to show; the role's own grade is left as it is.
        int grade = curGrade != -1 ? curGrade : this.grade;
        // The name indexes the 22-entry array by grade directly, so grade must be 0..21. starLv is
        // 0 for grades 0..3, 1 for 4..6, and so on.
        int starLv = (grade - 1) / 3;
        if (starLv < 0) starLv = 0;
        string str = Singleton<GlobalDataMgr>.Instance.renderString(jingjieArr[grade], starLv);
        return str;
    }

    #region 属性计算部分

    /// <summary>
    /// 攻击
    /// </summary>
    /// <returns></returns>
    public int GetAtk()
    {
        // With g = grade - 1, the base is 7g + 10 + 8·floor(g/3)², scaled by (qili + 100)/100 and
        // (wuXing/3 + 100)/100, where wuXing/3 is integer division. Example: grade 4, qili 50,
        // wuXing 30 gives 39 × 1.5 × 1.1 = 64.35, then attack modifiers apply and the result is
        // truncated.
        decimal baseShuxing = grade - 1;
        decimal chuzhi = (baseShuxing * 7 + 10 + (decimal)System.Math.Pow((double)System.Math.Floor(baseShuxing / 3), 2) * 8) * (qili + 100) / 100 * (decimal)(wuXing / 3 + 100) / 100;

        chuzhi = (int)setAttrUp((int)UnitStateStandard.攻击, (float)chuzhi);
        return System.Convert.ToInt32(chuzhi);
    }

    /// <summary>
    /// 防御
    /// </summary>
    /// <returns></returns>
    public int GetDef()
    {
        // Same base as attack, scaled instead by (tiZhi + 100)/110 and (wuXing/2 + 100)/100.
        decimal baseShuxing = grade - 1;
        decimal chuzhi = (baseShuxing * 7 + 10 + (decimal)System.Math.Pow((double)System.Math.Floor(baseShuxing / 3), 2) * 8) * (tiZhi + 100) / 110 * (decimal)(wuXing / 2 + 100) / 100;
        chuzhi = (int)setAttrUp((int)UnitStateStandard.防御, (float)chuzhi);
        return System.Convert.ToInt32(chuzhi);
    }
    /// <summary>
    /// 生命
    /// </summary>
    /// <returns></returns>
    public int getHP()
    {
        // The base is 120g + 100 + 80·floor(g/3)², scaled by (tiZhi + 100)/90 and (wuXing/4 +
        // 100)/100, then attribute 103 applies.
        decimal baseShuxing = grade - 1;
        decimal chuzhi = (baseShuxing * 120 + 100 + (decimal)System.Math.Pow((double)System.Math.Floor(baseShuxing / 3), 2) * 80) * (tiZhi + 100) / 90 * (decimal)(wuXing / 4 + 100) / 100;
        chuzhi = (int)setAttrUp(103, (float)chuzhi);

        return System.Convert.ToInt32(chuzhi);
    }

    /// <summary>
    /// 暴击
    /// </summary>
    /// <returns></returns>
    public float getCRI()
    {
        // Crit is 0.1, plus 0.001 per xingYun, plus 0.012 per full 3 grades above 1. Example:
        // xingYun 50 at grade 7 gives 0.1 + 0.05 + 0.024 = 0.174 before attribute 104.
        float cz = 0.1f;
        float result = (float)(cz + xingYun * 0.001) + (float)(System.Math.Floor((grade - 1) / 3f) * 0.012);
       result=  setAttrUp(104, result);
        return result;
    }

    /// <summary>
    /// 闪避
    /// </summary>
    /// <returns></returns>
    public float getEVA()
    {
        // Same shape as getCRI, with base 0.05 and 0.0015 per xingYun, then attribute 105.
        float cz = 0.05f;
        float result = (float)(cz + xingYun * 0.0015) + (float)(System.Math.Floor((grade - 1) / 3f) * 0.012);
        // A gang whose comeFrom is 幻岛 adds 0.08 before modifiers. The role's gang must exist in
        // gangs.
        var gang = Singleton<GlobalDataMgr>.Instance.gangs[SuoShu];
        if (gang.comeFrom == "幻岛")
        {
            result += 0.08f;
        }
        result = setAttrUp(105, result);
        return result;
    }

    public int getCommontArr(string[] names)
    {
        int a = 0;
        //通常来说常用100%获得的特性
        foreach (var name in names)
        {
            a += getCommontValue(name);
        }
        return a;
    }

    /// <summary>
    /// Adds the item's commonValue when the equipped name matches, and the feature's commonValue
    /// when the trait is held. Both count if both match, and the result is 0 when neither does.
    /// </summary>
    public int getCommontValue(string name)
    {
        int a = 0;

        //装备中有

        if (equip == name) a += Singleton<GlobalStoreMgr>.Instance.preloadDic[name].commonValue;
        //特性中有
        if (teXing.Contains(name)) a += Singleton<GlobalStoreMgr>.Instance.preloadFeature[name].commonValue;
        return a;
    }

    public int getChanLiang(int type, int value)
    {
        // Example: value 200 at efficiency 35 gives 200 × 135 / 100 = 270, using integer division.
        int va = value * (100 + getXiaoLv(type)) / 100;

        return va;
    }

    /// <summary>
    /// 效率倍率
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public int getXiaoLv(int type)
    {
        // type is offset by 200 to pick the attribute id. per is 50 per full 3 grades above 1,
        // plus 10 per grade within that step, plus 5, so grade 5 gives 50 + 10 + 5 = 65. a is the
        // modifiers' effect on 100 as an extra percent, so ×1.2 adds 20.
        type += 200;
        var per = (grade - 1) / 3 * 50 + (grade - 1) % 3 * 10 + 5;
        int a = (int)setAttrUp(type, 100) - 100;

        return per + a;
    }


    #endregion

    /// <summary>
    /// 成功提升境界
    /// </summary>
    public void upGrade()
    {
        // Grade 21 is the last name in getJingJie's array. grade is raised before upChance and
        // maxYear are read, so both are indexed by the new grade.
        if (grade == 21) return;
        lingqi = 0;
        grade++;
        tuPo = Singleton<GlobalDataMgr>.Instance.upChance[grade];
        maxAge += Singleton<GlobalDataMgr>.Instance.maxYear[grade];

        if (SuoShu == 1)
        {
            string msg = "【" + name + "】 成功突破到" + getJingJie();
            Singleton<GlobalUiMgr>.Instance.showEvent(0, msg);
        }
        //掌握技能
        if (skills.Count < 7) learnSkill();


    }

    /// <summary>
    /// 学习技能
    /// </summary>
    private void learnSkill()
    {
        // Skills with these names are never learned here.
        List<string> skipList = new List<string>{
            "反击","自爆","停顿",
        };
        // Thresholds apply to a 0..100 roll and are checked from the rarest: grade/6 for rarity 5,
        // grade/2.5 for 4, 3.5·grade/(n+1) for 3 and 8·grade/(n+1) for 2, where n is the number of
        // skills held. Example: grade 10 with 2 skills gives 1.67, 4, 11.67 and 26.67, so about
        // 27% of rolls learn a skill. The two lower bands shrink as n grows.
        float tian = grade * 8f / (skills.Count + 1);
        float di = grade * 3.5f / (skills.Count + 1);
        double xuan = grade / 2.5;
        double zun = (double)grade / 6;
        float rate = UnityEngine.Random.Range(0f, 100f);
        int lv = 0;
        if (rate <= zun)
        {
            lv = 5;
        }
        else if (rate <= xuan)
        {
            lv = 4;
        }
        else if (rate <= di)
        {
            lv = 3;
        }
        else if (rate <= tian)
        {
            lv = 2;
        }
        if (lv != 0)
        {
            var cdIndex = new List<RoleSkill>();
            foreach (var pair in Singleton<GlobalStoreMgr>.Instance.preloadSkill)
            {
                if (skipList.Contains(pair.Key)) continue;
                // A candidate must have the rolled rarity, an element among the roots or element
                // 0, and must not already be held. With no candidate, nothing is learned.
                if ((lingGen.Contains(pair.Value.Element.ToString()) || (int)pair.Value.Element == 0) && pair.Value.ItemRarity == lv && !skills.Contains(pair.Value.Name))
                {
                    cdIndex.Add(pair.Value);
                }
            }
            if (cdIndex.Count > 0)
            {
                var sname = cdIndex[UnityEngine.Random.Range(0, cdIndex.Count)].Name;
                skills.Add(sname);
                if (SuoShu == 1)
                {
                    var skill = Singleton<GlobalStoreMgr>.Instance.preloadSkill[sname];
                    var title = Singleton<GlobalDataMgr>.Instance.renderString(skill.name, skill.ItemRarity);
                    string msg = "【" + name + "】 领悟了功法 " + title;
                    Singleton<GlobalUiMgr>.Instance.showEvent(3, msg);
                }
            }
        }


    }

    /// <summary>
    /// 初始化灵根
    /// </summary>
    private void createLinggen()
    {
        int len;
        // Range(0, 99) gives 0..98: below 5 means one root, below 15 two, below 30 three, below 50
        // four, and otherwise five. Each pass offers every missing element in fixed order at 39/99
        // each until len is used up, so 土 gets the first chance in each pass.
        int lv = UnityEngine.Random.Range(0, 99);
        if (lv < 5)
        {
            len = 1;
        }
        else if (lv < 15)
        {
            len = 2;
        }
        else if (lv < 30)
        {
            len = 3;
        }
        else if (lv < 50)
        {
            len = 4;
        }
        else
        {
            len = 5;
        }
        while (len > 0)
        {
            if (!lingGen.Contains("土") && UnityEngine.Random.Range(1, 100) < 40)
            {
                lingGen.Add("土");
                len--;
                if (len < 1)
                {
                    break;
                }
            }
            if (!lingGen.Contains("风") && UnityEngine.Random.Range(1, 100) < 40)
            {
                lingGen.Add("风");
                len--;
                if (len < 1)
                {
                    break;
                }
            }
            if (!lingGen.Contains("水") && UnityEngine.Random.Range(1, 100) < 40)
            {
                lingGen.Add("水");
                len--;
                if (len < 1)
                {
                    break;
                }
            }
            if (!lingGen.Contains("火") && UnityEngine.Random.Range(1, 100) < 40)
            {
                lingGen.Add("火");
                len--;
                if (len < 1)
                {
                    break;
                }
            }
            if (!lingGen.Contains("雷") && UnityEngine.Random.Range(1, 100) < 40)
            {
                lingGen.Add("雷");
                len--;
                if (len < 1)
                {
                    break;
                }
            }

        }

        switch (lingGen.Count)
        {
            case 1: xiShou = 45; break;
            case 2: xiShou = 30; break;
            case 3: xiShou = 20; break;
            case 4: xiShou = 15; break;
            case 5: xiShou = 10; break;
        }

    }

    public string getWork()
    {
        // work indexes this array directly, so it must be 0..9, matching the codes noted on the
        // work field.
        string[] arr = new string[] { "内门弟子", "空", "空", "灵矿长老", "药园长老", "伏魔长老", "炼丹长老", "炼器长老", "掌门继承人", "掌门" };
        return arr[work];
    }

    /// <summary>
    /// addTupo caps tuPo at 100, and RedTupo floors it at 2.
    /// </summary>
    public void addTupo(int v)
    {
        tuPo += v;
        if (tuPo > 100) tuPo = 100;
    }
    public void RedTupo(int v)
    {
        tuPo -= v;
        if (tuPo < 2) tuPo = 2;

    }
    public void addRelate(int v)
    {
        var gang = Singleton<GlobalDataMgr>.Instance.gangs[1];
        var laozu = gang.getMasterRole();
        int jiacheng = 0;
        jiacheng += laozu.getCommontArr(new string[] { "慈眉善目", "冷漠" });
        jiacheng += getCommontValue("白眼狼");
        // The sect master's traits and this role's 白眼狼 scale the gain as a percentage. The value
        // is kept within -100..100, as Relate keeps it.
        relate += v * (100 + jiacheng) / 100;
        // Example: v = 10 with jiacheng 20 gives 12, and v = 3 with jiacheng -50 gives 1 because
        // integer division truncates.
        if (relate > 100) relate = 100;
        if (relate < -100) relate = -100;
    }
    public float setAttrUp(int type, float value)
    {

        // Modifiers apply in order: equipped item, then traits, then passive skills, and entries
        // apply in list order. Add-then-multiply differs from the reverse: 100 with a trait +10
        // and a passive ×1.2 gives 132, not 130. equip must be an EquipItem in preloadDic, and
        // every trait and skill name must be a key.
        if (!string.IsNullOrEmpty(equip))
        {
            if (!Singleton<GlobalStoreMgr>.Instance.preloadDic.ContainsKey(equip)) Debug.Log(equip);
            EquipItem equipC = (EquipItem)Singleton<GlobalStoreMgr>.Instance.preloadDic[equip];
            foreach (ObjectAttribute item in equipC.Attribute)
            {
                if (item.type == type)
                {
                    switch (item.operatorStr)
                    {
                        case OperatorStr.乘:
                            value = value * item.value;
                            break;
                        case OperatorStr.加:
                            value = value + item.value;
                            break;
                    }
                }
            }
        }

        if (teXing.Count != 0)
        {
            foreach (var key in teXing)
            {
                var texing = Singleton<GlobalStoreMgr>.Instance.preloadFeature[key];

                foreach (var item in texing.Attribute)
                {
                    if (item.type == type)
                    {
                        switch (item.operatorStr)
                        {
                            case OperatorStr.乘:
                                value = value * item.value;
                                break;
                            case OperatorStr.加:
                                value = value + item.value;
                                break;
                        }
                    }
                }
            }
        }
        if (skills.Count != 0)
        {
            foreach (var key in skills)
            {
                if(!Singleton<GlobalStoreMgr>.Instance.preloadSkill.ContainsKey(key))
                {
                    Debug.Log(key);
                }
                var skill = Singleton<GlobalStoreMgr>.Instance.preloadSkill[key];

                if (skill.type == SkillTypes.被动)
                {
                    foreach (var item in skill.Attribute)
                    {
                        if (item.type == type)
                        {
                            switch (item.operatorStr)
                            {
                                case OperatorStr.乘:
                                    value = value * item.value;
                                    break;
                                case OperatorStr.加:
                                    value = value + item.value;
                                    break;
                            }
                        }
                    }
                }

            }
        }

        return value;
    }
}
