/*
 * Trait asset holding an icon, a prefab, texts, a rarity, attribute modifiers and state chances.
 * canGet defaults to true and commonValue defaults to 1.
 */
using System.Collections.Generic;
using UnityEngine;
using System.ComponentModel;

[CreateAssetMenu(fileName = "New Feature", menuName = "Role/New Feature")]
public class FeatureBase : ScriptableObject
{
    protected const string LEFT_VERTICAL_GROUP = "Split/Left";
    protected const string RIGHT_VERTICAL_GROUP = "Split/Right";
    protected const string STATS_BOX_GROUP = "Split/Left/Stats";
    protected const string GENERAL_SETTINGS_VERTICAL_GROUP = "Split/Left/General Settings/Split/Right";
    public Texture Icon;
    public string Name;
    public GameObject Prefab;
    [TextArea(4, 14)]
    public string Description;
    [TextArea(4, 9)]
    public string Notes;

    /// <summary>
    /// Range only limits the inspector slider to 1–6; values assigned from code are not clamped.
    /// </summary>
    [Range(1, 6)]
    public int ItemRarity;

    public List<ObjectAttribute> Attribute = new List<ObjectAttribute>();

    public List<StateRate> StateRate;
    // 能否获得
    public bool canGet = true;
    public int commonValue = 1;

}
