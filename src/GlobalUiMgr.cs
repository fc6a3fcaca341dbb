/*
 * Holds references to the scene's UI controllers and sends colored status messages and the
 * world-time pause toggle through the main screen. PlatformMgr declares a native function that is
 * bound at link time.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using Script.Scene;
using UnityEngine.UI;

public class GlobalUiMgr : Singleton<GlobalUiMgr>
{
    public List<string> infoList = new List<string>();
    public Welcome welcomeJs;
    public Tuxi TuxiJs;
    public LianYin lianYinJs;
    public Pupils rankJs;
    public Pupils pupilsJs;
    public RoleInfo infoJs;
    public Build buildJs;
    public Transform infoContent;
    public Tips tipJs;
    public Menpai menpaiJs;
    public main mainJs;
    public BattleSystemQuick battleJs;
    public StorehouseManager StorehouseJs;
    /// <summary>
    /// lv 0 to 4 picks white, yellow, red, lime or cyan; any other lv sends the text without a
    /// color tag. mainJs must be assigned.
    /// </summary>
    public void showEvent(int lv,string info,bool reload = false){
        switch(lv){
            case 0:
                info ="<color=white>"+info+"</color>";
                break;
            case 1:
                info ="<color=yellow>"+info+"</color>";
                break;
            case 2:
                info ="<color=red>"+info+"</color>";
                break;
            case 3:
                info ="<color=lime>"+info+"</color>";
                break;
            case 4:
                info ="<color=cyan>"+info+"</color>";
                break;
        }
        mainJs.showMessage(info);
    }

    /// <summary>
    /// run 1 starts time, any other non-negative value stops it, and a negative value (the default
    /// -1) flips the current state. The button label is reached by the path
    /// BasePanel/Resources/timeBtn/Text under mainJs, so renaming those objects breaks this method.
    /// </summary>
    public void changeTimeStatus(int run = -1){
         if(run >= 0){
            if(run == 1){
                GlobalDataMgr.Instance.stopTime = false;
            }else{
                GlobalDataMgr.Instance.stopTime = true;
            }
        }else{
            GlobalDataMgr.Instance.stopTime = !GlobalDataMgr.Instance.stopTime;
        }
        if(GlobalDataMgr.Instance.stopTime){
            string info = "世界时间停止转动";
            showEvent(4,info,true);
            Transform baseT = mainJs.transform.Find("BasePanel");
            baseT.Find("Resources").Find("timeBtn").Find("Text").GetComponent<Text>().text = "开始";
        }else{
            string info = "世界时间开始转动";
            showEvent(4,info);
            Transform baseT = mainJs.transform.Find("BasePanel");
            baseT.Find("Resources").Find("timeBtn").Find("Text").GetComponent<Text>().text = "暂停";
        }
    }

    public string TestLog = "";
}

public class PlatformMgr{
    /// <summary>
    /// "__Internal" binds to native code linked statically into the player, as used on iOS and
    /// WebGL.
    /// </summary>
    [DllImport("__Internal")]
    public static extern void getRealPath();
}
