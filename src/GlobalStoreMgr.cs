/*
 * Keeps the player's inventory as three name-to-count dictionaries chosen by a numeric type code:
 * 1 for consumables, 2 for equipment and 3 for other items. loadResources fills lookup tables from
 * a Preload asset so that other code can find items, features, states, skills and bosses by name
 * or id. It must run once, before GlobalDataMgr.initData reads preloadBoss. initSelf creates empty
 * inventories for a new game, and GlobalSaveMgr swaps in saved ones.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Script.Scene;

public class GlobalStoreMgr : Singleton<GlobalStoreMgr>
{
    public Dictionary<string, int> ItemList;
    public Dictionary<string, int> equipList;
    public Dictionary<string, int> consumableList;

    public Dictionary<string,Item> preloadDic = new Dictionary<string, Item>();
    public Dictionary<string,FeatureBase> preloadFeature = new Dictionary<string, FeatureBase>();
    public Dictionary<string, BattleState> preloadState = new Dictionary<string, BattleState>();
    public Dictionary<string, RoleSkill> preloadSkill = new Dictionary<string, RoleSkill>();
    public Dictionary<int, Boss> preloadBoss = new Dictionary<int, Boss>();
    public void initSelf(){
        ItemList = new Dictionary<string, int>();
        equipList = new Dictionary<string, int>();
        consumableList = new Dictionary<string, int>();
    }

    /// <summary>
    /// Needs GlobalUiMgr.StorehouseJs to be assigned, since the loaded Preload asset is stored on
    /// it. Each entry is added with Add, so two assets sharing a name (or two bosses sharing a
    /// bossId) throw, as does a second call.
    /// </summary>
    public void loadResources(){
        //加载静态数据类
        GlobalUiMgr.Instance.StorehouseJs.preloadScript = Resources.Load<Preload>("Scriptable/Inventory/preload");
        foreach(Item i in GlobalUiMgr.Instance.StorehouseJs.preloadScript.preloadList){
            preloadDic.Add(i.name,i);
        }

        foreach(FeatureBase i in GlobalUiMgr.Instance.StorehouseJs.preloadScript.preloadFeature){
            preloadFeature.Add(i.name,i);
        }
        foreach(BattleState i in GlobalUiMgr.Instance.StorehouseJs.preloadScript.preloadState){
            preloadState.Add(i.name, i);
        }
        foreach(RoleSkill i in GlobalUiMgr.Instance.StorehouseJs.preloadScript.preloadSkill){
            preloadSkill.Add(i.Name, i);
        }
         foreach(Boss i in GlobalUiMgr.Instance.StorehouseJs.preloadScript.preloadBoss){
            preloadBoss.Add(i.bossId, i);
        }
    }

    /// <summary>
    /// Scans the project folder Assets/Resources/path on disk and appends each asset found to the
    /// matching list of the Preload asset, which loadResources later indexes. Type 3 loads
    /// features, 4 battle states, 5 skills and 6 bosses built from RoleData; any other code loads
    /// plain items.
    /// </summary>
    private void loadWithPath(string path, int type){
        string realPath = "Assets/Resources/"+path;
        if(Directory.Exists(realPath)){
            DirectoryInfo direction = new DirectoryInfo(realPath);
            FileInfo[] files=direction.GetFiles("*",SearchOption.AllDirectories);
            var fileArr = new List<string>();
            for(int i =0;i<files.Length;i++){
                // Each file is reduced to the text before its first dot, so "x.asset" and
                // "x.asset.meta" both become "x" and are loaded once; path is joined to that name
                // directly, so it needs its trailing slash.
                string[] name =files[i].Name.Split(new string[]{"."},System.StringSplitOptions.None);
                if(fileArr.Contains(name[0])){
                    
                }else{
                    fileArr.Add(name[0]);
                    if(type == 3){
                        FeatureBase feature = Resources.Load<FeatureBase>(path+name[0]);
                        GlobalUiMgr.Instance.StorehouseJs.preloadScript.preloadFeature.Add(feature);
                    }else if(type == 4){
                        BattleState state = Resources.Load<BattleState>(path+name[0]);
                        GlobalUiMgr.Instance.StorehouseJs.preloadScript.preloadState.Add(state);
                    }else if(type == 5){
                        RoleSkill sk = Resources.Load<RoleSkill>(path+name[0]);
                        GlobalUiMgr.Instance.StorehouseJs.preloadScript.preloadSkill.Add(sk);
                    }else if(type == 6){
                        RoleData data = Resources.Load<RoleData>(path+name[0]);
                        Boss boss = new Boss();
                        boss.load(data);
                        GlobalUiMgr.Instance.StorehouseJs.preloadScript.preloadBoss.Add(boss);
                    }else {
                        Item item = Resources.Load<Item>(path+name[0]);
                        GlobalUiMgr.Instance.StorehouseJs.preloadScript.preloadList.Add(item);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds to an existing count or creates the entry; for type codes other than 1, 2 and 3,
    /// getItemType returns null and this throws.
    /// </summary>
    public void AddItem(string name,int type,int amount = 1){
        Dictionary<string, int> hashMap = getItemType(type);
        if(hashMap.ContainsKey(name)){
            hashMap[name] += amount;
        }else{
            hashMap.Add(name, amount);
        }
    }

    /// <summary>
    /// Chooses the inventory from the item's Type and keys the entry by item.Name.
    /// </summary>
    public void AddItem(Item item,int amount = 1){
        int type=0;
        if(item.Type == ItemTypes.Consumable){
            type = 1;
        }else if(item.Type == ItemTypes.Equip){
            type = 2;
        }else{
            type = 3;
        }
        AddItem(item.Name,type,amount);
    }

    public int getItemNum(int type,string name){
        Dictionary<string, int> hashMap = getItemType(type);
        if(hashMap.ContainsKey(name))
            return hashMap[name];
        else return 0;
    }
    public Dictionary<string,int> getItemType(int type){
        Dictionary<string, int> hashMap = null;
        switch (type)
        {
            case 1:
                hashMap = consumableList;
                break;
            case 2:
                hashMap = equipList;
                break;
            case 3:
                hashMap = ItemList;
                break;
        }
        return hashMap;
    }

    /// <summary>
    /// Subtracts value while the count stays above it and otherwise removes the entry: with 3 held,
    /// removing 1 leaves 2; with 1 or 2 held, removing 2 deletes the key. Removing an item that is
    /// not held throws from the indexer.
    /// </summary>
    public void removeItem(string item,int type,int value=1){
        Dictionary<string, int> hashMap = getItemType(type);
        if(item==null)return;
        if(hashMap[item]>value)hashMap[item] -= value;
        else{
            getItemType(type).Remove(item);
        }
    }

    /// <summary>
    /// Time resumes before the null check, so it restarts even when no adItem is pending.
    /// </summary>
    public void adCallback(){
        GlobalUiMgr.Instance.changeTimeStatus(1);
        if(adItem==null)return;
        // Only an exact EquipItem type goes to equipment; any other type, including subclasses of
        // EquipItem, goes to consumables. One copy is then taken out of the general list (type 3).
        if(typeof(EquipItem) == adItem.GetType()){
            AddItem(adItem.name,2,1);
        }else{
            AddItem(adItem.name,1,1);
        }
        removeItem(adItem.name,3,1);
        GlobalUiMgr.Instance.StorehouseJs.show(3);
        string info = "获得"+adItem.name+"，已放入仓库";
        GlobalUiMgr.Instance.showEvent(3,info);
        adItem = null;
    }

    public Item adItem;
}
