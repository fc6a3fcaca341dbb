/*
 * Equipment item asset that reports only ItemTypes.Equip and carries attribute modifiers, attached
 * skills and state chances. createDes turns each attribute into one display line.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
/// <summary>
/// 永久增加属性
/// 技能属性
/// 状态属性
/// </summary>
[CreateAssetMenu(fileName = "New EquipItem", menuName = "Item/New EquipItem")]

public class EquipItem : Item
{
    // 使用冷却
    public float Cooldown;
    public bool ConsumeOverTime;
    public float Duration;
    // 提供一些技能属性
    public List<ObjectAttribute> Attribute = new List<ObjectAttribute>();
    public List<AttachSkill> attachSkills = new List<AttachSkill>();
    public List<StateRate> StateRate;

    public override ItemTypes[] SupportedItemTypes
    {
        get
        {
            return new ItemTypes[] { ItemTypes.Equip };
        }
    }

    /// <summary>
    /// Returns one line per attribute, in list order. For 乘 the value is a multiplier shown as a
    /// percent change: 1.25 gives name + " +25%", and 0.8 gives name + " -20%" after a plain space.
    /// Otherwise values above 1 are shown raw, so 15 gives " +15", and values up to 1 are shown as
    /// percents, so 0.05 gives " +5%".
    /// </summary>
    public List<string> createDes(){
        List<string> desStr = new List<string>();
        foreach(ObjectAttribute o in Attribute){
            string desString = "";
            string symbol = " ";
            if(o.operatorStr == OperatorStr.乘){
                if(o.value > 1){
                    symbol = " +";
                }
                float num = (o.value-1)*100;
                desString = o.getTypeName()+symbol+Mathf.RoundToInt(num)+"%";

            }else{
                if(o.value > 0){
                    symbol = " +";
                }
                if(o.value > 1){
                    desString = o.getTypeName()+symbol+o.value;
                }else{
                    desString = o.getTypeName()+symbol+Mathf.RoundToInt(o.value*100)+"%";
                }
            }
            desStr.Add(desString);
        }
        return desStr;
    }
}
