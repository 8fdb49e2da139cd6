/*
 * Keeps one GameData object as the saved profile, writes it as JSON to a per-profile file under
 * Application.persistentDataPath, and reads it back on Start. Init must run before Start, because
 * it sets the profile name that forms the file path and decides whether the profile is reset or
 * loaded. The sound and music setters also push their value to SoundManager. Money, upgrade, ad
 * and level changes go through SetDataDirty, which batches writes into one save a second later.
 * Money changes are reported to registered IMoneyListener objects with the new and previous
 * balance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace tapSolder
{
    public class DataManager : Singleton<DataManager>
    {
        [SerializeField]
        private GameData data = new GameData();

        private string profileName;
        private bool clearProfileOnStart;
        /// <summary>
        /// True while a deferred save is pending, so SetDataDirty does not schedule a second one.
        /// </summary>
        private bool dataDirty;
        
        /// <summary>
        /// Optional source of starting values for Clear; when it is null, a fresh GameData is used.
        /// </summary>
        private DefaultProfile defaultProfile;

        private List<IMoneyListener> moneyListeners = new List<IMoneyListener>();

        #region Sound
        /// <summary>
        /// Writes the volume into the profile and into SoundManager at once; with autoSave the file
        /// is written immediately instead of through the deferred save.
        /// </summary>
        public void SetSoundValue(float soundValue, bool autoSave = true)
        {
            data.SoundValue = soundValue;
            SoundManager.globalSoundsVolume = soundValue;
            if (autoSave)
            {
                Save();
            }
        }
        public float SoundValue => data.SoundValue;
        #endregion
        #region Music

        /// <summary>
        /// Same as SetSoundValue but for music: the profile field, SoundManager.globalMusicVolume
        /// and an optional immediate save.
        /// </summary>
        public void SetMusicValue(float musicValue, bool autoSave = true)
        {
            data.MusicValue = musicValue;
            SoundManager.globalMusicVolume = musicValue;
            if (autoSave)
            {
                Save();
            }
        }
        public float MusicValue => data.MusicValue;
        #endregion

        /// <summary>
        /// For example, profile name MainProfile gives MainProfile.json in the persistent data
        /// folder.
        /// </summary>
        private string FilePath => Path.Combine(Application.persistentDataPath, profileName + ".json");
        public GameData GetCurrentData => data;
        public UpgradeData GetCurrentUpgradeData => data.UpgradeData;
        
        public bool IsAdsDisabled => data.PlayerData.adsDisabled;

        private void Awake()
        {
            // Kept across scene loads so the loaded profile and any pending deferred save survive.
            DontDestroyOnLoad(gameObject);
        }
        private void Start()
        {
            if (clearProfileOnStart)
            {
                Clear();
            }
            else
            {
                Load();
            }
        }

        public void Init(string profileName, bool clearProfileOnStart, DefaultProfile defaultProfile)
        {
            this.profileName = profileName;
            this.clearProfileOnStart = clearProfileOnStart;
            this.defaultProfile = defaultProfile;

            // Release builds ignore the clear flag, so the saved profile is not wiped on start.
            if (!Debug.isDebugBuild)
            {
                this.clearProfileOnStart = false;
            }
        }

        public void Clear()
        {
            // Writes the defaults to disk first and then reads them back, so data ends up as a
            // deserialized object rather than the default profile's own instance.
            data = defaultProfile != null ? defaultProfile.profileData : new GameData();
            Save();

            if (File.Exists(FilePath))
            {
                Load();
            }
            else
            {
                // Fallback when the write left no file: plain defaults stay in memory.
                data = new GameData();
            }
            
            // Load already applied both volumes; this line also covers the fallback path and does
            // not save.
            SetSoundValue(data.SoundValue, false);
        }

        [ContextMenu("Save")]
        public void Save()
        {
            File.WriteAllText(FilePath, JsonUtility.ToJson(data));
        }
        private void Load()
        {
            if (File.Exists(FilePath))
            {
                // Replaces data with a new deserialized object, so references taken earlier
                // through GetCurrentData still point at the old one.
                data = JsonUtility.FromJson<GameData>(File.ReadAllText(FilePath));
                // Pushes the loaded volumes to SoundManager without saving, so the file just read
                // is not rewritten.
                UpdateRuntimeByLoadedData();
            }
            else
            {
                // No file yet: Clear writes one from defaults and loads it back.
                Clear();
            }
        }
        private void SetDataDirty()
        {
            // Worked example: AddMoney at 0 s and SpendMoney at 0.4 s schedule a single DefferSave
            // at 1 s, and that one write holds both changes.
            if (!dataDirty)
            {
                dataDirty = true;
                Invoke(nameof(DefferSave), 1f);
            }
        }
        private void DefferSave()
        {
            Save();
            // Cleared after the write so the next change schedules a new save.
            dataDirty = false;
        }
        public void DisableAds()
        {
            data.PlayerData.adsDisabled = true;

            SetDataDirty();
        }
        private void UpdateRuntimeByLoadedData()
        {
            SetSoundValue(data.SoundValue, false);
            SetMusicValue(data.MusicValue, false);
        }

        #region Money
        public int Money => data.PlayerData.Money;

        public void AddMoney(int money)
        {
            int lastMoney = data.PlayerData.Money;
            // Adds only while the result stays below int.MaxValue. With Money 2147483600 and money
            // 100 the gap is 47, so the balance is unchanged and no listener is called, though a
            // save is still scheduled.
            if(int.MaxValue - data.PlayerData.Money > money)
            {
                data.PlayerData.Money = data.PlayerData.Money + money;
            }

            // Listeners receive the new balance and then the previous one, and only when the
            // balance actually changed.
            if (lastMoney != data.PlayerData.Money && moneyListeners.Count > 0)
            {
                moneyListeners.ForEach((IMoneyListener curListener) =>
                {
                    curListener.OnMoneyChange(data.PlayerData.Money, lastMoney);
                });
            }

            SetDataDirty();
        }

        /// <summary>
        /// True when the balance covers the amount, including an exact match: Money 50 can spend
        /// 50.
        /// </summary>
        public bool CheckForSpend(int money)
        {
            if (money <= data.PlayerData.Money)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Returns false and changes nothing when the balance is too low; on success it notifies
        /// listeners as AddMoney does and schedules a save.
        /// </summary>
        public bool SpendMoney(int money)
        {
            if (CheckForSpend(money))
            {
                int lastMoney = data.PlayerData.Money;
                if (data.PlayerData.Money < money)
                {
                    data.PlayerData.Money = 0;
                }
                else
                {
                    data.PlayerData.Money = data.PlayerData.Money - money;
                }
                if (lastMoney != data.PlayerData.Money && moneyListeners.Count > 0)
                {
                    moneyListeners.ForEach((IMoneyListener curListener) =>
                    {
                        curListener.OnMoneyChange(data.PlayerData.Money, lastMoney);
                    });
                }
                SetDataDirty();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Duplicate registrations are ignored, so each listener is called once per change.
        /// </summary>
        public void AddMoneyListener(IMoneyListener listener)
        {
            if (!moneyListeners.Contains(listener))
            {
                moneyListeners.Add(listener);
            }
        }
        public void RemoveMoneyListener(IMoneyListener listener)
        {
            moneyListeners.Remove(listener);
        }
        #endregion

        /// <summary>
        /// Raises the stored level for Live, Gun or Booster. Any other value changes no level, but
        /// it is still passed to UpgradeManager.BuyingUpgrade and a save is scheduled.
        /// </summary>
        public void BuyLevel(TypeUpgradeEnum typeUpgrade)
        {
            switch (typeUpgrade)
            {
                case TypeUpgradeEnum.Live:
                    data.UpgradeData.levelUpgradeLive++;
                break;
                case TypeUpgradeEnum.Gun:
                    data.UpgradeData.levelUpgradeWeapon++;
                break;
                case TypeUpgradeEnum.Booster:
                    data.UpgradeData.levelUpgradeBooster++;
                break;
            }

            Singleton<UpgradeManager>.Instance.BuyingUpgrade(typeUpgrade);
            SetDataDirty();
        }
        public void CompliteLevel(int numberLvl)
        {
            // Overwrites instead of keeping the highest, so recording an earlier level lowers
            // lastLevel.
            data.PlayerData.lastLevel = numberLvl;
            
            SetDataDirty();
        }
    }

    [Serializable]
    public class PlayerData
    {
        public int Money;
        public bool adsDisabled;
        public int lastLevel;

        /// <summary>
        /// A new PlayerData starts with no money, ads not disabled and lastLevel -1.
        /// </summary>
        private PlayerData() 
        {
            Money = 0;
            adsDisabled = false;
            lastLevel = -1;
        }
    }

    [Serializable]
    public class GameData
    {
        public string Version;
        
        public float SoundValue;
        public float MusicValue;

        public PlayerData PlayerData;

        public UpgradeData UpgradeData;

        /// <summary>
        /// Sets only the version and full volumes; PlayerData and UpgradeData are not created here.
        /// </summary>
        public GameData()
        {
            Version = "1.0";
            SoundValue = 1.0f;
            MusicValue = 1.0f;
        }
    }
    
    [Serializable]
    public class UpgradeData
    {
        /// <summary>
        /// Level counters raised by DataManager.BuyLevel, one per upgrade type.
        /// </summary>
        public int levelUpgradeLive;
        public int levelUpgradeWeapon;
        public int levelUpgradeBooster;
    }          
}
