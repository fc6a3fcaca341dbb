/*
 * Character template asset holding identity and growth integers, string lists for lingGen, teXing
 * and skills, drop entries and an equip string. Only Drops starts as an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "新角色", menuName = "Role/New Role")]
public class RoleData : ScriptableObject
{
    public int index;
    public string roleName;
    public int grade;
    public int relate;
    public int tuPo;
    public List<string> lingGen;
    public List<string> teXing;
    public List<string> skills;
    public List<DropInfo> Drops = new List<DropInfo>();

    public int maxAge;
    public int age;
    public int qili;
    public int tiZhi;
    public int wuXing;
    public int xingYun;
    public int gender;

    public string equip;
    // 是否是神兽
    public bool isShenShou;
}
