/*
 * Asset listing stat presets keyed by TypeEmptyEnum. Each EmptyInfo ties a prefab to a flight flag
 * and numeric stats, whose inline defaults (Live 1000, Damage 100, Speed 2) apply when an entry is
 * constructed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace tapSolder
{
    [CreateAssetMenu(fileName = "DefaultSettingEmpty", menuName = "Data/DefaultSettingEmpty")]
    public class DefaultSettingEmpty : ScriptableObject
    {
        public List<EmptyInfo> EnemyInfoList;
    }

    [Serializable]
    public class EmptyInfo
    {
        public Empty EmptyPrefab;
        public TypeEmptyEnum TypeEmpty;
        public bool CanFly;
        public float Live = 1000;
        public float Damage = 100;
        public float SpeedAttack = 1;
        public float DistanceAttack = 2;
        public float Speed = 2;
        public float DelayAttack = 1;
    }
}
