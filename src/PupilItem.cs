/*
 * Fills one row of a pupil or gang list. For pupil lists, the owner sets role (and pupils) and
 * calls showMgr with a settings dictionary whose values decide what the renMing, zizhi and equip
 * cells show. For ranking lists, the owner sets role or gangs plus rank and calls showRank. Clicks
 * go out through operate, which hands role to the Pupils selection callback, and through more,
 * which opens role info or, when there is no role, the gang panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Timers;
using Sirenix.OdinInspector;
using Random = UnityEngine.Random;

public class PupilItem : MonoBehaviour
{
    public Role role;
    private int showType;
    public Pupils pupils;
    public int rank;
    /// <summary>
    /// Settings from showMgr. baseShow reads the keys renMing, zizhi and equip by indexer, and the
    /// efficiency case also reads work.
    /// </summary>
    private Dictionary<string, string> setData;

    public Gangs gangs;
    public void showMgr(Dictionary<string, string> data)
    {
        if (data == null)
        {
            setData = new Dictionary<string, string>();
        }
        else
        {
            setData = data;
        }

        baseShow();
    }



    /// <summary>
    /// role must be set before this runs, because every label reads from it.
    /// </summary>
    private void baseShow()
    {
        gameObject.SetActive(true);
        transform.Find("name").Find("Text").GetComponent<Text>().text = role.name;
        transform.Find("grade").GetComponent<Text>().text = role.getJingJie();
        transform.Find("age").GetComponent<Text>().text = role.age + "/" + role.maxAge;

        // Only the 操作 value shows the renMing button; every other value hides it.
        switch (setData["renMing"])
        {
            case "操作":

                transform.Find("renMing").gameObject.SetActive(true);
                transform.Find("renMing").Find("Text").GetComponent<Text>().text = "选择";
                break;

            case "灵根":
                transform.Find("renMing").gameObject.SetActive(false);
                string[] type = new string[5] { "单灵根", "双灵根", "三灵根", "四灵根", "五灵根" };
                // The index is the root count minus one, so lingGen must hold 1 to 5 entries: 1
                // picks the first label and 5 the last.
                transform.Find("linggen").GetComponent<Text>().text = type[role.lingGen.Count - 1];
                break;
            default:
                transform.Find("renMing").gameObject.SetActive(false);
                break;

        }




        var zizhi = transform.Find("zizhi").GetComponent<Text>();
        this.setText(zizhi, role, setData["zizhi"]);


        var equip = transform.Find("equip").GetComponent<Text>();
        this.setText(equip, role, setData["equip"]);

    }


    /// <summary>
    /// Both call sites pass the role field as r, so the cases that read role and those that read r
    /// see the same object. A type with no matching case leaves the text unchanged and white.
    /// </summary>
    private void setText(Text equipTxt, Role r, string type)
    {

        // Resets the color first, so a reused row does not keep a rarity color from an earlier
        // equipment display.
        equipTxt.color = Color.white;
        switch (type)
        {
            case "职位":
                equipTxt.text = role.getWork();
                break;
            case "战力":
                equipTxt.text = role.getZhanLi().ToString();
                break;
            case "所需灵石":
                equipTxt.text = pupils.getInviteValue(role).ToString();
                break;
            case "总资质":
                equipTxt.text = (role.qili + role.wuXing + role.tiZhi + role.xingYun) + "";
                break;
            case "装备":
                if (r.equip != null)
                {
                    equipTxt.text = r.equip;
                    var item = Singleton<GlobalStoreMgr>.Instance.preloadDic[r.equip];
                    equipTxt.color = Singleton<GlobalDataMgr>.Instance.levelColor[item.ItemRarity];
                }
                else
                {
                    equipTxt.text = "无";
                }

                break;

            case "效率加成":
                // Needs a work entry in setData that int.Parse accepts.
                equipTxt.text = role.getXiaoLv(int.Parse(setData["work"])) + "%";
                break;

            case "状态":
                equipTxt.text = (role.battleStatus * 100).ToString("0.0") + "%";
                break;

            case "门派":
                equipTxt.text = Singleton<GlobalDataMgr>.Instance.gangs[role.SuoShu].name;
                break;
            case "功法强度":

                // Sums the squares of the skill rarities, so higher rarities dominate: rarities 2
                // and 3 give 4 + 9 = 13.
                int gong = 0;
                foreach (string g in r.skills)
                {
                    int level = Singleton<GlobalStoreMgr>.Instance.preloadSkill[g].ItemRarity;
                    
                    gong += level * level;
                    
                }
                equipTxt.text = gong.ToString();

                break;
            case "特性强度":

                // Uses the same squared-rarity sum as for skills, but over the trait list.
                int te = 0;


                foreach (string g in r.teXing)
                {
                    int level = Singleton<GlobalStoreMgr>.Instance.preloadFeature[g].ItemRarity;
                    te += level * level;
                }
                equipTxt.text = te.ToString();

                break;
        }
    }

    public void operate()
    {
        // Does nothing unless a selection callback has been registered on pupils.
        if (pupils != null && pupils.playSelect != null)
        {
            pupils.playSelect(role);
        }
    }

    public void more()
    {
        // A set role takes precedence over gangs.
        if(role != null)
        {
            Singleton<GlobalUiMgr>.Instance.infoJs.show(role);
        }else if(gangs != null)
        {
            Singleton<GlobalUiMgr>.Instance.menpaiJs.show(gangs);
        }
    }

    public void showRank(int type)
    {

        transform.Find("rank").gameObject.SetActive(true);
        transform.Find("rank").GetComponent<Text>().text = rank.ToString();

        // Type 1 renders role as a pupil ranking row. Any other type renders gangs, so the
        // matching field must be set.
        if (type == 1)
        {
            Role r = this.role;
            transform.Find("name").Find("Text").GetComponent<Text>().text = r.name;
            transform.Find("action").GetComponent<Text>().text = Singleton<GlobalDataMgr>.Instance.gangs[r.SuoShu].name;
            transform.Find("grade").GetComponent<Text>().text = r.getJingJie();
            transform.Find("equip").GetComponent<Text>().text = r.getZhanLi().ToString();
            transform.Find("renMing").gameObject.SetActive(false);
        } else
        {
            Gangs g = this.gangs;
            transform.Find("name").Find("Text").GetComponent<Text>().text = g.name;
            transform.Find("action").GetComponent<Text>().text = g.pupils.Count + "";
            transform.Find("grade").GetComponent<Text>().text = g.getZhanLi(false) + "";
            // Gang id 1 shows a fixed label instead of its waiJiao value.
            if (g.id == 1)
            {
                transform.Find("equip").GetComponent<Text>().text =  "本门"  ;
            } else
            {
                transform.Find("equip").GetComponent<Text>().text = g.waiJiao + "";
            }
            
            transform.Find("renMing").gameObject.SetActive(false);
        }
    }
}
