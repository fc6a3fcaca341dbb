/*
 * Asset holding lists of items, features, states, skills and bosses, created from the asset menu
 * entry "New Storehouse".
 */
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu(fileName = "new Storehouse", menuName = "Item/New Storehouse")]
public class Preload : ScriptableObject
{
    public List<Item> preloadList;
    public List<FeatureBase>preloadFeature;
    public List<BattleState> preloadState;
    public List<RoleSkill> preloadSkill;
    public List<Boss> preloadBoss;
}
