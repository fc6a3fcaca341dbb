/*
 * Runs the sect building screen: it finds four child panels, switches between them from a
 * six-button bar, and runs the monthly production step. monthWork first refreshes the hall panel.
 * It then adds herb and spirit-stone output, and only after that spends stock on pill and treasure
 * crafting, so that month's output already counts toward the crafting checks. Shared state lives
 * in the commonInt dictionary of GlobalDataMgr. Keys such as work3, work4, work6 and work7 hold
 * assigned role ids, and other keys hold stocks and crafting progress.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Build : BaseUI
{
  public DaDian DaDianJs;
  public FuMo FuMoJs;
  public QiFang QiFangJs;
  public World WorldJs;

  /// <summary>
  /// Panels are found by child name, so each named child must exist and carry its component;
  /// otherwise the later panel calls fail.
  /// </summary>
  void Start()
  {
    DaDianJs = transform.Find("DaDian").GetComponent<DaDian>();
    FuMoJs = transform.Find("FuMo").GetComponent<FuMo>();
    QiFangJs = transform.Find("QiFang").GetComponent<QiFang>();
    WorldJs = transform.Find("World").GetComponent<World>();
  }

  // Update is called once per frame
  void Update()
  {

  }

  /// <summary>
  /// Each production slot follows one rule: a positive workN id means an assigned role, whose
  /// getChanLiang turns the building's base value into the final amount. An id of zero or less adds
  /// the base value unchanged.
  /// </summary>
  public void monthWork()
  {
    DaDianJs.reloadSelf();
    var common = Singleton<GlobalDataMgr>.Instance.commonInt;
    int workRoleId = Singleton<GlobalDataMgr>.Instance.commonInt["work4"];
    int chanValue = FuMoJs.getChanLiang(4, "yaoShan");
    // Slot 4 produces caoYao from the yaoShan building, and slot 3 produces lingShi from
    // lingKuang.
    if (workRoleId > 0)
    {
      Role elder = Singleton<GlobalDataMgr>.Instance.roleIndex[workRoleId];
      int chanLi = elder.getChanLiang(4, chanValue);
      Singleton<GlobalDataMgr>.Instance.commonInt["caoYao"] += chanLi;
    }
    else
    {
      Singleton<GlobalDataMgr>.Instance.commonInt["caoYao"] += chanValue;
    }

    workRoleId = Singleton<GlobalDataMgr>.Instance.commonInt["work3"];
    chanValue = FuMoJs.getChanLiang(3, "lingKuang");
    if (workRoleId > 0)
    {
      Role elder = Singleton<GlobalDataMgr>.Instance.roleIndex[workRoleId];
      int chanLi = elder.getChanLiang(3, chanValue);
      Singleton<GlobalDataMgr>.Instance.commonInt["lingShi"] += chanLi;
    }
    else
    {
      Singleton<GlobalDataMgr>.Instance.commonInt["lingShi"] += chanValue;
    }

    if (common["danFang"] > 0)
    {
      // Crafting needs strictly more than five units per danFang level of both herbs and spirit
      // stones. For example, danFang 2 needs at least 11 of each, and then 10 herbs are spent.
      int haveToCao = common["danFang"] * 5;
      if (common["caoYao"] - haveToCao > 0 && common["lingShi"] - haveToCao > 0)
      {
        common["caoYao"] -= haveToCao;
        workRoleId = Singleton<GlobalDataMgr>.Instance.commonInt["work6"];
        if (workRoleId > 0)
        {
          Role elder = Singleton<GlobalDataMgr>.Instance.roleIndex[workRoleId];
          common["danProgre"] += elder.getChanLiang(6, common["danFang"]);
        }
        else
        {
          common["danProgre"] += common["danFang"];
        }
        // Progress resets to zero on reaching the threshold whether or not the roll succeeds, so a
        // failed roll loses the whole batch.
        if (common["danProgre"] >= Singleton<GlobalDataMgr>.Instance.maxDan[common["danType"]])
        {
          common["danProgre"] = 0;
          // With int arguments Random.Range excludes the upper bound, so fan is 1 to 99, and the
          // craft succeeds only when fan is strictly below getGailv(6).
          int fan = UnityEngine.Random.Range(1, 100);
          if (fan < QiFangJs.getGailv(6))
          {
            String[] danyaos = Singleton<GlobalDataMgr>.Instance.danyaoPinJie[common["danType"]];
            // One item is picked uniformly from the list for the current danType and added as a
            // pill (type 1); the treasure branch adds type 2.
            int ri = UnityEngine.Random.Range(0, danyaos.Length);
            Singleton<GlobalStoreMgr>.Instance.AddItem(danyaos[ri], 1, 1);

            var item = Singleton<GlobalStoreMgr>.Instance.preloadDic[ danyaos[ri] ];
            string form = Singleton<GlobalDataMgr>.Instance.renderString(item.name, item.ItemRarity);
            string desc = "成功研制出丹药 " + form;
            Singleton<GlobalUiMgr>.Instance.showEvent(0, desc, false);
          }
        }
      }
    }

    // The treasure branch mirrors the pill branch using caiLiao, slot 7, qiProgre and qiType; its
    // threshold is also read from maxDan.
    if (common["qiFang"] > 0)
    {
      int haveToCai = common["qiFang"] * 5;
      if (common["caiLiao"] - haveToCai > 0 && common["lingShi"] - haveToCai > 0)
      {
        common["caiLiao"] -= haveToCai;
        workRoleId = Singleton<GlobalDataMgr>.Instance.commonInt["work7"];
        if (workRoleId > 0)
        {
          Role elder = Singleton<GlobalDataMgr>.Instance.roleIndex[workRoleId];
          common["qiProgre"] += elder.getChanLiang(7, common["qiFang"]);
        }
        else
        {
          common["qiProgre"] += common["qiFang"];
        }
        if (common["qiProgre"] >= Singleton<GlobalDataMgr>.Instance.maxDan[common["qiType"]])
        {
          common["qiProgre"] = 0;
          int fan = UnityEngine.Random.Range(1, 100);
          if (fan < QiFangJs.getGailv(7))
          {
            String[] danyaos = Singleton<GlobalDataMgr>.Instance.fabaoInfo[common["qiType"]];
            int ri = UnityEngine.Random.Range(0, danyaos.Length);
            Singleton<GlobalStoreMgr>.Instance.AddItem(danyaos[ri], 2, 1);
            var item = Singleton<GlobalStoreMgr>.Instance.preloadDic[ danyaos[ri] ];
            string form = Singleton<GlobalDataMgr>.Instance.renderString(item.name, item.ItemRarity);
            string desc = "成功研制出法宝 " + form;
            Singleton<GlobalUiMgr>.Instance.showEvent(0, desc, false);
          }
        }
      }
    }
  }

  public void show()
  {
    // Toggles the whole screen, so the same call both opens and closes it.
    gameObject.SetActive(!gameObject.activeSelf);
  }

  public void openView(int tag)
  {
    DaDianJs.hide();
    FuMoJs.hide();
    QiFangJs.hide();
    WorldJs.hide();
    // Re-enabling all six buttons and then disabling only the chosen one marks the open tab. tag
    // must be 1 to 6, because Button plus tag is looked up directly.
    for (int i = 1; i <= 6; i++)
    {
      transform.Find("BtnGroup").Find("Button" + i).GetComponent<Button>().interactable = true;
    }
    transform.Find("BtnGroup").Find("Button" + tag).GetComponent<Button>().interactable = false;
    switch (tag)
    {
      case 1://大殿
        transform.Find("name").GetComponent<Text>().text = "大殿 " + Singleton<GlobalDataMgr>.Instance.commonInt["daDianLv"] + "级";
        DaDianJs.show();
        break;
      case 2://灵矿
        transform.Find("name").GetComponent<Text>().text = "灵矿";
        FuMoJs.show(3, "lingKuang");
        break;
      case 3://药园
        transform.Find("name").GetComponent<Text>().text = "药园";
        FuMoJs.show(4, "yaoShan");
        break;
      case 4://丹房
        transform.Find("name").GetComponent<Text>().text = "丹房";
        QiFangJs.show(6, "dan");
        break;
      case 5://法宝阁
        transform.Find("name").GetComponent<Text>().text = "法宝阁";
        QiFangJs.show(7, "qi");
        break;
      case 6://世界
        transform.Find("name").GetComponent<Text>().text = "";
        WorldJs.show();
        break;
    }
  }
}
