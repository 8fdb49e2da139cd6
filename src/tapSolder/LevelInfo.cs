/*
 * Serializable level data: level number, character count, scenario names and per-type character
 * stats, with LevelEmpty holding the stats for one type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace tapSolder
{
    [Serializable]
    public class LevelInfo
    {
        public int numberLvl;
  
        public int countEmpty;
        public List<NameScenarioEnum> Scenarios;
        public LevelEmpty[] LevelEmpties;

        /// <summary>
        /// The defaults are one Melee entry and two Shoot entries, the last of which flies. All
        /// have 100 live, 10 damage, speedAttack 1, speed 4, delayAttack 1 and reward 1.
        /// distanceAttack is 1 for Melee and 2 for Shoot.
        /// </summary>
        public LevelInfo()
        {            
            LevelEmpties = new LevelEmpty[3];           
            LevelEmpties[0] = new LevelEmpty(TypeEmptyEnum.Melee, false,  100f, 10f, 1f, 1f, 4f, 1f, 1, false);
            LevelEmpties[1] = new LevelEmpty(TypeEmptyEnum.Shoot, false, 100f, 10f, 1f, 2f, 4f, 1f, 1, false);
            LevelEmpties[2] = new LevelEmpty(TypeEmptyEnum.Shoot,  false, 100f, 10f, 1f, 2f, 4f, 1f, 1, true);
            Scenarios = new List<NameScenarioEnum>();
        } 

        /// <summary>
        /// First returns the earliest match, so Shoot resolves to the non-flying entry at index 1
        /// in the defaults. A type with no entry throws InvalidOperationException.
        /// </summary>
        public LevelEmpty GetInfoEmpty(TypeEmptyEnum typeEmpty)
        {
            return LevelEmpties.First(em => em.TypeEmpty == typeEmpty);
        }

    }

    [Serializable]
    public class LevelEmpty
    {
        public TypeEmptyEnum TypeEmpty;
        public bool isUsed;
        public float Live;
        public float Damage;
        public float SpeedAttack;
        public float DistanceAttack;
        public float Speed;
        public float DelayAttack;
        public int RewardKill;
        public bool CanFly;

        public LevelEmpty(TypeEmptyEnum typeEmpty, bool isUsed, float live, float damage, float speedAttack, float distanceAttack, float speed, float delayAttack, int rewardKill, bool canFly)
        {
            TypeEmpty = typeEmpty; this.isUsed = isUsed; Live = live; 
            Damage = damage;
            SpeedAttack = speedAttack; DistanceAttack = distanceAttack; Speed = speed; DelayAttack = delayAttack;RewardKill = rewardKill;
            CanFly = canFly;
        }

        /// <summary>
        /// Leaves every stat at zero and isUsed false.
        /// </summary>
        public LevelEmpty(TypeEmptyEnum typeEmpty,  bool canFly)
        {
            TypeEmpty = typeEmpty; 
            CanFly = canFly;
        }
    }
}
