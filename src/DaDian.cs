/*
 * Toggles a hall panel whose data all lives in Singleton<GlobalDataMgr>.Instance. show flips
 * visibility and redraws through reloadSelf only when the panel ends up open. reloadSelf draws
 * three things from commonInt and gangs[1]: the upgrade cost, the master's name and the role
 * stored under "work8". upBuild spends "lingShi" to raise "daDianLv" by one, up to 10, but does
 * not redraw the panel. renMing and showZhangMen hand off to the shared pupil and info panels.
 */
using UnityEngine;
using UnityEngine.UI;

public class DaDian : BaseUI
{
    public void show()
    {
        // A second call hides the panel, and that call skips the redraw.
        gameObject.SetActive(!gameObject.activeSelf);
        if (gameObject.activeSelf)
        {
            reloadSelf();
        }
    }
    public void showZhangMen()
    {
        var gangs = Singleton<GlobalDataMgr>.Instance.gangs;
        var roleIndex = Singleton<GlobalDataMgr>.Instance.roleIndex;

        // gangs[1].master is used as the key into roleIndex to get the master's Role.
        Role role = roleIndex[gangs[1].master];
        Singleton<GlobalUiMgr>.Instance.infoJs.show(role);
    }

    public void renMing()
    {
        // This 8 is also the suffix of the "work8" key that reloadSelf reads back to show the
        // holder.
        var type = 8;
        Singleton<GlobalUiMgr>.Instance.pupilsJs.show(type, (role) =>
        {
            role.changeWork(type);
        });
    }

    public void upBuild()
    {
        var ins = Singleton<GlobalDataMgr>.Instance;
        var commonInt = ins.commonInt;
        // Level 10 is the cap; reloadSelf hides the upgrade button at the same bound.
        if (commonInt["daDianLv"] >= 10) return;

        // Cost grows with the square of the current level: at level 3 it is 3*3*10000 = 90000.
        var needLingShi = commonInt["daDianLv"] * commonInt["daDianLv"] * 10000;
        // The upgrade is refused without charging when the balance would go negative; an exact
        // balance is allowed.
        if(commonInt["lingShi"] - needLingShi<0) return;
        commonInt["lingShi"] -= needLingShi;
        commonInt["daDianLv"] += 1;
        // Capacity is recomputed from the new level rather than incremented, so level 4 gives 400.
        commonInt["people"] = commonInt["daDianLv"] * 100;
    }

    public void reloadSelf()
    {
        var ins = Singleton<GlobalDataMgr>.Instance;
        var commonInt = ins.commonInt;
        var transform = base.transform.Find("Zhangmen");
        var upGrade = transform.Find("up");

        if (commonInt["daDianLv"] < 10)
        {
            upGrade.gameObject.SetActive(true);
            var need = upGrade.Find("need");
            // Same formula as upBuild, so the cost shown matches what will be charged.
            need.GetComponent<Text>().text="升级消耗：" + commonInt["daDianLv"] * commonInt["daDianLv"] * 10000+"灵石";
        }
        else
        {
            upGrade.gameObject.SetActive(false);

        }

        var zhangMen = transform.Find("zhangMen");
        // With ?. a null master role passes null to the label instead of throwing.
        zhangMen.Find("Text").GetComponent<Text>().text = ins.gangs[1].getMasterRole()?.name;

        var jiCheng = transform.Find("jiCheng");
        var jiChengId = Singleton<GlobalDataMgr>.Instance.commonInt["work8"];
        // A value of 0 or less means the slot is unset, so roleIndex is not queried.
        if (jiChengId > 0)
        {
            jiCheng.Find("Text").GetComponent<Text>().text = ins.roleIndex[jiChengId].name;
        }
        else
        {
            jiCheng.Find("Text").GetComponent<Text>().text = "未设置";
        }
    }
}
