/*
 * Holds the two combatant roles and the battle history logs; init must run before either log list
 * is used, since both start as null.
 */
using System.Collections.Generic;
using UnityEngine;
using Script.Model;
public class GlobalBattleMgr : Singleton<GlobalBattleMgr>
{   
    public Role player;
    public Role enemy;

    public List<List<Dictionary<string,string>>> tuxiHistoryLog;
    public List<BattleHistoryLog> battleHistoryLog;

    public void init(){
        battleHistoryLog = new List<BattleHistoryLog>();
        tuxiHistoryLog = new List<List<Dictionary<string, string>>>();
    }

}
