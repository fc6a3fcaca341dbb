/*
 * UI row for one Item; clicking it passes that item to the storehouse panel's chooseItem.
 */
using UnityEngine;
using UnityEngine.UI;
public class ItemRow : MonoBehaviour
{
    public Item item;
    public Text itemName;
    public RawImage icon;
    public Text num;
    public void itemOnclick(){
        Singleton<GlobalUiMgr>.Instance.StorehouseJs.chooseItem(item);
    }
}
