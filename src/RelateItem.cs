/*
 * Click handlers for one row in a related-information list, each using the public fields set on
 * the row. They open role info, a battle log or a report chosen by fightType, or a skill tip, and
 * they let a role learn or forget the skill named by skillName. Learning costs one item whose key
 * is chosen from the skill's ItemRarity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RelateItem: MonoBehaviour
{
    public Role role;

    public int logId;
    public string fid;
    public string fightType;

    public string skillName;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void showRole()
    {
        if (role == null) return;

        GlobalUiMgr.Instance.infoJs.show(role);
    }

    public void showBattleLog()
    {
        GlobalUiMgr.Instance.battleJs.showBattleLog(logId);
    }

    public void showZhanBao()
    {
        // Does nothing unless both fid and fightType are set; int.Parse below throws if fid is not
        // numeric.
        if (fid == null || fightType == null) return;

        // fightType "1" treats fid as a battle log id; any other value uses it as a key into
        // tuxiHistoryLog.
        if (fightType == "1")
        {
            GlobalUiMgr.Instance.battleJs.showBattleLog(int.Parse(fid));
        }
        else
        {
            var data = GlobalBattleMgr.Instance.tuxiHistoryLog[int.Parse(fid)];
            GlobalUiMgr.Instance.TuxiJs.show(data);
        }
    }

    public void showSkill()
    {
        GlobalUiMgr.Instance.tipJs.showSkill(skillName);
    }

    public string getNeedYuJian()
    {
        string needKey;
        // Rarity 1 and 2 share one item key, 3 and 4 each have their own, and every other value,
        // including 0 or 5 and above, falls to the default.
        switch (GlobalStoreMgr.Instance.preloadSkill[skillName].ItemRarity)
        {
            case 1:case 2: needKey = "练功丹"; break;
            case 3: needKey = "传功丹"; break;
            case 4: needKey = "一品丹"; break;
            default: needKey = "混元丹"; break;
        }
        return needKey;
    }

    public void selectSkill()
    {
        var needKey = getNeedYuJian();

        // Checks run in order: item count, then the six-skill limit, then duplicates, so a role
        // with six skills gets the limit message even for a skill it already has.
        if(GlobalStoreMgr.Instance.getItemNum(1, needKey) < 1)
        {
            GlobalUiMgr.Instance.tipJs.showAlert("您没有足够的 " + needKey, null);
        }
        else if(!(role.skills.Count < 6))
        {
            GlobalUiMgr.Instance.tipJs.showAlert("已经满6个功法了，请遗忘一些", null);
        }else if(role.skills.Contains(skillName))
        {
            GlobalUiMgr.Instance.tipJs.showAlert("已经有这个功法，不需要再学习", null);
        }
        else
        {
            // One item is spent only when all three checks pass.
            GlobalStoreMgr.Instance.removeItem(needKey, 1, 1);
            role.skills.Add(skillName);
        }
    }

    public void deleteSkill()
    {
        GlobalUiMgr.Instance.tipJs.showAlert("确定遗忘功法" + skillName + "？（点击灰色背景取消）", new Tips.selectYes(() => {
            // The skill is removed only inside the confirmation callback.
            role.skills.Remove(skillName);
        }));
    }
}
