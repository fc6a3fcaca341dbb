/*
 * Assigns people to one job whose count is stored in commonInt under the key passed to show. show
 * stores the job type and key. It forces the panel open and computes keYong, the ceiling for this
 * job, from unassigned people plus those already on the job. It then syncs the slider. clickAdd
 * and SliderChange change cur and go through appoint, which writes cur back and calls show again
 * so the ceiling and slider follow the new value. FixedUpdate redraws counts, the appointed role
 * and the monthly output every physics step, using getChanLiang and, when a role holds
 * "work"+type, that role's own getChanLiang.
 */
using UnityEngine;
using UnityEngine.UI;

public class FuMo : BaseUI
{

    /// <summary>
    /// cur is the count on this job; keYong is cur plus free people, the upper bound for cur.
    /// </summary>
    int cur = 0;
    int keYong = 0;


    private int type;
    private string typeName;
 

    public void clickAdd(int num)
    {
        cur += num;
        // Clamped to [0, keYong], so a step past either end stops at the bound.
        if (cur < 0) cur = 0;
        if (cur > keYong) cur = keYong;
        appoint();
    }
    public void SliderChange(float even)
    {
        // The 0..1 slider value is scaled and truncated: with keYong 7, a value of 0.5 gives cur
        // 3.
        cur = (int)((float)keYong * even);
        appoint();
    }

    public void renMing()
    {
        Singleton<GlobalUiMgr>.Instance.pupilsJs.show(type, (role) =>
        {
            role.changeWork(type);
        });
    }

    public void show(int type, string name)
    {
        this.type = type;
        this.typeName = name;
        var guding = this.transform.Find("guDing");
        switch (type)
        {
            case 3:
                guding.Find("dizi").GetComponent<Text>().text = "采矿弟子";
                break;
            case 4:
                guding.Find("dizi").GetComponent<Text>().text = "种植弟子";
                break;
            case 5:
                guding.Find("dizi").GetComponent<Text>().text = "伏魔弟子";
                break;
        }
        var commonInt = Singleton<GlobalDataMgr>.Instance.commonInt;
        this.gameObject.SetActive(true);
        cur = Singleton<GlobalDataMgr>.Instance.commonInt[name];
        // Free people are the total minus all five job counts, this job included, so cur is added
        // back: 100 people, 60 assigned with 20 here, gives keYong 40 + 20 = 60.
        int freePeople = (commonInt["people"] - commonInt["yaoShan"] - commonInt["lingKuang"] - commonInt["fuMo"] - commonInt["danFang"] - commonInt["qiFang"]);
        keYong = freePeople + cur;
        // Skipped when keYong is 0, which would divide by zero.
        if (keYong > 0)
        {
            guding.Find("Slider").GetComponent<Slider>().value = (float)cur / (float)keYong;
        }
    }

    private void FixedUpdate()
    {
        var guding = this.transform.Find("guDing");
        guding.Find("max").GetComponent<Text>().text = keYong.ToString();
        guding.Find("min").GetComponent<Text>().text = this.cur.ToString();

        var commonInt = Singleton<GlobalDataMgr>.Instance.commonInt;

        int workId = commonInt["work" + type];

        var renMing = this.transform.Find("renMing");
        // Indexed by type - 3, so only types 3, 4 and 5 map to a resource label.
        string[] arr = new string[] { "灵石", "草药", "兽丹" };
        if (workId > 0)
        {
            var insRole = Singleton<GlobalDataMgr>.Instance.roleIndex[workId];
            
            var str = insRole.name;
            renMing.Find("renMing").Find("Text").GetComponent<Text>().text = str;
            renMing.Find("xiaoLv").GetComponent<Text>().text = "效率+ " + insRole.getXiaoLv(type) + "%";

            var chanliang = insRole.getChanLiang(type, getChanLiang(type, typeName));
            guding.Find("chanliang").GetComponent<Text>().text = arr[type - 3] + "产量：+" + chanliang + "/月";
        }
        else
        {
            renMing.Find("renMing").Find("Text").GetComponent<Text>().text = "任命";
            renMing.Find("xiaoLv").GetComponent<Text>().text = "效率 +0%";
            guding.Find("chanliang").GetComponent<Text>().text = arr[type - 3] + "产量：+" +  getChanLiang(type, typeName) + "/月";
        }
        
    }

    public int getChanLiang(int t, string name)
    {
        var cnt = Singleton<GlobalDataMgr>.Instance.commonInt[name];

        // Only type 4 gets the 1.3 multiplier, and only for the matching origin; the cast
        // truncates, so 10 becomes 13 and 7 becomes 9.
        if (t == 4 && Singleton<GlobalDataMgr>.Instance.gangs[1].comeFrom == "丹鼎阁")
        {
            cnt = (int)(cnt * 1.3);
        }
        return cnt;
    }


    /// <summary>
    /// 分配工作岗位
    /// </summary>
    public void appoint()
    {
        // After writing, show recomputes keYong and the slider from the stored count and keeps the
        // panel active.
        if (cur > keYong) return;
        Singleton<GlobalDataMgr>.Instance.commonInt[typeName] = cur;
        show(type, typeName);
    }

}
