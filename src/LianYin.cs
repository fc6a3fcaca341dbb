/*
 * Drives two pairing screens: the LianYin child pairs a married couple and the BaiShi child pairs
 * a master and pupil. select opens the shared role picker on a list from selectFilter, and its
 * callback fills one of four slots and labels a button with the role's name. jieHun and baishi
 * commit a pair from those slots and then clear them. The expected order is show, two select
 * calls, then a commit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class LianYin : MonoBehaviour
{
    /// <summary>
    /// Each slot stays null until a picker callback fills it, and clear sets it back to null.
    /// </summary>
    private Role boy = null, girl = null;
    private int curType = 0;
    private Role shifu = null, tudi = null;
    void Start()
    {

    }

    void FixedUpdate()
    {

    }

    public void show(int type)
    {
        curType = type;
        gameObject.SetActive(true);
        clear();
        var lianyin = transform.Find("LianYin");
        lianyin.gameObject.SetActive(false);
        var baishi = transform.Find("BaiShi");
        baishi.gameObject.SetActive(false);
        if (type == 1)
        {
            lianyin.gameObject.SetActive(true);
        }
        else if (type == 2)
        {
            baishi.gameObject.SetActive(true);
        }
    }

    private void clear()
    {
        var lianyin = transform.Find("LianYin");
        lianyin.Find("boy").Find("Text").GetComponent<Text>().text = "点击选择";
        lianyin.Find("girl").Find("Text").GetComponent<Text>().text = "点击选择";

        var baishi = transform.Find("BaiShi");
        baishi.Find("boy").Find("Text").GetComponent<Text>().text = "点击选择";
        baishi.Find("girl").Find("Text").GetComponent<Text>().text = "点击选择";

        boy = null;
        girl = null;

        shifu = null;
        tudi = null;
    }
    /// <summary>
    /// type is both the slot and the filter key: 0 girl, 1 boy (matched against gender), 5 master,
    /// 6 pupil. Other values still open the picker, but the callback stores nothing.
    /// </summary>
    public void select(int type)
    {
        var lianyin = transform.Find("LianYin");
        var baoshi = transform.Find("BaiShi");
        Dictionary<string, string> drt = new Dictionary<string, string>();
        drt["title"] = "选择角色";
        drt["zizhi"] = "总资质";
        drt["equip"] = "功法强度";
        drt["renMing"] = "操作";
        var items = selectFilter(type);
        Singleton<GlobalUiMgr>.Instance.pupilsJs.showMgr(drt, items, (Role role) =>
        {
            Singleton<GlobalUiMgr>.Instance.pupilsJs.hide();
            switch (type)
            {
                case 0:
                    girl = role;
                    lianyin.Find("girl").Find("Text").GetComponent<Text>().text = role.name;

                    break;
                case 1:
                    boy = role;
                    lianyin.Find("boy").Find("Text").GetComponent<Text>().text = role.name;
                    break;
                case 5:
                    shifu = role;
                    baoshi.Find("boy").Find("Text").GetComponent<Text>().text = role.name;
                    break;
                case 6:
                    tudi = role;
                    baoshi.Find("girl").Find("Text").GetComponent<Text>().text = role.name;
                    break;
            }
        });
    }

    /// <summary>
    /// Candidates come only from sect 1's pupil ids. Types 0 and 1 keep unmarried roles whose
    /// gender equals type. Type 5 keeps roles with fewer than 3 pupils, other than the chosen
    /// pupil. Type 6 keeps roles without a master, other than the chosen master. Types 2 to 4 and
    /// above 6 give an empty list.
    /// </summary>
    private List<Role> selectFilter(int type)
    {
        List<Role> items = new List<Role>();
        foreach (var srid in Singleton<GlobalDataMgr>.Instance.gangs[1].pupils)
        {
            Role role1 = Singleton<GlobalDataMgr>.Instance.roleIndex[srid];
            if (type <= 1)
            {
                if (role1.spouse > 0) continue;
                if (role1.gender != type) continue;
                items.Add(role1);

            }
            else if (type == 5)
            {
                if (role1.pupils.Count >= 3) continue;
                if (role1 == tudi) continue;
                items.Add(role1);


            }
            else if (type == 6)
            {
                if (role1.master > 0) continue;
                if (role1 == shifu) continue;
                items.Add(role1);
            }
        }
        return items;
    }

    public void jieHun()
    {
        if (boy == null || girl == null) return;
        // The charge of 10000 is checked before any field changes, so a failed charge leaves both
        // roles unmarried and both slots filled.
        if (!Singleton<GlobalDataMgr>.Instance.RedMoney(10000))
        {
            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("你并没有足够灵石为他们举办婚礼");
            return;
        }
        boy.spouse = girl.id;
        girl.spouse = boy.id;
        int ex = 20;
        // Relate clamps to 100, so a role at 90 ends at 100 although the tip reports 20.
        boy.Relate += ex;
        girl.Relate += ex;
        string tip = "完美结缘，两人的忠诚度提升" + ex;
        Singleton<GlobalUiMgr>.Instance.tipJs.showAlert(tip);
        clear();
    }

    public void baishi()
    {
        // This costs nothing. The 3-pupil limit and the no-master rule are applied only by
        // selectFilter at pick time.
        if (shifu == null || tudi == null) return;

        shifu.pupils.Add(tudi.id);
        tudi.master = shifu.id;

        Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("成功拜师");
        clear();
    }
}
