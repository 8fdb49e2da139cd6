/*
 * Price and granted value for one upgrade level, read through Upgrade's 1-based lookups.
 */
using System;
using UnityEngine;
using UnityEngine.PlayerLoop;

namespace tapSolder
{
    [Serializable]
    public class UpgradeInfo
    {
        public int cost;
        public float value;     
    }
}
