/*
 * Answers questions about upgrade levels, costs and values by passing them to an UpgradeConfig
 * stored through Init, and tells registered listeners when an upgrade is bought. Init must run
 * before any query, because every lookup goes through that stored config. GetCurrentCostUpgrade
 * reads the player's current level for Live, Gun or Booster from DataManager's current upgrade
 * data, then asks the config for the cost at that level. BuyingUpgrade only sends the type to
 * listeners; it neither changes levels nor spends anything itself.
 */
using System.Collections.Generic;

namespace tapSolder
{
    public class UpgradeManager : Singleton<UpgradeManager>
    {
        /// <summary>
        /// Listeners are kept in the order they were added; AddListener skips duplicates, so each
        /// one is notified once per purchase.
        /// </summary>
        List<IBuyUpgradeListener> buyUpgradeListeners = new List<IBuyUpgradeListener>();

        private UpgradeConfig upgradeConfig;

        public void Init (UpgradeConfig upgradeConfig)
        {
            this.upgradeConfig = upgradeConfig;
        }

        public void AddListener (IBuyUpgradeListener listener)
        {
            if (!buyUpgradeListeners.Contains (listener)) {
                buyUpgradeListeners.Add (listener);
            }
        }

        public void RemoveListener (IBuyUpgradeListener listener)
        {
            buyUpgradeListeners.Remove (listener);
        }

        public Upgrade GetInfoUpgrade (TypeUpgradeEnum typeUpgrade)
        {
            return upgradeConfig.GetUpgrade (typeUpgrade);
        }

        /// <summary>
        /// A level counts as maxed once it reaches the number of configured level entries; with 3
        /// entries, level 2 returns false and level 3 returns true.
        /// </summary>
        public bool isMaxUpgrade (TypeUpgradeEnum typeUpgrade, int LevelUpgrade)
        {
            if (upgradeConfig.GetUpgrade (typeUpgrade).upgradeLevel.Length > LevelUpgrade) {
                return false;
            }
            return true;
        }

        public int GetCostUpgrade (TypeUpgradeEnum typeUpgrade, int LevelUpgrade)
        {
            return upgradeConfig.GetUpgrade (typeUpgrade).GetCost (LevelUpgrade);
        }

        public float GetValueUpgrade (TypeUpgradeEnum typeUpgrade, int LevelUpgrade)
        {
            return upgradeConfig.GetUpgrade (typeUpgrade).GetValueUpgrade (LevelUpgrade);
        }

        public int GetCurrentCostUpgrade (TypeUpgradeEnum typeUpgrade)
        {
            // An enum value outside the three cases keeps level 0, so the cost of the first level
            // is returned.
            int levelUpgrade = 0;

            switch (typeUpgrade) {
                case TypeUpgradeEnum.Live:
                    levelUpgrade = Singleton<DataManager>.Instance.GetCurrentUpgradeData.levelUpgradeLive;
                    break;
                case TypeUpgradeEnum.Gun:
                    levelUpgrade = Singleton<DataManager>.Instance.GetCurrentUpgradeData.levelUpgradeWeapon;
                    break;
                case TypeUpgradeEnum.Booster:
                    levelUpgrade = Singleton<DataManager>.Instance.GetCurrentUpgradeData.levelUpgradeBooster;
                    break;
            }

            return upgradeConfig.GetUpgrade (typeUpgrade).GetCost (levelUpgrade);
        }


        public void BuyingUpgrade (TypeUpgradeEnum typeUpgrade)
        {
            // Listeners are called in the order they were registered.
            if (buyUpgradeListeners.Count > 0) {
                buyUpgradeListeners.ForEach (curListener => {
                    curListener.OnBuyUpgrade (typeUpgrade);
                });
            }
        }
    }
}
