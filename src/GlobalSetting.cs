/*
 * Holds the pupil sort choice that GlobalSaveMgr saves and restores as settingSort.
 */
using UnityEngine;

public class GlobalSetting : Singleton<GlobalSetting>
{
    public int pupilsSort = 0;
}
