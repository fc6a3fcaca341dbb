/// <summary>
/// Item categories with explicit values: None 0, Consumable 1, Equip 2.
/// </summary>
public enum ItemTypes
{
    None = 0,
    Consumable = 1,
    Equip = 2,
}
