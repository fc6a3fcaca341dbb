/*
 * Consumable item asset with cooldown and duration settings. It reports only ItemTypes.Consumable,
 * returning a new array on each access.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New ConsumableItem", menuName = "Item/New ConsumableItem")]

public class ConsumableItem : Item
{
    // 使用冷却
    public float Cooldown;
    public bool ConsumeOverTime;
    public float Duration;

    public override ItemTypes[] SupportedItemTypes
    {
        get
        {
            return new ItemTypes[] { ItemTypes.Consumable };
        }
    }
}
