/*
 * Initializes the persistent singletons from inspector settings, DataManager first and then
 * GameManager, UpgradeManager and ShopManager, and keeps the screen from sleeping.
 */
using UnityEngine;

namespace tapSolder
{
    public class ManagersCreator : MonoBehaviour
    {
        [Header("Game managers settings")]
        [SerializeField] private bool isDebug = true;
        [SerializeField] private bool isFakeShop = true;

        [SerializeField] private StateGameEnum curStateGame;

        [Header("Data managers settings")]
        [SerializeField] private string profileName = "MainProfile";
        [SerializeField] private bool clearProfile;
        [SerializeField] private DefaultProfile defaultProfile;

        [SerializeField] private UpgradeConfig upgradeConfig;

        [SerializeField] private PurchaseConfig purchaseConfig;

        private void Awake()
        {
            // Runs only while Singleton<GameManager>.IsAwake is false.
            if (!Singleton<GameManager>.IsAwake)
            {
                Singleton<DataManager>.Instance.Init(profileName, clearProfile, defaultProfile);
                Singleton<GameManager>.Instance.Init(isDebug, isFakeShop, curStateGame);
                Singleton<UpgradeManager>.Instance.Init(upgradeConfig);
                Singleton<ShopManager>.Instance.Init(purchaseConfig);
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
            }
        }
    }
}
