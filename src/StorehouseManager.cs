/*
 * Runs the item window in several modes set by show. Types 1 and 2 list inventory under the yao
 * and equip tabs for gifting. Type 3 is a market whose stock is redrawn every storeReload years.
 * Type 99 shows a single role's equipped item. RefreshItem fills reused rows from a name-to-count
 * dictionary, chooseItem fills the detail pane for a clicked row, and useItem acts on that
 * selection.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class StorehouseManager : BaseUI
{
	public Preload preloadScript;
    public GameObject itemList;
    public ItemRow itemRowPrefab;
    /// <summary>
    /// Cached by show and read by clearSelect and chooseItem, so those throw until show has run
    /// once.
    /// </summary>
    Transform DetailPannel;
    /// <summary>
    /// 1 and 2 pick the tabs and 3 the market; with 99 RefreshItem needs an explicit dictionary and
    /// useItem does nothing.
    /// </summary>
    int useType = 1;
    public Text itemDes,itemName;
    /// <summary>
    /// Null after clearSelect or a finished gift, which makes useItem return early.
    /// </summary>
    Item choosedItem;
    /// <summary>
    /// r is read only for type 99, where it must be non-null; its equip name becomes the single
    /// entry with count 1.
    /// </summary>
    public void show(int type ,Role r =null){
        useType = type;
        var Pannel = transform.Find("TabPannel");
        var DetailPannel = transform.Find("DetailPannel");
        this.DetailPannel = DetailPannel;
        var buyBTn = DetailPannel.Find("buy");
        // Default tip, replaced only in market mode, where the tip embeds the refresh interval in
        // years.
        DetailPannel.Find("tips").GetComponent<Text>().text = "小提示：赠予装备或丹药，都能增加忠诚度";
        if(type ==3)
        {
            Pannel.Find("yao").gameObject.SetActive(false);
            Pannel.Find("equip").gameObject.SetActive(false);
            Pannel.Find("store").gameObject.SetActive(true);
            buyBTn.gameObject.SetActive(true);
            buyBTn.Find("Text").GetComponent<Text>().text = "  免费获得";
            buyBTn.Find("Image").gameObject.SetActive(true);
            DetailPannel.Find("tips").GetComponent<Text>().text = "小提示：仙市每"+Singleton<GlobalDataMgr>.Instance.storeReload+"年刷新一次，刷新时信息栏会通知";
            RefreshItem();
        }else if(type ==99)
        {
            Pannel.Find("yao").gameObject.SetActive(false);
            Pannel.Find("equip").gameObject.SetActive(false);
            Pannel.Find("store").gameObject.SetActive(false);
            // The equipment view is read-only: it has no tabs and no action button, and the passed
            // dictionary bypasses the store lookup in RefreshItem.
            buyBTn.gameObject.SetActive(false);
            var dics = new Dictionary<string, int>();
            dics.Add(r.equip, 1);
            RefreshItem(dics);
        }else{
            Pannel.Find("yao").gameObject.SetActive(true);
            Pannel.Find("equip").gameObject.SetActive(true);
            Pannel.Find("store").gameObject.SetActive(false);
            // A non-interactable tab marks the current one, as changeType does; this branch always
            // marks yao.
            Pannel.Find("yao").GetComponent<Button>().interactable = false;
            Pannel.Find("equip").GetComponent<Button>().interactable = true;
            buyBTn.gameObject.SetActive(true);
            buyBTn.Find("Text").GetComponent<Text>().text = "赠予";
            buyBTn.Find("Image").gameObject.SetActive(false);
            RefreshItem();
        }
        

        gameObject.SetActive(true);
    }
    
    public void changeType(int type)
    {
        var Pannel = transform.Find("TabPannel");
        Pannel.Find("yao").GetComponent<Button>().interactable = true;
        Pannel.Find("equip").GetComponent<Button>().interactable = true;
        // Both tabs were re-enabled above, so only the new type's tab ends up disabled; other
        // types leave both clickable.
        if(type == 1)
        {
            Pannel.Find("yao").GetComponent<Button>().interactable = false;
        }
        else if(type == 2)
        {
            Pannel.Find("equip").GetComponent<Button>().interactable = false;
        }
        useType = type;
        RefreshItem();
    }
    
    public void RefreshItem(Dictionary<string, int> dics = null){
		// Every row is hidden first, so rows the loop below does not reach stay hidden.
		foreach(Transform child in itemList.transform){
			child.gameObject.SetActive(false);
		}
        // In market mode the stock may be regenerated before it is read below.
        if(useType == 3){
            loadStore();
        }
       

        if(dics ==null) dics  =Singleton<GlobalStoreMgr>.Instance.getItemType(useType);

        var a = 0;
        // Clearing the selection here keeps the detail pane from describing a row that may no
        // longer be listed.
        clearSelect();
        var parent = transform.Find("ItemList").Find("Panel").Find("List");
        foreach(var v in dics)
        {
            // Each key must exist in preloadDic, otherwise the lookup throws KeyNotFoundException.
            var item = Singleton<GlobalStoreMgr>.Instance.preloadDic[v.Key];
			Transform row;
			// Rows are taken by index instead of being instantiated, so GetChild throws if there
			// are fewer child rows than entries.
			row= parent.GetChild(a);

			row.gameObject.SetActive(true);

            var itemRow = row.GetComponent<ItemRow>();
            itemRow.gameObject.transform.SetParent(itemList.transform);
			itemRow.item = item;
			itemRow.itemName.text = item.Name;
			// levelColor is indexed by rarity, so it needs an entry for every rarity used.
			itemRow.itemName.color = Singleton<GlobalDataMgr>.Instance.levelColor[item.ItemRarity];
			itemRow.num.text = v.Value.ToString();
			a++;
		}
    }

    void clearSelect( ){
        choosedItem = null;
        itemDes.text = "";
        itemName.text =  "";
        var scrollPannel = DetailPannel.Find("scroll");
        scrollPannel.gameObject.SetActive(false);
    }

    void loadStore(){
		// Dividing month by 12 gives whole years, so month 150 becomes 12; lastStoreReload and
		// storeReload are compared in that unit.
		int elapse = Singleton<GlobalDataMgr>.Instance.commonInt["month"]/12;

        int lastUpdate = Singleton<GlobalDataMgr>.Instance.commonInt["lastStoreReload"];
        int reload = Singleton<GlobalDataMgr>.Instance.storeReload;
        // Example: with reload 5, last 5 and elapse 12, the gap is 7, which is at least 5.
        // lastStoreReload then becomes 12/5*5 = 10, the latest multiple of reload, so refreshes
        // stay on fixed boundaries.
        if (elapse - lastUpdate>=reload)
        {
            Singleton<GlobalDataMgr>.Instance.commonInt["lastStoreReload"] = elapse/reload*reload;
            // The old stock is discarded entirely, including items not yet taken.
            Singleton<GlobalStoreMgr>.Instance.ItemList = new Dictionary<string, int>();
            var storeInfo = Singleton<GlobalDataMgr>.Instance.xianShiInfo;
            // Rounded centuries pick the pool: years 0–49 use pool 0, 50–149 pool 1, 150–249 pool
            // 2, and 250 and later pool 3.
            var index = (elapse+50)/100;
            if(index >3) index = 3;
            var choosable = new List<string>();
            foreach(var v in storeInfo[index])
            {
                choosable.Add(v);
            }
            // Each pick is removed from the copy, so the three names drawn differ; a pool with
            // fewer than three names makes the index go out of range.
            for (int i = 0; i < 3; i++)
            {
                var random = UnityEngine.Random.Range(0, choosable.Count);
                var name = choosable[random];
                Singleton<GlobalStoreMgr>.Instance.ItemList.Add(choosable[random],1);
                choosable.Remove(name);
                Debug.Log(choosable.Count);
            }
        }
        // The save runs on every market refresh, whether the stock changed or not.
        Singleton<GlobalSaveMgr>.Instance.SaveGame();
        
    }

    /// <summary>
    /// Only items whose exact runtime type is EquipItem get the stat list; subclasses fail the
    /// GetType check.
    /// </summary>
    public void chooseItem(Item item){
        itemDes.text = item.Description;
        itemName.text = item.getName();
        itemName.color = Singleton<GlobalDataMgr>.Instance.levelColor[item.ItemRarity];
        choosedItem = item;
        var scrollPannel = DetailPannel.Find("scroll");
        if(item.GetType() == typeof(EquipItem )){
            var ei = (EquipItem)item;
            scrollPannel.gameObject.SetActive(true);
            var viewPort = scrollPannel.Find("Viewport");
            var content = viewPort.Find("Content");
            // Old stat lines are hidden, then one Text per createDes string is filled. Children
            // are reused and the first is cloned when more are needed, so Content must hold at
            // least one child.
            for (int i = 0; i < content.childCount; i++)
            {
                content.GetChild(i).gameObject.SetActive(false);
            }
            var j = 0;
            foreach(var v in ei.createDes()){
                GameObject go = null;
                if(j < content.childCount)
                {
                    go = content.GetChild(j).gameObject;
                }else{
                    go =  GameObject.Instantiate(content.GetChild(0).gameObject);
                    go.transform.SetParent(content);
                    var rect = go.GetComponent<RectTransform>();
                    // SetParent keeps world scale by default, so the clone's local scale is reset
                    // to 1 to match the other lines.
                    rect.localScale = new Vector3(1,1,1);
                }
                go.SetActive(true);
                go.GetComponent<Text>().text = v;
                j++;
            }
        }else{
            scrollPannel.gameObject.SetActive(false);
        }
    }

    public void useItem(){
        if (choosedItem == null)
            return;
        if (useType == 1 || useType == 2)
        {
        
            // Giving a pill or equipment: a disciple is picked through the callback, which reads
            // choosedItem. The item must stay selected until then. Only equipment is worn.
            Singleton<GlobalUiMgr>.Instance.pupilsJs.showItemUse(delegate (Role r)
            {
                // useType and choosedItem are read when the callback runs, not when it is
                // registered. addRelate receives 5 and one unit is removed from the store before
                // the list is rebuilt.
                if (useType == 2) r.equip = choosedItem.name;
                r.addRelate(5);
                Singleton<GlobalStoreMgr>.Instance.removeItem(choosedItem.name,useType,1);
                choosedItem =null;
                itemDes.text ="";
                itemName.text = "";
                Singleton<GlobalUiMgr>.Instance.pupilsJs.hide();
                RefreshItem();
            });
        }
        if(useType ==3)
        {
            // The selection is not cleared here. It is stored in GlobalStoreMgr.adItem before
            // ShowRewardAd(2) is called on the main UI's Example component.
            Singleton<GlobalUiMgr>.Instance.changeTimeStatus(0);
            Singleton<GlobalStoreMgr>.Instance.adItem = choosedItem;

            var ex = Singleton<GlobalUiMgr>.Instance.mainJs.transform.GetComponent<Example>();

            ex.ShowRewardAd(2);

        }
    }
}
