/*
 * Drives one scrollable role-list panel that serves several listing screens plus two ranking
 * views. Each public entry point builds a dictionary of header texts, a role list and an optional
 * callback, then passes them to GlobalUiMgr.Instance.pupilsJs.showMgr. showMgr stores them in
 * paramSet, list and playSelect and calls showItem to fill the rows. chooseSort and showItem reuse
 * those stored fields, so showMgr must have run before a sort change can redraw. Row objects under
 * scroll/Viewport/Content are pooled: all are hidden, reused by index, and cloned from the first
 * child when more are needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Pupils : BaseUI
{
    /// <summary>
    /// Row-action callback type; each show method builds or receives one and hands it to showMgr
    /// along with the list.
    /// </summary>
    public delegate void selectRole(Role r);

    public selectRole playSelect;

    public Dropdown dropdown;

    private void Start()
    {
        // Restores the dropdown to the saved sort index; the null check lets panels without a
        // dropdown skip this.
        if(dropdown != null)
        dropdown.value = GlobalSetting.Instance.pupilsSort;
    }

    public int getInviteValue(Role r)
    {
        // Example: getZhanLi 100, grade 3, Relate 10 gives 2000 + 1800 - 1500 = 2300. A high
        // Relate can push the sum below zero, e.g. getZhanLi 10, grade 3, Relate 60 gives 200 +
        // 1800 - 9000.
        var need = r.getZhanLi() * 20 + r.grade * r.grade * 200 - r.Relate * r.grade * 50;
        // Negative costs are clamped, so the cost is never below zero.
        if (need < 0) need = 0;
        return need;
    }

    /// <summary>
    /// Rows currently displayed; showItem sorts this list in place and draws from it.
    /// </summary>
    List<Role> list = new List<Role>();
    /// <summary>
    /// Header texts from the last showMgr call, reused whenever showItem redraws.
    /// </summary>
    Dictionary<string, string> paramSet;

    public void showInvite()
    {
        // Local list that shadows the field until it is assigned back to this.list.
        var list = new List<Role>();
        foreach(var id in GlobalDataMgr.Instance.gangs[1].pupils)
        {
            var role = GlobalDataMgr.Instance.roleIndex[id];
            // Pupils of gang 1 whose Relate is below 20 contribute no candidates.
            if (role.Relate < 20) continue;
            foreach (var fid in role.friends)
            {
                var friend = GlobalDataMgr.Instance.getRole(fid);
                if (friend == null) continue;
                // Friends with SuoShu 1 or -1 are never offered.
                if (friend.SuoShu == 1 || friend.SuoShu == -1) continue;
                // Contains prevents a friend shared by several pupils from appearing twice; work
                // must be below 9.
                if (!list.Contains(friend) && friend.work < 9)
                    list.Add(friend);
            }
        }

        playSelect = new selectRole((r) =>
        {
            // The cost is recomputed from the role's current values at click time.
            var need = getInviteValue(r);

            // Only when RedMoney returns true does anything change; otherwise only the message is
            // shown.
            if (GlobalDataMgr.Instance.RedMoney(need))
            {
                // A SuoShu above 1 is used as a key into gangs, and that gang's changeWaiJiao
                // receives -20 before the role joins gang 1.
                if(r.SuoShu > 1)
                {
                    int val = -20; 
                    var gang = GlobalDataMgr.Instance.gangs[r.SuoShu];
                    gang.changeWaiJiao(val);
                    GlobalUiMgr.Instance.showEvent(1, "<" + gang.name + "> 与我派关系降低" + val);
                }
                GlobalDataMgr.Instance.gangs[1].join(r);
                // Rebuilds the candidate list and redisplays it after every join.
                showInvite();
            }
            else
            {
                GlobalUiMgr.Instance.showEvent(1, "您没有足够的灵石");
            }
        });
        this.list = list;

        var paramSet = new Dictionary<string, string>();
        paramSet["title"] = "邀请高忠诚度弟子的好友或仙侣加入我派";
        paramSet["zizhi"] = "所需灵石";
        paramSet["equip"] = "门派";
        paramSet["renMing"] = "操作";
        // showMgr only checks that the menu key exists, so the value does not matter.
        paramSet["menu"] = "1";
        GlobalUiMgr.Instance.pupilsJs.showMgr(paramSet, list, playSelect);
    }

    /// <summary>
    /// Replaces the list field with the roles looked up by id, in the order of ids.
    /// </summary>
    private void convertToList(List<int> ids)
    {
        list = new List<Role>();
        foreach (var id in ids)
        {
            var l = GlobalDataMgr.Instance.roleIndex[id];
            list.Add(l);
        }
    }

    /// <summary>
    /// sel may be null; no menu key is set, so showMgr hides the menu.
    /// </summary>
    public void showItemUse(selectRole sel = null)
    {
        convertToList(GlobalDataMgr.Instance.gangs[1].pupils);
        var paramSet = new Dictionary<string, string>();
        paramSet["title"] = "选择要赠予的弟子";
        paramSet["zizhi"] = "职位";
        paramSet["equip"] = "装备";
        paramSet["renMing"] = "操作";
        GlobalUiMgr.Instance.pupilsJs.showMgr(paramSet, list, sel);
    }

    public void showNew()
    {
        // Runs reloadData first so the displayed applicants belong to the current batch.
        reloadData();
        // Accepting an applicant assigns it a role id, joins it to gang 1, removes it from newDizi
        // and redraws.
        playSelect = new selectRole((r) =>
        {
            GlobalDataMgr.Instance.setRoleId(r);
            GlobalDataMgr.Instance.gangs[1].join(r);
            GlobalDataMgr.Instance.newDizi.Remove(r);
            showNew();
        });
        // The list is newDizi itself, so showItem's in-place sort also reorders the shared
        // applicant list.
        list = GlobalDataMgr.Instance.newDizi;
        var paramSet = new Dictionary<string, string>();
        paramSet["title"] = "入门审核(每" + GlobalDataMgr.Instance.diziReload + "年更新一批新的申请名单)";
        paramSet["zizhi"] = "总资质";
        paramSet["equip"] = "特性强度";
        paramSet["renMing"] = "操作";
        paramSet["menu"] = "1";
        GlobalUiMgr.Instance.pupilsJs.showMgr(paramSet, list, playSelect);
    }

    private void reloadData()
    {
        // Example: month 50 gives numYear 4; with lastReload 0 and diziReload 3, 4 - 0 >= 3, so a
        // new batch is made.
        var numYear = GlobalDataMgr.Instance.commonInt["month"] / 12;
        var lastReload = GlobalDataMgr.Instance.commonInt["lastReload"];

        var reload = GlobalDataMgr.Instance.diziReload;

        if (numYear - lastReload >= reload)
        {
            // Integer division snaps the stored year to a multiple of diziReload: 4 / 3 * 3 = 3,
            // so the next batch comes at year 6.
            GlobalDataMgr.Instance.commonInt["lastReload"] = numYear / reload * reload;
            GlobalDataMgr.Instance.newDizi = new List<Role>();
            // Each new batch holds exactly four freshly initialised roles and replaces the
            // previous list.
            for (int i = 0; i < 4; i++)
            {
                var item = new Role();
                item.initData();
                GlobalDataMgr.Instance.newDizi.Add(item);
            }
        }

        // The game is saved on every call, even when no new batch was generated.
        GlobalSaveMgr.Instance.SaveGame();
    }

    public void showChild()
    {
        var paramSet = new Dictionary<string, string>();
        transform.Find("menu").gameObject.SetActive(false);
        paramSet["title"] = "弟子子女";
        paramSet["zizhi"] = "总资质";
        paramSet["equip"] = "特性强度";
        paramSet["renMing"] = "灵根";
        paramSet["menu"] = "1";
        list = new List<Role>();
        // Roles listed here are the pupils of gang -1, and no callback is passed.
        foreach (var id in GlobalDataMgr.Instance.gangs[-1].pupils)
        {
            var l = GlobalDataMgr.Instance.roleIndex[id];
            list.Add(l);
        }
        GlobalUiMgr.Instance.pupilsJs.showMgr(paramSet, list, null);
    }

    public void showMgr(Dictionary<string, string> data, List<Role> inputList,selectRole sel)
    {
        playSelect = sel;
        paramSet = data;

        gameObject.SetActive(true);

        // The title, zizhi, equip and renMing keys must all be present in data.
        transform.Find("title").GetComponent<Text>().text = data["title"];
        var nav = transform.Find("nav");
        nav.Find("zizhi").GetComponent<Text>().text = data["zizhi"];
        nav.Find("equip").GetComponent<Text>().text = data["equip"];
        nav.Find("renMing").GetComponent<Text>().text = data["renMing"];

        // Menu visibility depends only on whether the menu key exists.
        if (data.ContainsKey("menu"))
        {
            transform.Find("menu").gameObject.SetActive(true);
        }else
        {
            transform.Find("menu").gameObject.SetActive(false);
        }

        list = inputList;

        showItem();
    }

    /// <summary>
    /// type 0 uses the first layout, types below 10 the second and 10 or more the third.
    /// </summary>
    public void show(int type, selectRole sel = null)
    {
        playSelect = sel;

        var paramSet = new Dictionary<string, string>();
        transform.Find("menu").gameObject.SetActive(false);
        if (type == 0)
        {
            paramSet["title"] = "内门弟子";
            paramSet["zizhi"] = "总资质";
            paramSet["equip"] = "特性强度";
            paramSet["renMing"] = "灵根";
        }
        else if (type < 10)
        {
            paramSet["title"] = "弟子任命";
            paramSet["zizhi"] = "职位";
            paramSet["equip"] = "效率加成";
            paramSet["renMing"] = "操作";
            // The work key carries type so the rows receive it through paramSet.
            paramSet["work"] = type.ToString();
        }
        else
        {
            paramSet["title"] = "选择出战";
            paramSet["zizhi"] = "战力";
            paramSet["equip"] = "状态";
            paramSet["renMing"] = "操作";
        }

        list = new List<Role>();
        foreach (var id in GlobalDataMgr.Instance.gangs[1].pupils)
        {
            var l = GlobalDataMgr.Instance.roleIndex[id];
            // For types 1 to 9, roles whose work is 9 are left out.
            if (type > 0 && type < 10 && l.work == 9) continue;
            list.Add(l);
        }
        sort(list, GlobalSetting.Instance.pupilsSort);

        GlobalUiMgr.Instance.pupilsJs.showMgr(paramSet, list, sel);
    }

    private void showItem()
    {
        var paramSet = this.paramSet;

        var Viewport = transform.Find("scroll").Find("Viewport");
        var Content = Viewport.Find("Content");

        // Every pooled row is hidden first so rows left over from a longer previous list stay
        // invisible.
        for (int i = 0; i < Content.childCount; i++)
        {
            Content.GetChild(i).gameObject.SetActive(false);
        }

        // Sorts the stored list in place with the saved sort index.
        sort(list, GlobalSetting.Instance.pupilsSort);
        // tempRoleList is rebuilt to mirror the rows in display order.
        GlobalDataMgr.Instance.tempRoleList = new List<Role>();

        int j = 0;
        foreach (var l in list)
        {
            GameObject equips;
            if (j < Content.childCount)
            {
                equips = Content.GetChild(j).gameObject;
            }
            else
            {
                // Clones the first child, so Content must already hold at least one row as a
                // template.
                equips = Instantiate(Content.GetChild(0).gameObject);
                equips.transform.SetParent(Content);
                var trans2 = equips.GetComponent<RectTransform>();
                // Scale is reset to 1 after SetParent, since reparenting keeps world scale by
                // default.
                trans2.localScale = new UnityEngine.Vector3(1, 1, 1);
            }
            equips.SetActive(true);

            PupilItem pi = equips.GetComponent<PupilItem>();
            pi.role = l;
            // rank 0 marks an ordinary list row; showRank gives rows ranks from 1.
            pi.rank = 0;
            pi.pupils = this;
            pi.showMgr(paramSet);

            j++;
            GlobalDataMgr.Instance.tempRoleList.Add(l);
        }
    }

    public void chooseSort()
    {
        // Saves the chosen sort index globally, then redraws with the stored list and headers.
        GlobalSetting.Instance.pupilsSort = dropdown.value;
        showItem();
    }

    /// <summary>
    /// Cases 0 to 2 sort descending by negating the comparison, cases 3 and 4 ascending, and any
    /// other type leaves the order unchanged. List.Sort is not stable, so equal keys may swap.
    /// </summary>
    public void sort(List<Role> list, int type)
    {
        switch (type)
        {
            case 0: //总资质
                list.Sort((l, r) => -l.grade.CompareTo(r.grade));
                break;
            case 1://战力
                list.Sort((l, r) => -l.getZhanLi().CompareTo(r.getZhanLi()));
                break;
            case 2://特性强度
                list.Sort((l, r) => -(l.qili + l.wuXing + l.tiZhi + l.xingYun).CompareTo(r.qili + r.wuXing + r.tiZhi + r.xingYun));
                break;
            case 3://寿命
                // Ascending by maxAge - age, so roles with the fewest remaining years come first.
                list.Sort((l, r) => (l.maxAge - l.age).CompareTo(r.maxAge - r.age));
                break;
            case 4://灵根
                // Ascending by lingGen count, so roles with the fewest entries come first.
                list.Sort((l, r) => l.lingGen.Count.CompareTo(r.lingGen.Count));
                break;
        }
    }

    /// <summary>
    /// type 1 ranks individual roles by getZhanLi; any other type ranks gangs by getZhanLi(true).
    /// </summary>
    public void showRank(int type)
    {
        gameObject.SetActive(true);

        var Viewport = transform.Find("scroll").Find("Viewport");
        var Content = Viewport.Find("Content");

        for (int i = 0; i < Content.childCount; i++)
        {
            Content.GetChild(i).gameObject.SetActive(false);
        }

        var nav = transform.Find("nav");

        if (type == 1)
        {
            transform.Find("title").GetComponent<Text>().text = "个人战力前20情况";
            nav.Find("jingjie").GetComponent<Text>().text = "境界";
            nav.Find("work").GetComponent<Text>().text = "门派";
            nav.Find("age").GetComponent<Text>().text = "战力";
            // All roles in roleIndex are ordered by getZhanLi, highest first, and the loop below
            // walks that order.
            var roleDict = (from o in GlobalDataMgr.Instance.roleIndex orderby o.Value.getZhanLi() descending select o).ToDictionary(p => p.Key, o => o.Value);
            GlobalDataMgr.Instance.tempRoleList = new List<Role>();

            int j = 0;
            foreach (var item in roleDict)
            {
                var role = item.Value;
                GameObject equips;
                if (j < Content.childCount)
                {
                    equips = Content.GetChild(j).gameObject;
                }
                else
                {
                    equips = Instantiate(Content.GetChild(0).gameObject);
                }
                equips.SetActive(true);
                // Reused rows are reparented as well as new clones.
                equips.transform.SetParent(Content);
                var pi = equips.GetComponent<PupilItem>();
                pi.role = role;
                // Ranks are 1-based: the first row gets 1.
                pi.rank = j + 1;
                pi.showRank(type);

                j++;
                GlobalDataMgr.Instance.tempRoleList.Add(item.Value);
                // At most 20 roles are drawn.
                if (j >= 20) break;
            }
        }else
        {
            transform.Find("title").GetComponent<Text>().text = "门派情况";
            nav.Find("jingjie").GetComponent<Text>().text = "门派战力";
            nav.Find("work").GetComponent<Text>().text = "人数";
            nav.Find("age").GetComponent<Text>().text = "友好度";

            // Gang 0 and the children's gang -1 are removed after sorting, and at most 8 sects are
            // shown because the loop stops when j goes past 7.
            var gangsDict = (from o in GlobalDataMgr.Instance.gangs orderby o.Value.getZhanLi(true) descending select o).ToDictionary(p => p.Key, o => o.Value);
            gangsDict.Remove(0);
            gangsDict.Remove(-1);

            int j = 0;
            foreach (var item in gangsDict)
            {
                var gang = item.Value;
                GameObject equips;
                if (j < Content.childCount)
                {
                    equips = Content.GetChild(j).gameObject;
                }
                else
                {
                    equips = Instantiate(Content.GetChild(0).gameObject);
                }
                equips.SetActive(true);
                equips.transform.SetParent(Content);
                var pi = equips.GetComponent<PupilItem>();
                pi.gangs = gang;
                // role is set to null on gang rows.
                pi.role = null;
                pi.rank = j + 1;
                pi.pupils = this;
                pi.showRank(type);

                j++;
                if (j > 7) break;
            }
        }
    }
}
