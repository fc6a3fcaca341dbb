/*
 * Boss adds a drop table and a boss flag to Role, filled from a RoleData record. load copies the
 * record's stats and lists and sets the absorption rate from the root count, but does nothing when
 * age is already positive. getDrops reads the drops list that load assigns, so load must run
 * first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class  Boss : Role {

    public List<DropInfo> drops;
    public bool isShenShou;
    public int bossId;

    public int baseGrade;
    public void load(RoleData rd){
        if(age > 0) {        //兼容旧存档 年龄是存档的
            return;
        }
        name = rd.roleName;
        lingqi = 0;
        baseGrade = rd.grade;
        grade = rd.grade;
        tuPo = rd.tuPo;
        relate = rd.relate;
        foreach (string l in rd.lingGen)
        {
           lingGen.Add(l);
        }
        foreach (string r in rd.teXing)
        {
           teXing.Add(r);
        }
        foreach (string m in rd.skills)
        {
           skills.Add(m);
        }
        maxAge = rd.maxAge;
        age = rd.age;
        qili = rd.qili;
        tiZhi = rd.tiZhi;
        wuXing = rd.wuXing;
        xingYun = rd.xingYun;
        gender = rd.gender;
        //吸收灵气效率,灵根越多效率越低
        switch(lingGen.Count)
        {
            case 1:
                xiShou =45f;
                break;
            case 2:
                xiShou =30f;
                break;
            case 3:
                xiShou =20f;
                break;
            case 4:
                xiShou =15f;
                break;
            case 5:
                xiShou =10f;
                break;
            // With zero or more than five roots, xiShou keeps whatever value it already had.
            default:
                break;
        }
        // An empty or null equip in the record leaves the current equip as it is.
        if(rd.equip != null && rd.equip !="" ){
            equip = rd.equip;
        }
        drops = rd.Drops;
        isShenShou = rd.isShenShou;
        bossId = rd.index;

    }

    public List<DropInfo> getDrops(int lvl){
       List<DropInfo> PreDrops = new List<DropInfo>();
       DropInfo maxDrop = new DropInfo();
       // After the loop, maxDrop is the last entry in drops, whatever its level.
       foreach(DropInfo info in drops){
           maxDrop = info;
            if(info.level == lvl){
                PreDrops.Add(info);
            }
       }
       if(PreDrops.Count == 0) {
           //等级大于掉落最大等级也有可能产生物品,进这里取最后一个Drop
           PreDrops.Add(maxDrop);

       }
       float getDropProbability = 0;
       List<DropInfo> getDrops = new List<DropInfo>();
       foreach(DropInfo info in PreDrops){
            // Each candidate rolls on its own, so an entry with rate 0.3 drops about 30% of the
            // time, and several entries or none may drop.
            getDropProbability =  UnityEngine.Random.Range(0f,1f);
            if(getDropProbability < info.rate) {
                getDrops.Add (info);
            }
       }
        return getDrops;
    }

}
