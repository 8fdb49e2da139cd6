/*
 * Popup shown at the end of a level that displays the gold earned. The player can collect it or
 * watch a rewarded video to double it, and the popup also offers the no-ads purchase. OnShow reads
 * the reward and animates the panel in. CloseScreen credits the money once, then pops the screen
 * and shows an interstitial on alternate closes. On every third show, hiding the popup pushes an
 * in-app offer screen, switching between two offer screens each time.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CymeFen;

namespace tapSolder
{
    public class ScreenScorePopup : GUIScreen
    {
		[Header("Main ScreenScorePopup")]
        [Header("Buttons")]
        [SerializeField] private Button closeButton;
        [SerializeField] private Button buyNoAdsButton;
        [SerializeField] private Button doubleRewardButton;

        [Header("Text")]
        [SerializeField] private TextMeshProUGUI scoreText;
        [SerializeField] private TextMeshProUGUI scoreDoubleText;
        [SerializeField] private TextMeshProUGUI scoreCloseText;

        [Header("Panel")]
        [SerializeField] private GameObject panelNoAds;
        [SerializeField] private GameObject panelMainPopup;

        [Header("Sound")]
        [SerializeField] private AudioClip buttonClickAudioClip;
        [SerializeField] private AudioClip levelFailedAudioClip;
        [SerializeField] private AudioClip levelComplitedAudioClip;

        [Header("Other")]
        [SerializeField] private string keyGetReward = "GetReward";

        // == Private ==
        private int reward;
        private bool gettingReward;
        private bool inAppFirst;
        /// <summary>
        /// This countdown starts at 2 and is decremented per show. When it goes below 0, OnHide
        /// pushes an offer popup and resets it.
        /// </summary>
        private int countOnShow;
        private bool isSuccessfulLevel;
        private Vector3 defaultPosNoAds;

        /// <summary>
        /// Starts the panel and buttons at zero scale so OnShow and AnimGetButton can grow them in.
        /// </summary>
        private void Start()
        {
            closeButton.onClick.RemoveAllListeners();
            closeButton.onClick.AddListener(CloseScreen);
            doubleRewardButton.onClick.RemoveAllListeners();
            doubleRewardButton.onClick.AddListener(GetDoubleReward);
            panelMainPopup.transform.localScale = Vector3.zero;
            doubleRewardButton.transform.localScale = Vector3.zero;
            closeButton.transform.localScale = Vector3.zero;
            defaultPosNoAds = panelNoAds.transform.localPosition;
            inAppFirst = true;
            countOnShow = 2;
        }

        private void GetDoubleReward()
        {
            if (buttonClickAudioClip != null)
            {
                SoundManager.PlaySound(buttonClickAudioClip);
            }
            // Clearing needAds here means the close that follows the video takes the else branch
            // in OnShowNextFrame and shows no interstitial. If no rewarded ad is available, a
            // localized error toast appears instead.
            if (AdmobController.Instance.IncentivizedAvailable())
            {
                RewardedAds.Instance.ShowRewardedVideo(null, DoubleReward, null, null);
                Singleton<TapSolderGame>.Instance.needAds = false;
            }
            else
            {
                ToastMessage.ShowCustom(DLocalizationManager.Instance.GetLocalText(RewardedAds.Instance.msgError));
            }
        }

        /// <summary>
        /// Doubles the amount before CloseScreen credits it, so 50 becomes 100. If the popup is
        /// already closing, the doubled value is never added.
        /// </summary>
        private void DoubleReward()
        {
            reward *= 2;
            CloseScreen();
        }

        private void CloseScreen()
        {
            // Ensures money is credited only once per show; OnShow resets the flag.
            if (gettingReward) return;
            if (buttonClickAudioClip != null)
            {
                SoundManager.PlaySound(buttonClickAudioClip);
            }
            gettingReward = true;
            panelMainPopup.transform.LeanScale(Vector3.zero, .25f);
            Singleton<DataManager>.Instance.AddMoney(reward);
            StartCoroutine(OnShowNextFrame());
        }

        /// <summary>
        /// needAds alternates: a close with needAds set shows an interstitial and clears it, and
        /// the next close sets it again. While ads are disabled, it is simply set to true each
        /// time.
        /// </summary>
        private System.Collections.IEnumerator OnShowNextFrame()
        {
            yield return new WaitForSeconds(.25f);
            Singleton<GUIController>.Instance.PopScreen();
            if (!Singleton<DataManager>.Instance.IsAdsDisabled && Singleton<TapSolderGame>.Instance.needAds)
            {
                AdmobController.Instance?.Show(0f);
                Debug.Log("ADS show");
                Singleton<TapSolderGame>.Instance.needAds = false;
            }
            else
            {
                Singleton<TapSolderGame>.Instance.needAds = true;
            }
        }

        /// <summary>
        /// Reads the reward before anything is shown. The success flag from SetSoundOpen decides
        /// whether the failed or the completed clip plays.
        /// </summary>
        protected override void OnShow()
        {
            reward = Singleton<TapSolderGame>.Instance.CountGetGold;
            scoreText.text = reward.ToString();
            scoreCloseText.text = $"{DLocalizationManager.Instance.GetLocalText(keyGetReward)} {reward}";
            scoreDoubleText.text = (reward * 2).ToString();
            gettingReward = false;

            CreateInApp();

            panelNoAds.gameObject.SetActive(!Singleton<DataManager>.Instance.IsAdsDisabled);

            if (levelFailedAudioClip != null && !isSuccessfulLevel)
            {
                SoundManager.PlaySound(levelFailedAudioClip);
            }

            if (levelComplitedAudioClip != null && isSuccessfulLevel)
            {
                SoundManager.PlaySound(levelComplitedAudioClip);
            }
            panelMainPopup.transform.LeanScale(Vector3.one, .25f);
            StartCoroutine(MoveAds());
            StartCoroutine(AnimGetButton());
            // From the initial 2, shows take the count to 1, 0 and then -1, so the third show
            // makes OnHide push an offer popup.
            if (countOnShow >= 0)
            {
                countOnShow--;
            }
        }

        private void CreateInApp()
        {
            var purchases = Singleton<ShopManager>.Instance.PurchaseConfig.purchases;
            for (int i = 0; i < purchases.Length; i++)
            {
                var purchase = purchases[i];
                if (purchase.type == GameProductType.NoAds)
                {
                    buyNoAdsButton.onClick.RemoveAllListeners();
                    buyNoAdsButton.onClick.AddListener(() =>
                    {
                        if (buttonClickAudioClip != null)
                        {
                            SoundManager.PlaySound(buttonClickAudioClip);
                        }
                        Singleton<ShopManager>.Instance.BuyProductID(purchase.productId, OnPurchaseAction);
                    });

                    return;
                }
            }
        }

        /// <summary>
        /// The first offer pushed is the no-ads screen. The with-ads screen follows on alternate
        /// turns, but only while ads are not disabled. The count is then reset to 2.
        /// </summary>
        protected override void OnHide()
        {
            if (countOnShow < 0)
            {
                if (!inAppFirst && !Singleton<DataManager>.Instance.IsAdsDisabled)
                {
                    Singleton<GUIController>.Instance.PushScreen<ScreenInAppWithADsPopup>(true);
                }
                else
                {
                    Singleton<GUIController>.Instance.PushScreen<ScreenInAppNoADsPopup>(true);
                }
                inAppFirst = !inAppFirst;
                countOnShow = 2;
            }

            panelMainPopup.transform.localScale = Vector3.zero;
            doubleRewardButton.transform.localScale = Vector3.zero;
            closeButton.transform.localScale = Vector3.zero;
        }

        private System.Collections.IEnumerator AnimGetButton()
        {
            yield return new WaitForSeconds(.25f);
            doubleRewardButton.transform.LeanScale(Vector3.one, .25f);
            yield return new WaitForSeconds(.25f);
            closeButton.transform.LeanScale(Vector3.one, .25f);
        }

        /// <summary>
        /// Resets the panel to its saved position first, so drift from an interrupted bob does not
        /// carry into the next show. It then bobs the panel 7 units up and down every 3 seconds
        /// while the popup is active.
        /// </summary>
        private System.Collections.IEnumerator MoveAds()
        {
            panelNoAds.transform.localPosition = defaultPosNoAds;
            yield return new WaitForSeconds(1f);
            while (this.gameObject.activeSelf)
            {
                panelNoAds.transform.LeanMoveLocal(panelNoAds.transform.localPosition + Vector3.up * 7, 1.5f);
                yield return new WaitForSeconds(1.5f);
                panelNoAds.transform.LeanMoveLocal(panelNoAds.transform.localPosition - Vector3.up * 7, 1.5f);
                yield return new WaitForSeconds(1.5f);
            }
        }

        /// <summary>
        /// A completed purchase hides the panel if ads are now disabled and closes the popup,
        /// crediting the normal reward.
        /// </summary>
        private void OnPurchaseAction(bool isComplete, PurchaseInfo info)
        {
            if (isComplete)
            {
                panelNoAds.gameObject.SetActive(!Singleton<DataManager>.Instance.IsAdsDisabled);
                CloseScreen();
            }
        }

        /// <summary>
        /// Must be called before the popup is shown, since OnShow reads this flag to pick the
        /// sound.
        /// </summary>
        public void SetSoundOpen(bool isSuccessfulLevel)
        {
            this.isSuccessfulLevel = isSuccessfulLevel;
        }
    }
}
