/*
 * Saves and restores the game as one AES-encrypted JSON file at savePath. SaveGame copies
 * references from GlobalDataMgr, GlobalStoreMgr and GlobalSetting into a private SaveStruct before
 * serializing it. LoadGame reverses this and rebuilds the world boss data. savePath must be set
 * before any of the three methods runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System.IO;
using Script.Model;
using Utils;

public class GlobalSaveMgr : Singleton<GlobalSaveMgr>
{   
    public string savePath;
    
    /// <summary>
    /// GlobalDataMgr.bossData must already exist, because its fields are read directly; initData or
    /// an earlier load creates it.
    /// </summary>
    public void SaveGame(){
        SaveStruct save = new SaveStruct();
        save.roleIndex = GlobalDataMgr.Instance.roleIndex;
        save.gangs = GlobalDataMgr.Instance.gangs;
        save.newDizi = GlobalDataMgr.Instance.newDizi;
        save.commonInt = GlobalDataMgr.Instance.commonInt;
        save.ItemList = GlobalStoreMgr.Instance.ItemList;
        save.equipList = GlobalStoreMgr.Instance.equipList;
        save.consumableList = GlobalStoreMgr.Instance.consumableList;
        save.settingSort = GlobalSetting.Instance.pupilsSort;
        save.levels = GlobalDataMgr.Instance.bossData.levels;
        save.leftTime = GlobalDataMgr.Instance.bossData.leftTime;
        save.CurBossId = GlobalDataMgr.Instance.bossData.CurBossId;
        save.defeated = GlobalDataMgr.Instance.bossData.defeated;
        
        string t = JsonConvert.SerializeObject(save);
        t = Utils.AES.Encrypt(t);
        // CreateText replaces any existing file, so each save fully overwrites the previous one.
        FileInfo file = new FileInfo(savePath);
        StreamWriter writer = file.CreateText();
        writer.WriteLine(t);
        writer.Close();
        writer.Dispose();
    }

    public bool LoadGame(){
        if(!File.Exists(savePath))
            return false;
        
        StreamReader reader = File.OpenText(savePath);
        string t = reader.ReadToEnd();
        reader.Close();
        // Only a zero-length file is treated as no save; any other content goes on to Decrypt.
        if(t == "") return false;
        t = Utils.AES.Decrypt(t);
        SaveStruct save = (SaveStruct)JsonConvert.DeserializeObject(t, typeof(SaveStruct));

        GlobalDataMgr.Instance.roleIndex = save.roleIndex;
        GlobalDataMgr.Instance.gangs = save.gangs;
        GlobalDataMgr.Instance.newDizi = save.newDizi;
        GlobalDataMgr.Instance.commonInt = save.commonInt;
        GlobalStoreMgr.Instance.ItemList = save.ItemList;
        GlobalStoreMgr.Instance.equipList = save.equipList;
        GlobalStoreMgr.Instance.consumableList = save.consumableList;
        GlobalSetting.Instance.pupilsSort = save.settingSort;
        // WorldBossData is rebuilt from the four saved fields rather than stored as a whole.
        GlobalDataMgr.Instance.bossData = new Script.Model.WorldBossData(save.levels,save.leftTime,save.CurBossId,save.defeated);

        return true;
    }

    /// <summary>
    /// FileInfo.Delete does nothing when the file is absent; the in-memory state is left untouched.
    /// </summary>
    public void ClearData(){
        FileInfo file = new FileInfo(GlobalSaveMgr.Instance.savePath);
        file.Delete();
    }

    /// <summary>
    /// The field names become the JSON keys, so renaming or retyping a field stops older save files
    /// from filling it.
    /// </summary>
    private class SaveStruct{
        public Dictionary<int,Role> roleIndex;
        public Dictionary<int,Gangs> gangs;
        public List<Role> newDizi;
        public Dictionary<string,int> commonInt;
        public Dictionary<string,int> ItemList;
        public Dictionary<string,int> equipList;
        public Dictionary<string,int> consumableList;
        public int settingSort;
        public Dictionary<int,int> levels;
        public int leftTime;
        public int CurBossId;
        public bool defeated;
    }
}
