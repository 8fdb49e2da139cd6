/*
 * Asset grouping the game's default and config sub-objects, reached through a lazily loaded static
 * instance.
 */
using System;
using UnityEngine;

namespace tapSolder
{
    
    [Serializable]
    [CreateAssetMenu(fileName = "SettingGame", menuName = "Data/SettingGame")]
    public class SettingGame : ScriptableObject
    {
        public DefaultProfile DefaultProfile;
        public DefaultSettingPlayer DefaultSettingPlayer;
        public BoosterConfig BoosterConfig;
        public UpgradeConfig UpgradeConfig;
        public DefaultSettingEmpty DefaultSettingEmpty;
        public AttackScenarioConfig AttackScenarioConfig;
        public LevelConfig LevelConfig;
        public static SettingGame instance;
        /// <summary>
        /// Loads Editor/SettingGame from a Resources folder on first use and caches it. A missing
        /// or differently typed asset leaves null, and the load is retried on each access.
        /// </summary>
        public static SettingGame Instance
        {
            get
            {
                if(instance == null)
                {
                    instance = Resources.Load("Editor/SettingGame") as SettingGame;
                }

                return instance;
            }
        }
    }
}
