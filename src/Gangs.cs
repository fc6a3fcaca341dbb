/*
 * Holds one sect's state, including its pupil ids, master, waiJiao and cached combat power, along
 * with the rules for membership and master changes. Roles are found by id in
 * GlobalDataMgr.roleIndex, and sect 1 gets extra handling as the player's sect. Leadership changes
 * go through xieRen, which clears a role's post and, when that role is master, picks a successor
 * and installs them with xinRen. tempRelate carries the outgoing master's Relate into xinRen.
 * getZhanShi ranks pupils by combat power and is also used to choose successors.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class Gangs
{
    public int id;
    public string name;
    public string comeFrom;

    public int master;

    public int tempRelate;
    public int waiJiao;

    public List<int> pupils;

    public int zhanLi;

    public void changeWaiJiao(int value)
    {
        
        // Only gains are scaled. They get +0.5 when the player sect's comeFrom is "无忧谷" and +0.3
        // when its master has "交际花", then are truncated. For example, +10 with both becomes 18.
        // Losses apply as given, and the result is kept within -100..100.
        if (value > 0) {
            double v = 1;
            if (Singleton<GlobalDataMgr>.Instance.gangs [1].comeFrom == "无忧谷") {
                v += 0.5;
            }

			if(Singleton<GlobalDataMgr>.Instance.roleIndex[Singleton<GlobalDataMgr>.Instance.gangs[1].master].teXing.Contains("交际花")){
				v += 0.3;
			}
            value = (int)(value * v);
        }

        waiJiao += value;
        if (waiJiao > 100)
            waiJiao = 100;
        if (waiJiao < -100)
            waiJiao = -100;
    }

    public Role getMasterRole()
    {
        // 安全机制， 防止门派没有掌门，重新举荐一个，  这种情况理论上不会发生
        if (Singleton<GlobalDataMgr>.Instance.roleIndex.ContainsKey(master))
        {
            return Singleton<GlobalDataMgr>.Instance.roleIndex[master];
        }
        else
        {
			// Picks the strongest pupil. tempRelate is zeroed, so xinRen gives a non-player sect's
			// new master half their own Relate.
			List<Role> rs = getZhanShi(2);
			Role r = rs.FirstOrDefault();
            tempRelate = 0;

            if (r != null)
            {
                xieRen(r);
                xinRen(r);
            }

            return r;
        }
    }

    // 门派战力
    public int getZhanLi(bool reload=true)
    {
        // Passing false returns the cached sum from the last reload without walking the pupils.
        if (reload)
        {
            int v = 0;
            foreach (var item in pupils)
            {
                Role r = Singleton<GlobalDataMgr>.Instance.getRole(item);
                if (r != null)
                {
                    v += r.getZhanLi();
                }
            }
            zhanLi = v;
        }

        return zhanLi;
    }

    // 门派收徒
    public void join(Role r)
    {
        r.SuoShu = id;
        r.work = 0;

        if (id == 1)
        {
            string addText = "【" + r.name + "】 成功加入本门";
            Singleton<GlobalUiMgr>.Instance.showEvent (3, addText);
        }
    }

    public void quit(Role r)
    {
        // Any post the role held is cleared through xieRen. A leaving master is replaced there.
        r.SuoShu = 0;
        // 有可能是掌门离职
        xieRen(r);
    }

    public void renMing(Role r, int work)
    {
        if (work == 9)
        {
            master = r.id;
        }

        r.work = work;
    }


	/// <summary>
	/// Ranks pupils by getZhanLi, highest first, and returns up to range of them whose battleStatus
	/// is at least minStatus. Pupil ids must be unique, because Dictionary.Add throws on a repeated
	/// key.
	/// </summary>
	public List<Role> getZhanShi(int range, float minStatus = 0){
		Dictionary<int, Role> sourceIndex = new Dictionary<int, Role> ();
		foreach (var item in pupils) {
			Role r = Singleton<GlobalDataMgr>.Instance.roleIndex [item];
			sourceIndex.Add (item, r);
		}

		List<Role> retList = new List<Role> ();
		Dictionary<int, Role> index = (from o in sourceIndex
			orderby o.Value.getZhanLi () descending
			select o).ToDictionary (p => p.Key, o => o.Value);

		int i = 0;
		foreach (var item in index) {
			if (i >= range) {
				break;
			}

			if (item.Value.battleStatus < minStatus) {
				continue;
			}
			
			retList.Add (item.Value);
			++i;
		}
		return retList;
	}

    public void xieRen(Role r)
    {
        if (r.work == 9)
        {

            // 先从客串掌门里获取人选 (only the player's sect has one)
            int sr = Singleton<GlobalDataMgr>.Instance.commonInt["work8"];
            Role newMaster = null;
            // The work8 holder takes over only in sect 1. Other sects take the first of their top
            // three pupils who is not the current master.
            if (sr > 0 && id == 1)
            {
                newMaster = Singleton<GlobalDataMgr>.Instance.roleIndex[sr];
            }
            else
            {

				List<Role> src = getZhanShi (3);

                foreach (var item in src)
                {
                    if (master == item.id)
                        continue;
                    else
                    {
                        newMaster = item;
                        break;
                    }
                }
            }


            // Saved before xinRen runs, so a non-player successor's Relate becomes this value plus
            // half their own.
            tempRelate = r.Relate;

            if (newMaster != null)
            {
                // Clears the successor's old post first. For example, a work8 holder resets
                // commonInt["work8"] to 0 before becoming master.
                xieRen(newMaster);
                xinRen(newMaster);

                r.work = 0;
            }
            else
            {
                master = 0;
            }
        }
        else if (r.work > 0)
        {
            // Frees the post slot stored in commonInt under "work" plus the post number.
            Singleton<GlobalDataMgr>.Instance.commonInt["work" + r.work] = 0;
            r.work = 0;
        }
    }

    public void xinRen(Role r)
    {
        // Roles from another sect are ignored, which leaves master and work unchanged.
        if (r.SuoShu != id)
            return;

        r.work = 9;
        master = r.id;
        if (id == 1)
        {
            r.Relate += 100;
        }
        else
        {
            // For example, tempRelate 40 and Relate 30 give 40 + 15 = 55.
            r.Relate = tempRelate + r.Relate / 2;
        }


        string addText = "<" + name + "> 新任掌门 【" + r.name + "】上任";
        Singleton<GlobalUiMgr>.Instance.showEvent(4, addText);
    }
}
