/*
 * Shows one role's detail panel: attributes, sect quick actions, consumable counts, traits, skills
 * and relations. It also applies pill use, dismissal and browsing to that role. show stores the
 * role and activates the panel. From then on FixedUpdate rebuilds every text and list from the
 * role on each physics step, so changes made by chiYao, quitRole or other code appear without an
 * explicit refresh. Item counts and skill and feature data come from GlobalStoreMgr, while role
 * lookups and colour tables come from GlobalDataMgr.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RoleInfo : BaseUI
{
  private float time;
  private Text zhanli;
  private Text tizhi;
  private Text qili;
  private Text wuxing;
  private Text xingyun;

  private Slider tizhiSlider;
  private Slider qiliSlider;
  private Slider wuxingSlider;
  private Slider xingyunSlider;
  /// <summary>
  /// The role on display; every refresh and action reads it, so show must set it before the panel
  /// is active or the refresh throws.
  /// </summary>
  private Role r;

  /// <summary>
  /// Caches the text and slider references under zizhi/ziZhi so the per-step refresh does not
  /// search for them again.
  /// </summary>
  void Start()
  {
    Transform zizhi = transform.Find("zizhi");
    Transform zizhiChil = zizhi.Find("ziZhi");
    zhanli = zizhiChil.Find("zhanli").GetComponent<Text>();
    tizhi = zizhiChil.Find("tizhiValue").GetComponent<Text>();
    qili = zizhiChil.Find("qiliValue").GetComponent<Text>();
    wuxing = zizhiChil.Find("wuxingValue").GetComponent<Text>();
    xingyun = zizhiChil.Find("xingyunValue").GetComponent<Text>();

    tizhiSlider = zizhiChil.Find("tizhiSlider").GetComponent<Slider>();

    qiliSlider = zizhiChil.Find("qiliSlider").GetComponent<Slider>();

    wuxingSlider = zizhiChil.Find("wuxingSlider").GetComponent<Slider>();

    xingyunSlider = zizhiChil.Find("xingyunSlider").GetComponent<Slider>();
  }

  // Update is called once per frame
  void Update()
  {

  }

  /// <summary>
  /// Refreshing here, rather than on change events, keeps the panel in step with any code that
  /// alters the role while it is open.
  /// </summary>
  void FixedUpdate()
  {
    updateView();
    showRelate();
  }

  public void show(Role r)
  {
    this.r = r;
    // Start only runs once the object is active, so it is called here when the cached references
    // are still empty. This lets show be used on a panel that has never been enabled.
    if (zhanli == null)
    {
      Start();
    }
    gameObject.SetActive(true);
  }

  /// <summary>
  /// index is a slot in the role's trait list; the matching feature's Description is shown in an
  /// alert.
  /// </summary>
  public void showTexing(int index)
  {
    string text = Singleton<GlobalStoreMgr>.Instance.preloadFeature[r.teXing[index]].Description;
    Singleton<GlobalUiMgr>.Instance.tipJs.showAlert(text, null);
  }

  /// <summary>
  /// Hides the three tabs, then shows the named child. view must be the name of a child of this
  /// panel.
  /// </summary>
  public void changeView(string view)
  {
    transform.Find("zizhi").gameObject.SetActive(false);
    transform.Find("TianFu").gameObject.SetActive(false);
    transform.Find("relates").gameObject.SetActive(false);
    transform.Find(view).gameObject.SetActive(true);
  }

  private void updateView()
  {
    Transform upMenu = transform.Find("base");
    Transform zizhi = transform.Find("zizhi").Find("ziZhi");
    Transform texing = transform.Find("zizhi").Find("texing");

    zhanli.text = "战力: " + r.getZhanLi();
    tizhi.text = r.tiZhi.ToString();
    // The colour tier is value / 20 + 1 with integer division; for example 45 gives tier 3 and 100
    // gives tier 6.
    tizhi.color = Singleton<GlobalDataMgr>.Instance.levelColor[r.tiZhi / 20 + 1];
    qili.text = r.qili.ToString();
    qili.color = Singleton<GlobalDataMgr>.Instance.levelColor[r.qili / 20 + 1];
    wuxing.text = r.wuXing.ToString();
    wuxing.color = Singleton<GlobalDataMgr>.Instance.levelColor[r.wuXing / 20 + 1];
    xingyun.text = r.xingYun.ToString();
    xingyun.color = Singleton<GlobalDataMgr>.Instance.levelColor[r.xingYun / 20 + 1];

    // Sliders treat attributes as 0 to 100, so a value of 50 fills half the bar.
    tizhiSlider.value = r.tiZhi / 100f;
    qiliSlider.value = r.qili / 100f;
    wuxingSlider.value = r.wuXing / 100f;
    xingyunSlider.value = r.xingYun / 100f;

    //所属门派快捷操作
    if (r.SuoShu == 1)
    {
      // SuoShu 1 is treated as the player's sect: only those roles get the dismiss button, pill
      // buttons and their stock counts.
      Transform FastOut = upMenu.Find("out");
      FastOut.gameObject.SetActive(true);
      // The label follows the same work < 9 split that quitRole uses to choose between dismissal
      // and stepping down.
      if (r.work < 9)
      {
        FastOut.Find("Text").GetComponent<Text>().text = "逐出门派";
      }
      else
      {
        FastOut.Find("Text").GetComponent<Text>().text = "卸任";
      }
      //丹药
      upMenu.Find("danyao").gameObject.SetActive(true);
      // The breakthrough pill depends on grade in bands of three: grades 1 to 3 use entry 0, and
      // grades 4 to 6 use entry 1.
      string danyao = Singleton<GlobalDataMgr>.Instance.danyaoInfo[(r.grade - 1) / 3];
      int danNum = 0;
      if (Singleton<GlobalStoreMgr>.Instance.consumableList.ContainsKey(danyao))
      {
        danNum = Singleton<GlobalStoreMgr>.Instance.consumableList[danyao];
      }
      upMenu.Find("danyao").Find("Text").GetComponent<Text>().text = danyao + "(" + danNum + ")";
      upMenu.Find("lingdan").gameObject.SetActive(true);
      danyao = "聚灵丹";
      // Shows the first pill name and count, and switches to the alternative only when the first
      // has none and the alternative has at least one. chiYao and ageDanUse pick their pills the
      // same way.
      danNum = Singleton<GlobalStoreMgr>.Instance.getItemNum(1, danyao);
      if (danNum < 1)
      {
        int danNum2 = Singleton<GlobalStoreMgr>.Instance.getItemNum(1, "纳气丹");
        if (danNum2 >= 1)
        {
          danyao = "纳气丹";
          danNum = danNum2;
        }
      }
      upMenu.Find("lingdan").Find("Text").GetComponent<Text>().text = danyao + "(" + danNum + ")";
      upMenu.Find("xuming").gameObject.SetActive(true);
      danyao = "小还丹";
      danNum = Singleton<GlobalStoreMgr>.Instance.getItemNum(1, danyao);
      if (danNum < 1)
      {
        int danNum2 = Singleton<GlobalStoreMgr>.Instance.getItemNum(1, "续命丹");
        if (danNum2 >= 1)
        {
          danyao = "续命丹";
          danNum = danNum2;
        }
      }
      upMenu.Find("xuming").Find("Text").GetComponent<Text>().text = danyao + "(" + danNum + ")";
      zizhi.Find("xisui").gameObject.SetActive(true);
      danyao = "洗髓丹";
      danNum = Singleton<GlobalStoreMgr>.Instance.getItemNum(1, danyao);
      zizhi.Find("xisui").Find("Text").GetComponent<Text>().text = danyao + "(" + danNum + ")";
      texing.Find("nitian").gameObject.SetActive(true);
      danyao = "逆天丹";
      danNum = Singleton<GlobalStoreMgr>.Instance.getItemNum(1, danyao);
      texing.Find("nitian").Find("Text").GetComponent<Text>().text = danyao + "(" + danNum + ")";
    }
    else
    {
      // Roles from other sects get no quick actions, so every action button is hidden.
      upMenu.Find("out").gameObject.SetActive(false);
      upMenu.Find("danyao").gameObject.SetActive(false);
      upMenu.Find("lingdan").gameObject.SetActive(false);
      upMenu.Find("xuming").gameObject.SetActive(false);
      zizhi.Find("xisui").gameObject.SetActive(false);
      texing.Find("nitian").gameObject.SetActive(false);
    }

    if (r.gender == 1)
    {
      upMenu.Find("sex").GetComponent<Text>().text = "男";
      upMenu.Find("sex").GetComponent<Text>().color = Color.cyan;
    }
    else
    {
      upMenu.Find("sex").GetComponent<Text>().text = "女";
      upMenu.Find("sex").GetComponent<Text>().color = Color.magenta;
    }
    upMenu.Find("Toggle").GetComponent<Toggle>().isOn = r.autoXumin;
    upMenu.Find("name").GetComponent<Text>().text = r.name;
    upMenu.Find("age").GetComponent<Text>().text = "年龄: " + r.age + "/" + r.maxAge;
    // The yearly salary is looked up by grade in heroMoney.
    upMenu.Find("fenglu").GetComponent<Text>().text = "俸禄: " + Singleton<GlobalDataMgr>.Instance.heroMoney[r.grade] + "灵石/年";
    var grang = Singleton<GlobalDataMgr>.Instance.gangs[r.SuoShu];
    upMenu.Find("gangs").GetComponent<Text>().text = "门派: " + grang.name + "(" + r.getWork() + ")";

    string jingJie;
    jingJie = "境界: " + r.getJingJie();
    upMenu.Find("grade").GetComponent<Text>().text = jingJie;
    upMenu.Find("tupo").GetComponent<Text>().text = "突破率：" + r.getTupo() + "%";

    // Shows current spirit energy over the grade's maximum, followed by the per-step gain from
    // getXiShou.
    upMenu.Find("lingqi").GetComponent<Text>().text = "灵气: " + r.lingqi + "/" + Singleton<GlobalDataMgr>.Instance.maxLingQi[r.grade] + " +" + r.getXiShou();
    string lingGen = "";
    foreach (string w in r.lingGen)
    {
      lingGen += " " + w;
    }
    upMenu.Find("wuxing").GetComponent<Text>().text = "灵根:" + lingGen;

    // A null or empty equip shows a white placeholder; otherwise the item's rarity sets the
    // colour.
    Text equip = upMenu.Find("equip").Find("Text").GetComponent<Text>();
    if (!string.IsNullOrEmpty(r.equip))
    {
      equip.text = r.equip;
      Item item = Singleton<GlobalStoreMgr>.Instance.preloadDic[r.equip];
      equip.color = Singleton<GlobalDataMgr>.Instance.levelColor[item.ItemRarity];
    }
    else
    {
      equip.text = "无";
      equip.color = Color.white;
    }

    // Only three trait slots exist (texing0 to texing2). Traits past the third are not shown, and
    // unused slots are hidden.
    for (int i = 0; i < 3; i++)
    {
      Transform teXing = texing.Find("texing" + i);
      Text texingName = teXing.Find("Text").GetComponent<Text>();
      if (r.teXing.Count > i)
      {
        teXing.gameObject.SetActive(true);
        string teXingTips = r.teXing[i];
        FeatureBase feature = Singleton<GlobalStoreMgr>.Instance.preloadFeature[teXingTips];
        texingName.text = teXingTips;
        texingName.color = Singleton<GlobalDataMgr>.Instance.levelColor[feature.ItemRarity];
      }
      else
      {
        teXing.gameObject.SetActive(false);
      }
    }

    updateZhandou();
  }

  void updateZhandou()
  {
    //武功
    showStudy();
  }

  /// <summary>
  /// Fills two pooled lists: skills the role owns, and skills it can learn from its father, mother
  /// and master.
  /// </summary>
  public void showStudy()
  {
    Transform sturdy = transform.Find("TianFu").Find("sturdy");
    Transform ContentTransform = sturdy.Find("yongyou").Find("Viewport");
    Transform contentYT = ContentTransform.Find("Content");
    // Every row is hidden first, so rows left over from a role with more skills do not stay
    // visible.
    for (int i = 0; i < contentYT.childCount; i++)
    {
      contentYT.GetChild(i).gameObject.SetActive(false);
    }

    int count = 0;
    foreach (string skill in r.skills)
    {
      GameObject prefab;
      if (count < contentYT.childCount)
      {
        prefab = contentYT.GetChild(count).gameObject;
      }
      else
      {
        // Extra rows are cloned from the first child, so each list needs at least one template
        // row. Scale is reset after SetParent so the clone keeps its designed size under the
        // content layout.
        prefab = Instantiate(contentYT.GetChild(0).gameObject);
        prefab.transform.SetParent(contentYT);
        RectTransform rt = prefab.GetComponent<RectTransform>();
        rt.localScale = new Vector3(1f, 1f, 1f);
      }
      prefab.SetActive(true);
      RoleSkill roleSkill = Singleton<GlobalStoreMgr>.Instance.preloadSkill[skill];
      int rarity = roleSkill.ItemRarity;
      RelateItem rdJs = prefab.GetComponent<RelateItem>();
      rdJs.skillName = skill;
      rdJs.role = r;
      // The play button is offered only for the player's own sect members.
      if (r.SuoShu == 1)
      {
        prefab.transform.Find("play").gameObject.SetActive(true);
      }
      else
      {
        prefab.transform.Find("play").gameObject.SetActive(false);
      }

      Transform child = prefab.transform;
      Text prefabText = child.Find("name").Find("Text").GetComponent<Text>();
      prefabText.text = skill;
      prefabText.color = Singleton<GlobalDataMgr>.Instance.levelColor[rarity];
      count++;
    }

    //学习中
    Dictionary<string, int> actSkills = new Dictionary<string, int>();
    // The dictionary acts as a set: a skill known by several relatives appears once, and a
    // relative id of zero or less, or one no longer found, adds nothing.
    addSkill(r.father, actSkills);
    addSkill(r.mother, actSkills);
    addSkill(r.master, actSkills);
    Transform scrollViewTransform = sturdy.Find("scroll").Find("Viewport");
    Transform content = scrollViewTransform.Find("Content");
    for (int i = 0; i < content.childCount; i++)
    {
      content.GetChild(i).gameObject.SetActive(false);
    }
    count = 0;
    foreach (string skill in actSkills.Keys)
    {
      GameObject prefab;
      if (count < content.childCount)
      {
        prefab = content.GetChild(count).gameObject;
      }
      else
      {
        prefab = Instantiate(content.GetChild(0).gameObject);
        prefab.transform.SetParent(content);
        RectTransform rt = prefab.GetComponent<RectTransform>();
        rt.localScale = new Vector3(1f, 1f, 1f);
      }
      prefab.SetActive(true);
      RoleSkill roleSkill = Singleton<GlobalStoreMgr>.Instance.preloadSkill[skill];
      int rarity = roleSkill.ItemRarity;
      RelateItem rdJs = prefab.GetComponent<RelateItem>();
      rdJs.skillName = skill;
      rdJs.role = r;
      Transform child = prefab.transform;
      Text prefabText = child.Find("name").Find("Text").GetComponent<Text>();
      prefabText.text = skill;
      prefabText.color = Singleton<GlobalDataMgr>.Instance.levelColor[rarity];
      // Shows the requirement that RelateItem computes for learning this skill.
      child.Find("need").GetComponent<Text>().text = "需" + rdJs.getNeedYuJian();
      count++;
    }
  }

  /// <summary>
  /// Adds each skill of the relative with id rid to skills; ids of zero or less and roles that
  /// getRole does not return are skipped.
  /// </summary>
  private void addSkill(int rid, Dictionary<string, int> skills)
  {
    if (rid > 0)
    {
      Role relative = Singleton<GlobalDataMgr>.Instance.getRole(rid);
      if (relative != null)
      {
        foreach (string skill in relative.skills)
        {
          skills[skill] = 1;
        }
      }
    }
  }

  /// <summary>
  /// Stores the auto-lifespan toggle on the role; it is ignored while no role is set.
  /// </summary>
  public void checkBox(bool check)
  {
    if (r == null) return;
    r.autoXumin = check;
  }

  /// <summary>
  /// The relation value is labelled as loyalty for the player's sect and as goodwill toward the
  /// sect otherwise.
  /// </summary>
  private void showRelate()
  {
    Transform relates = transform.Find("relates");
    if (r.SuoShu == 1)
    {
      relates.Find("relate").GetComponent<Text>().text = "忠诚: " + r.Relate;
    }
    else
    {
      relates.Find("relate").GetComponent<Text>().text = "对本派好感: " + r.Relate;
    }
    //师父
    Transform shifu = relates.Find("shifu");
    showOneRelate(shifu, r.master);
    

    Transform peiou = relates.Find("peiou");
    showOneRelate(peiou, r.spouse);
    //父亲
    shifu = relates.Find("father");
    showOneRelate(shifu, r.father);
    //母亲
    shifu = relates.Find("mother");
    showOneRelate(shifu, r.mother);

    showDuoRelate("tudi", r.pupils);
    showDuoRelate("haoyou", r.friends);
    showDuoRelate("diren", r.enemies);
    showDuoRelate("zinv", r.children);
  }

  /// <summary>
  /// Fills up to three slots named name1 to name3 from list. Entries past the third are not shown,
  /// slots beyond the list are hidden, and an id that getRole cannot resolve shows the deceased
  /// label with no clickable role.
  /// </summary>
  private void showDuoRelate(string name, List<int> list)
  {
    Transform relates = transform.Find("relates");
    for (int i = 1; i <= 3; i++)
    {
      Transform tudi = relates.Find(name + i);
      if (i > list.Count)
      {
        tudi.gameObject.SetActive(false);
      }
      else
      {
        Role tudiRole = Singleton<GlobalDataMgr>.Instance.getRole(list[i - 1]);
        if (tudiRole != null)
        {
          tudi.gameObject.SetActive(true);
          tudi.Find("Text").GetComponent<Text>().text = tudiRole.name;
          tudi.GetComponent<RelateItem>().role = tudiRole;
        }
        else
        {
          tudi.gameObject.SetActive(true);
          tudi.Find("Text").GetComponent<Text>().text = "仙逝";
          tudi.GetComponent<RelateItem>().role = null;
        }
      }
    }
  }

  /// <summary>
  /// Fills one relation slot. An id of zero or less shows the unknown label, and an id missing from
  /// roleIndex shows the deceased label; in both cases RelateItem.role is cleared so the slot is
  /// not clickable.
  /// </summary>
  private void showOneRelate(Transform shifu, int rid)
  {
    if (rid > 0)
    {
      if (Singleton<GlobalDataMgr>.Instance.roleIndex.ContainsKey(rid))
      {
        Role role = Singleton<GlobalDataMgr>.Instance.roleIndex[rid];
        shifu.Find("Text").GetComponent<Text>().text = role.name;
        shifu.GetComponent<RelateItem>().role = role;
      }
      else
      {
        shifu.Find("Text").GetComponent<Text>().text = "仙逝";
        shifu.GetComponent<RelateItem>().role = null;
      }
    }
    else
    {
      shifu.Find("Text").GetComponent<Text>().text = "未知";
      shifu.GetComponent<RelateItem>().role = null;
    }
  }

  /// <summary>
  /// Opens the equipment tip; nothing happens when the role has no equip set.
  /// </summary>
  public void showEquip()
  {
    if(r.equip == null) return;
    Singleton<GlobalUiMgr>.Instance.tipJs.showEquip(r.equip);
  }

  /// <summary>
  /// Applies one consumable to the role by type. Each branch first checks stock and returns without
  /// effect when none is held. Types other than 0, 1, 6, 7 and 9 do nothing, and case 8 also does
  /// nothing here.
  /// </summary>
  public void chiYao(int type)
  {
    switch (type)
    {
      case 1:
        string danyao = Singleton<GlobalDataMgr>.Instance.danyaoInfo[(r.grade - 1) / 3];
        if (!Singleton<GlobalStoreMgr>.Instance.consumableList.ContainsKey(danyao)) return;
        if (Singleton<GlobalStoreMgr>.Instance.consumableList[danyao] <= 0) return;

        // Refuses the pill and alerts when the breakthrough rate is already 100 or more, so no
        // pill is spent.
        if (r.getTupo() >= 100)
        {
          string txt = "【" + r.name + "】突破率已经无法提升";
          Singleton<GlobalUiMgr>.Instance.tipJs.showAlert(txt, null);
          return;
        }

        Singleton<GlobalStoreMgr>.Instance.removeItem(danyao, 1, 1);
        int tupo = 5;
        r.addTupo(tupo);
        r.addRelate(5);
        break;
      case 0:
        string lingdan = "聚灵丹";
        int danNum = Singleton<GlobalStoreMgr>.Instance.getItemNum(1, lingdan);
        if (danNum < 1)
        {
          int danNum2 = Singleton<GlobalStoreMgr>.Instance.getItemNum(1, "纳气丹");
          if (danNum2 >= 1)
          {
            lingdan = "纳气丹";
            danNum = danNum2;
          }
        }
        if (danNum <= 0) return;
        Item v = Singleton<GlobalStoreMgr>.Instance.preloadDic[lingdan];
        // The gain is a percentage of the grade's maximum, using integer division: a maximum of
        // 1000 with commonValue 20 adds 200.
        int lingqi = Singleton<GlobalDataMgr>.Instance.maxLingQi[r.grade] * v.commonValue / 100;
        r.lingqi += lingqi;
        r.addRelate(5);
        Singleton<GlobalStoreMgr>.Instance.removeItem(lingdan, 1, 1);
        break;
      case 6:
        string xisui = "洗髓丹";
        int num = Singleton<GlobalStoreMgr>.Instance.getItemNum(1, xisui);
        if (num <= 0) return;
        // initZiZhi runs first; each attribute then gains 10 and is capped at 100, so 95 becomes
        // 100.
        r.initZiZhi();
        int addv = 10;
        r.qili += addv;
        if (r.qili > 100)
          r.qili = 100;
        r.tiZhi += addv;
        if (r.tiZhi > 100)
          r.tiZhi = 100;
        r.xingYun += addv;
        if (r.xingYun > 100)
          r.xingYun = 100;
        r.wuXing += addv;
        if (r.wuXing > 100)
          r.wuXing = 100;

        r.addRelate(5);
        Singleton<GlobalStoreMgr>.Instance.removeItem(xisui, 1, 1);
        break;
      case 7:
        string nitian = "逆天丹";
        int num2 = Singleton<GlobalStoreMgr>.Instance.getItemNum(1, nitian);
        if (num2 <= 0) return;
        r.addTexing();
        r.addRelate(5);
        Singleton<GlobalStoreMgr>.Instance.removeItem(nitian, 1, 1);
        break;
      case 9://手动增寿
        ageDanUse(r);
        break;
      case 8://自动增寿
        break;
    }
  }
  
  /// <summary>
  /// Consumes one lifespan pill, preferring the first name and falling back to the second, and
  /// raises maxAge by the pill's commonValue. It returns false when neither pill is held. When auto
  /// is true it also posts an event naming the role, pill and years added.
  /// </summary>
  public bool ageDanUse(Role role, bool auto = false)
  {
    string xumin = "小还丹";
    int xuminJuNum = Singleton<GlobalStoreMgr>.Instance.getItemNum(1, xumin);
    if (xuminJuNum < 1)
    {
      int xuminJuNum2 = Singleton<GlobalStoreMgr>.Instance.getItemNum(1, "续命丹");
      if (xuminJuNum2 >= 1)
      {
        xumin = "续命丹";
        xuminJuNum = xuminJuNum2;
      }
    }
    if (xuminJuNum <= 0) return false;
    Item xuminJu = Singleton<GlobalStoreMgr>.Instance.preloadDic[xumin];

    role.addRelate(5);
    role.maxAge += xuminJu.commonValue;

    Singleton<GlobalStoreMgr>.Instance.removeItem(xuminJu.name, 1, 1);
    if (auto)
    {
      string desc = "【" + role.name + "】自动使用" + xuminJu.name + "续命" + xuminJu.commonValue + "年";
      Singleton<GlobalUiMgr>.Instance.showEvent(1, desc, false);
    }
    return true;
  }

  /// <summary>
  /// Roles with work below 9 are expelled: loyalty drops by 60 and they leave the gang. Otherwise
  /// the role steps down: loyalty is set to -20 and xieRen is called. Both paths post an event and
  /// close the panel, and expulsion also reopens the pupils list.
  /// </summary>
  public void quitRole()
  {
    if (r.work < 9)
    {
      //玩家逐出门派
      r.Relate = r.Relate - 60;
      Gangs gang = Singleton<GlobalDataMgr>.Instance.gangs[r.SuoShu];
      gang.quit(r);
      string desc = "【" + r.name + "】 不敢相信你的决定，愤然离开";
      Singleton<GlobalUiMgr>.Instance.showEvent(2, desc, false);
      hide();
      Singleton<GlobalUiMgr>.Instance.pupilsJs.show(0, null);
    }
    else
    {
      //玩家卸任
      r.Relate = -20;
      Gangs g = Singleton<GlobalDataMgr>.Instance.gangs[r.SuoShu];
      g.xieRen(r);
      string desc = "【" + r.name + "】 很不情愿的交出了掌门位置";
      Singleton<GlobalUiMgr>.Instance.showEvent(2, desc, false);
      hide();
    }
  }

  /// <summary>
  /// Cycles through tempRoleList with wraparound in both directions. Roles are matched by name, so
  /// duplicate names pick the last match. If the current name is absent, the view stays as it is.
  /// </summary>
  public void next(string type = "next")
  {
    List<Role> roles = Singleton<GlobalDataMgr>.Instance.tempRoleList;
    int max = roles.Count;
    // With one role or none there is nothing to step to.
    if (max <= 1) return;
    int count = 0;
    Role next = null;
    foreach (Role role in roles)
    {
      if (r.name == role.name)
      {
        if (type == "next")
        {
          // With three roles, stepping next from index 2 wraps to index 0, and stepping back from
          // index 0 wraps to index 2.
          if (count == max - 1)
          {
            next = roles[0];
          }
          else
          {
            next = roles[count + 1];
          }
        }
        else
        {
          if (count == 0)
          {
            next = roles[roles.Count - 1];
          }
          else
          {
            next = roles[count - 1];
          }
        }
        
      }
      count++;
    }
    if (next != null) show(next);
  }
}
