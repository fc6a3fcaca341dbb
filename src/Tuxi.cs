/*
 * Fills a scrolling list of battle records, one row per dictionary in the list, reusing pooled row
 * objects and cloning the first one when more are needed. Each row gets its logId on RelateItem
 * and a win or loss label from "win". showInfo fills the row's two side panels from keys prefixed
 * "p" and "e".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Tuxi : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    public void show(List<Dictionary<string, string>> list)
    {
        this.gameObject.SetActive(true);

        var parent = this.transform.Find("scroll").Find("Viewport");
        var child = parent.Find("Content");
        // All pooled rows are hidden first, so only rows filled by this call stay visible.
        for (int i = 0; i < child.childCount; ++i)
        {
            child.GetChild(i).gameObject.SetActive(false);
        }
        var cnt2 = 0;
        foreach (var item in list)
        {
            GameObject obj = null;
            if (cnt2 < child.childCount)
            {
                obj = child.GetChild(cnt2).gameObject;
            }
            else
            {
                // When the pool runs out the first child is cloned as a template, so Content needs
                // at least one row.
                obj = GameObject.Instantiate(child.GetChild(0).gameObject);
                obj.transform.SetParent(child);
                RectTransform rt = obj.GetComponent<RectTransform>();
                rt.localScale = new Vector3(1f, 1f, 1f);
            }
            obj.SetActive(true);
            var relateItem = obj.GetComponent<RelateItem>();
            // int.Parse throws on a missing or non-numeric logId, which stops the loop with later
            // rows still hidden.
            relateItem.logId = int.Parse(item["logId"]);

            var trans = obj.transform;
            showInfo(trans, "p", item);
            showInfo(trans, "e", item);
            // Only the exact string "1" counts as a win; any other value is shown as a loss.
            if (item["win"] == "1")
            {
                trans.Find("win").GetComponent<Text>().text = "胜";
                trans.Find("win").GetComponent<Text>().color =  Color.yellow;
            }
            else
            {
                trans.Find("win").GetComponent<Text>().text = "败";
                trans.Find("win").GetComponent<Text>().color = Color.red;
            }
            cnt2++;
        }
    }

    private void showInfo(Transform trans, string top,Dictionary<string, string> dic)
    {
        // Keys are prefix plus field: with "p" this reads the child "pinfo" and the keys "pname",
        // "pgrade", "pchp", "pmhp" and "pstatus".
        var transform = trans.Find(top+"info");
        transform.Find("name").GetComponent<Text>().text = dic[top+"name"];
        transform.Find("grade").GetComponent<Text>().text = dic[top + "grade"];
        float hp = float.Parse(dic[top + "chp"]);
        float mhp = float.Parse(dic[top + "mhp"]);
        transform.Find("xueInfo").GetComponent<Text>().text = ""+hp+"/"+mhp;
        // The slider gets the health fraction: 45 of 90 gives 0.5.
        transform.Find("tizhiSlider").GetComponent<Slider>().value = hp / mhp;
        
        // "1" and "2" select the two injury labels; any other value gets the default label in
        // white.
        if (dic[top + "status"] == "1")
        {
            transform.Find("status").GetComponent<Text>().text = "轻伤";
            transform.Find("status").GetComponent<Text>().color = Color.yellow;
        }
        else if (dic[top + "status"] == "2")
        {
            transform.Find("status").GetComponent<Text>().text = "重伤";
            transform.Find("status").GetComponent<Text>().color = Color.red;
        }
        else
        {
            transform.Find("status").GetComponent<Text>().text = "未受伤";
            transform.Find("status").GetComponent<Text>().color = Color.white;
        }

    }
}
