/*
 * Runs one popup that shows one of four child sections: alert, exception, skill or equip. Each
 * show method sets or clears playSelect and calls clearAll to activate the popup with every
 * section hidden. It then enables and fills only its own section. clickYes runs the stored
 * callback, if any, and then hides the popup. Skill and equipment entries come from GlobalStoreMgr
 * preloads, and title colours come from levelColor by rarity.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tips : MonoBehaviour
{
    /// <summary>
    /// Callback run by clickYes; each show call replaces it, and showSkill and showEquip clear it.
    /// </summary>
    public delegate void selectYes();
    public selectYes playSelect;

    public void showSkill(string name)
    {
        this.playSelect = null;
        clearAll();
        var skill = this.transform.Find("skill");
        skill.gameObject.SetActive(true);

        RoleSkill roleSkill = Singleton<GlobalStoreMgr>.Instance.preloadSkill[name];
        skill.Find("title").GetComponent<Text>().text = roleSkill.getName();
        skill.Find("title").GetComponent<Text>().color = Singleton<GlobalDataMgr>.Instance.levelColor[roleSkill.ItemRarity];
        skill.Find("des").GetComponent<Text>().text = roleSkill.Description;
        skill.Find("release").GetComponent<Text>().text = "释放时间：" + roleSkill.ReleaseTime;
        skill.Find("codown").GetComponent<Text>().text = "冷却时间：" + roleSkill.Cooldown;
        skill.Find("type").GetComponent<Text>().text = "类型：" + roleSkill.type;
        skill.Find("element").GetComponent<Text>().text = "元素：" + roleSkill.Element;
    }
    public void showEquip(string name)
    {
        this.playSelect = null;
        clearAll();
        var equip = this.transform.Find("equip");
        equip.gameObject.SetActive(true);

        // The cast throws InvalidCastException if the preloaded entry for name is not an
        // EquipItem.
        EquipItem equipItem = (EquipItem)Singleton<GlobalStoreMgr>.Instance.preloadDic[name];

        equip.Find("title").GetComponent<Text>().text = equipItem.getName();
        equip.Find("title").GetComponent<Text>().color = Singleton<GlobalDataMgr>.Instance.levelColor[equipItem.ItemRarity];
        equip.Find("des").GetComponent<Text>().text = equipItem.Description;



        var parent = equip.Find("scroll").Find("Viewport");
        var desParent = parent.Find("Content");
        // Every pooled row is hidden first, so rows left over from a longer previous item do not
        // stay visible.
        for (int i = 0; i < desParent.childCount; ++i)
        {
            desParent.GetChild(i).gameObject.SetActive(false);
        }
        var cnt2 = 0;
        foreach (var item in equipItem.createDes())
        {
            GameObject obj = null;
            // Rows are reused in order, and the first row is cloned only when there are more lines
            // than rows; at least one child row must exist as the template.
            if (cnt2 < desParent.childCount)
            {
                obj = desParent.GetChild(cnt2).gameObject;
            }
            else
            {
                obj = GameObject.Instantiate(desParent.GetChild(0).gameObject);
                // SetParent keeps the world transform by default, which can change local scale, so
                // scale is reset to 1.
                obj.transform.SetParent(desParent);
                RectTransform rt = obj.GetComponent<RectTransform>();
                rt.localScale = new Vector3(1f, 1f, 1f);
            }
            obj.SetActive(true);
            obj.GetComponent<Text>().text = item;
            cnt2++;
        }
    }
    private void clearAll()
    {
        this.gameObject.SetActive(true);
        this.transform.Find("alert").gameObject.SetActive(false);
        this.transform.Find("equip").gameObject.SetActive(false);
        this.transform.Find("skill").gameObject.SetActive(false);
        this.transform.Find("exception").gameObject.SetActive(false);
    }

    public void clickYes()
    {
        if (this.playSelect != null)
        {
            // The callback runs before hiding, so a show call made from inside it is hidden again
            // by the next line.
            playSelect();
        }
        this.gameObject.SetActive(false);
    }

    public void showAlert(string info, selectYes sel = null)
    {
        // A null sel leaves clickYes only closing the popup.
        this.playSelect = sel;
        clearAll();
        this.transform.Find("alert").gameObject.SetActive(true);
        this.transform.Find("alert").Find("des").GetComponent<Text>().text = info;
    }

    public void showException(string info, selectYes sel = null)
    {
        this.playSelect = sel;
        clearAll();
        this.transform.Find("exception").gameObject.SetActive(true);
        this.transform.Find("exception").GetComponent<Text>().text = info;
    }
}
