/*
 * Shows and sells one upgrade type. The next level's value and cost come from UpgradeManager, the
 * current level from the saved upgrade data, and affordability from DataManager. As a money
 * listener it re-checks affordability on each money change while enabled. A click either spends
 * the cost, raises the level and refreshes, or, when money is short, pushes a popup offering a
 * rewarded video for free coins. At the maximum level the buy handler is removed and the price
 * shows 0.
 */
using UnityEngine;
using UnityEngine.UI;
using CymeFen;
using TMPro;

namespace tapSolder
{
    public class UpgradeButton : MonoBehaviour, IMoneyListener
    {
        [SerializeField]
        private TypeUpgradeEnum typeUpgrade;

        [SerializeField]
        private Button buyButton;

        [SerializeField]
        private TextMeshProUGUI valueUpgradeText;

        [SerializeField]
        private TextMeshProUGUI lvlUpgradeText;

        [SerializeField]
        private TextMeshProUGUI costUpgradeText;

        [SerializeField]
        private Image upImage;

        [SerializeField]
        private GameObject disablePanel;

        [Header("Other")]
        [SerializeField]
        private string keyGetMoney = "getFreeCoins";

        [Space]
        [SerializeField]
        private string keyLvl;

        [SerializeField]
        private string keyMax;

        private Upgrade currentUpgrade;

        /// <summary>
        /// Cost of the next level as set by UpdateInfo, and 0 at the maximum level. BuyUpgrade and
        /// OnMoneyChange read it.
        /// </summary>
        private int costUpgrade;

        /// <summary>
        /// Holds the next level to buy, one above the saved level, so lvl - 1 is the current level.
        /// </summary>
        private int lvl;

        [Header("Sounds")]
        [SerializeField]
        private AudioClip upgradeButton;


        /// <summary>
        /// Инициализация апгрейда
        /// </summary>
        public void Init()
        {
            currentUpgrade = UpgradeManager.Instance.GetInfoUpgrade(typeUpgrade);
            DataManager.Instance.AddMoneyListener(this);
            buyButton.onClick.RemoveAllListeners();
            buyButton.onClick.AddListener(BuyUpgrade);
            // Last, so that at max level it removes the buy click again.
            UpdateInfo();
        }

        /// <summary>
        /// Listening only while enabled keeps a hidden button from updating. OnEnable re-registers
        /// and refreshes, so changes made while hidden are picked up.
        /// </summary>
        private void OnDisable()
        {
            DataManager.Instance.RemoveMoneyListener(this);
        }

        private void OnEnable()
        {
            DataManager.Instance.AddMoneyListener(this);
            UpdateInfo();
        }

        /// <summary>
        /// Обновить информацию
        /// </summary>
        private void UpdateInfo()
        {
            switch (typeUpgrade)
            {
                case TypeUpgradeEnum.Live:
                    lvl = DataManager.Instance.GetCurrentUpgradeData.levelUpgradeLive;
                    break;
                case TypeUpgradeEnum.Gun:
                    lvl = DataManager.Instance.GetCurrentUpgradeData.levelUpgradeWeapon;
                    break;
                case TypeUpgradeEnum.Booster:
                    lvl = DataManager.Instance.GetCurrentUpgradeData.levelUpgradeBooster;
                    break;
            }

            // For example, a saved level of 2 shows as level 3 and is priced and valued at level
            // 3, while the max check below uses the saved level 2.
            lvl++;

            if (UpgradeManager.Instance.isMaxUpgrade(typeUpgrade, lvl - 1))
            {

                valueUpgradeText.text = string.Format("{0}", DLocalizationManager.Instance.GetLocalText(keyMax));
                costUpgrade = 0;
                lvlUpgradeText.text = string.Format("{0} {1}", DLocalizationManager.Instance.GetLocalText(keyLvl), lvl);
                costUpgradeText.text = "0";

                upImage.gameObject.SetActive(false);

                buyButton.onClick.RemoveAllListeners();
                return;
            }
            costUpgrade = UpgradeManager.Instance.GetCostUpgrade(typeUpgrade, lvl);

                float value = UpgradeManager.Instance.GetValueUpgrade(typeUpgrade, lvl);
                valueUpgradeText.text = string.Format("+{0}", value);
            lvlUpgradeText.text = string.Format("{0} {1}", DLocalizationManager.Instance.GetLocalText(keyLvl), lvl);
            costUpgradeText.text = string.Format("{0}", costUpgrade);

            // An affordable upgrade shows the up arrow and hides the blocking panel; otherwise it
            // is the reverse.
            bool canUpgrade = DataManager.Instance.CheckForSpend(costUpgrade);
            upImage.gameObject.SetActive(canUpgrade);
            disablePanel.gameObject.SetActive(!canUpgrade);
        }

        /// <summary>
        /// Осуществить покупку
        /// </summary>
        private void BuyUpgrade()
        {
            // SpendMoney both checks and deducts. Only on success is the level bought and the
            // display refreshed to the next price.
            if (DataManager.Instance.SpendMoney(costUpgrade))
            {
                if(upgradeButton != null)
                {
                    SoundManager.PlaySound(upgradeButton);
                }

                DataManager.Instance.BuyLevel(typeUpgrade);
                UpdateInfo();
            }
            else
            {
                var screenInfo = GUIController.Instance.FoundScreen<ScreenInfoDisableAdsPopup>();

                // The reward is computed when the popup opens and captured, so the video grants
                // that amount even if the level changes later.
                int reward = CalculateReward();

                screenInfo.Init(delegate
                {
                    // Coins are added only from the video's completion callback. The popup's
                    // second action is left null.
                    RewardedAds.Instance.ShowRewardedVideo(null, () => GetFreeMoney(reward));
                }, null,
                    string.Format(DLocalizationManager.Instance.GetLocalText(keyGetMoney), reward));

                GUIController.Instance.PushScreen(screenInfo);
            }
        }

        /// <summary>
        /// Рассчитать количество вознаграждения
        /// </summary>
        /// <returns>coin count</returns>
        private int CalculateReward()
        {
            // For example, last level 5 or exactly 20 gives 100, levels 11 to 19 give 500, and 21
            // or more give 200.
            int reward = 100;
            int lvl = DataManager.Instance.GetCurrentData.PlayerData.lastLevel;
            if (lvl > 10 && lvl < 20)
            {
                reward = 500;
            }
            if (lvl > 20)
            {
                reward = 200;
            }
            return reward;
        }

        /// <summary>
        /// Получить бесплатные средства
        /// </summary>
        private void GetFreeMoney(int reward)
        {
            DataManager.Instance.AddMoney(reward);
        }

        public void OnMoneyChange(int newMoney, int oldMoney)
        {
            // At the maximum level the arrow and the blocking panel both stay hidden, whatever the
            // money.
            if (UpgradeManager.Instance.isMaxUpgrade(typeUpgrade, lvl - 1))
            {                
                upImage.gameObject.SetActive(false);
                disablePanel.gameObject.SetActive(false);
                return;
            }
            bool canUpgrade = DataManager.Instance.CheckForSpend(costUpgrade);
            upImage.gameObject.SetActive(canUpgrade);
            disablePanel.gameObject.SetActive(!canUpgrade);
        }
    }
}
