/*
 * Drives a crafting job panel. show toggles the panel; when it opens, show reads the worker count
 * from commonInt[preName+"Fang"] and computes keYong from free people plus that count. Either way,
 * show fills the cost, success-rate and gain text. FixedUpdate redraws every physics step: the
 * counts, the progress of the chosen recipe against maxDan, the dropdown, the appointed role and
 * the slider. SliderChange stores a new count through appoint. dropDownChange stores the recipe
 * index in commonInt[preName+"Type"] when daDianLv allows it. Type 6 reads gains from
 * danyaoPinJie; every other type reads them from fabaoInfo.
 */
using UnityEngine;
using UnityEngine.UI;

public class QiFang : BaseUI
{
    private int type;
    private string preName;
    private int cur = 0;
    private int keYong = 0;

    public int getGailv(int t)
    {
        // Returns a percent: 50 when gangs[1].comeFrom matches the origin string tied to this
        // branch, otherwise 30; type 6 and all other types check different strings.
        if (t == 6)
        {
            if (Singleton<GlobalDataMgr>.Instance.gangs[1].comeFrom == "丹鼎阁")
            {
                return 50;
            }
            else
            {
                return 30;
            }
        }
        else
        {
            if (Singleton<GlobalDataMgr>.Instance.gangs[1].comeFrom == "器宗")
            {
                return 50;
            }
            else
            {
                return 30;
            }
        }
        
    }

    public void renMing()
    {
        Singleton<GlobalUiMgr>.Instance.pupilsJs.show(type,(role)=>
        {
            role.changeWork(type);
        });
    }

    public void SliderChange(float even)
    {
        cur = (int)((float)keYong * even);
        appoint();
    }

    public void show(int type,string name)
    {
        this.type = type;
        this.preName = name;
        // When this call closes the panel, cur and keYong keep their old values, but the labels
        // and gains below are still refreshed.
        this.gameObject.SetActive(!this.gameObject.activeSelf);
        if (this.gameObject.activeSelf)
        {
            cur = Singleton<GlobalDataMgr>.Instance.commonInt[name+"Fang"];
            var commonInt = Singleton<GlobalDataMgr>.Instance.commonInt;
            int freePeople = (commonInt["people"] - commonInt["yaoShan"] - commonInt["lingKuang"] - commonInt["fuMo"] - commonInt["danFang"] - commonInt["qiFang"]);
            // cur is added back because freePeople already subtracts the "danFang" and "qiFang"
            // counts along with the others.
            keYong = freePeople + cur;
            
        }
        var select = this.transform.Find("select");
        if (type == 6)
        {
            select.Find("xiaoHao").GetComponent<Text>().text = "每月消耗 5/人 的灵草";
            select.Find("success").GetComponent<Text>().text = "成功率："+this.getGailv(type)+"%";
        }
        else
        {
            select.Find("xiaoHao").GetComponent<Text>().text = "每月消耗 5/人 的兽丹";
            select.Find("success").GetComponent<Text>().text = "成功率：" + this.getGailv(type) + "%";
        }
        showGain();
    }

    private void FixedUpdate()
    {
        var guding = this.transform.Find("guDing");
        guding.Find("max").GetComponent<Text>().text = this.keYong.ToString();
        guding.Find("min").GetComponent<Text>().text = this.cur.ToString();

        var commonInt = Singleton<GlobalDataMgr>.Instance.commonInt;

        //更新图纸和进度
        var select = this.transform.Find("select");
        // The stored index is zero-based and the dropdown shows it one higher, because
        // dropDownChange never stores option 0.
        int drawType = commonInt[preName + "Type"];
        int max = Singleton<GlobalDataMgr>.Instance.maxDan[drawType];
        // Progress is shown as a fraction of maxDan for the chosen index: 30 of 120 gives 0.25.
        select.Find("ProgressSlider").GetComponent<Slider>().value = (float)commonInt[preName + "Progre"]/ (float)max;
        select.Find("Dropdown").GetComponent<Dropdown>().value = drawType+1;

        //任命弟子
        var renMing = this.transform.Find("renMing");
        int workId = commonInt["work" + type];
        if(workId>0)
        {
            var insRole = Singleton<GlobalDataMgr>.Instance.roleIndex[workId];
            var str = insRole.name;
            renMing.Find("renMing").Find("Text").GetComponent<Text>().text = str;
            renMing.Find("xiaoLv").GetComponent<Text>().text = "效率+ "+insRole.getXiaoLv(type)+"%";
        }
        else
        {
            renMing.Find("renMing").Find("Text").GetComponent<Text>().text = "任命";
            renMing.Find("xiaoLv").GetComponent<Text>().text = "效率 +0%";
        }


        // Skipped when keYong is 0, which would divide by zero.
        if (keYong > 0)
        {
            guding.Find("Slider").GetComponent<Slider>().value = (float)cur / (float)keYong;
        }
    }

    /// <summary>
    /// 分配工作岗位
    /// </summary>
    public void appoint()
    {
        // Only the count is written; keYong is recomputed the next time show opens the panel.
        if (cur > keYong) return;
        Singleton<GlobalDataMgr>.Instance.commonInt[preName + "Fang"] = cur;
    }

    public void dropDownChange(int value)
    {
        // Option 0 is ignored, so picking it leaves the stored recipe unchanged.
        if (value <= 0) return;
        var commonInt = Singleton<GlobalDataMgr>.Instance.commonInt;
        // Option n needs daDianLv of at least n: choosing 3 at level 2 shows an alert and keeps
        // the old recipe.
        if(commonInt["daDianLv"]<value)
        {
            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("请先将大殿等级升到" + value+"级");
            return;
        }
        Singleton<GlobalDataMgr>.Instance.commonInt[preName + "Type"] = (value - 1);
        showGain();
    }

    private void showGain()
    {
        var select = this.transform.Find("select");
        // This local type is the recipe index; this.type decides which table it indexes.
        var type = Singleton<GlobalDataMgr>.Instance.commonInt[preName + "Type"];
        if (this.type == 6)
        {
            var danyaos = Singleton<GlobalDataMgr>.Instance.danyaoPinJie[type];
            
            var str = this.gainInfo(danyaos);
            select.Find("gain").GetComponent<Text>().text = str;
        }
        else
        {
            var fabaos = Singleton<GlobalDataMgr>.Instance.fabaoInfo[type];

            var str = this.gainInfo(fabaos);
            select.Find("gain").GetComponent<Text>().text = str;
        }
    }

    /// <summary>
    /// Each id is looked up in preloadDic and rendered with its rarity through renderString; the
    /// names are joined with commas, so an empty array yields an empty string.
    /// </summary>
    private string gainInfo(string[] into)
    {
        var titles = new System.Collections.Generic.List<string>();

        string str = "";
        foreach (var obj in into)
        {
            
            Item item = Singleton<GlobalStoreMgr>.Instance.preloadDic[obj];
            str = Singleton<GlobalDataMgr>.Instance.renderString(item.name, item.ItemRarity);
            titles.Add(str);
        }
        return string.Join(",", titles);
    }
}
