/*
 * Defines a status-effect asset, created from the Unity asset menu, that holds display text, a
 * duration, damage-over-time settings and attribute modifiers. CurDuration and DamagePerTime are
 * properties over private fields, so Unity does not serialize them with the asset.
 */
using System.Collections.Generic;
using UnityEngine;
using System.ComponentModel;
/// <summary>
/// 战斗的状态
/// </summary>
[CreateAssetMenu(fileName = "新状态", menuName = "Role/New State")]
public class BattleState : ScriptableObject {
    public string Name;
    [TextArea(4, 14)]
    public string Description;
    [TextArea(4, 14)]
    public string Notes;
    public string BattleLog;
    public int Duration;
    private int _curDuration;
    public int CurDuration{ get => _curDuration; set => _curDuration = value; }
    public bool isDamage;
    private int _damagePerTime;

    public int DamagePerTime{ get => _damagePerTime; set => _damagePerTime = value; }
    public float damageRate;
    // 提供一些技能属性
    public List<ObjectAttribute> Attribute = new List<ObjectAttribute>();
    public string dotLog;
}
