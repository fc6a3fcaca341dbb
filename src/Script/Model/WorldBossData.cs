/*
 * Serializable world boss record: a levels map, remaining time, current boss id and a defeated
 * flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Script.Model
{
    [System.Serializable]
    public class WorldBossData
    {
        public Dictionary<int, int> levels;
        public int leftTime;
        public int CurBossId;
        public bool defeated;
        public WorldBossData()
        {
            levels = new Dictionary<int, int>();
            leftTime = 360;
            CurBossId = 0;
            defeated = false;

        }
        /// <summary>
        /// Keeps the given levels dictionary itself, not a copy; the parameterless constructor
        /// instead starts at 360 time, boss 0, undefeated.
        /// </summary>
        public WorldBossData(Dictionary<int,int> levels, int leftTime, int CurBossId, bool defeated)
        {
            this.levels = levels;
            this.leftTime = leftTime;
            this.CurBossId = CurBossId;
            this.defeated = defeated;
        }
    }
}
