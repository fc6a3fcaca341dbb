using UnityEngine;

/// <summary>
/// Base of every storehouse item asset; the asset's name is the key of preloadDic and of the
/// storehouse lists.
/// </summary>
public abstract class Item : ScriptableObject
{
    public string Name;
    [TextArea(4, 14)]
    public string Description;
    [Range(1, 6)]
    public int ItemRarity;
    // 丹药：灵气百分比或增加的寿命；特性类装备：几率或数值
    public int commonValue;

    public ItemTypes Type
    {
        get
        {
            return SupportedItemTypes[0];
        }
    }

    public abstract ItemTypes[] SupportedItemTypes { get; }

    public string getName(){
        return name+" "+ItemRarity+"阶";
    }
}
