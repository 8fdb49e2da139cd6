/*
 * Runs a popup that sells one store product, chosen by productIdInApp, and also offers coins for
 * watching a rewarded ad. Start wires the close and free-coin buttons and hides the panels. OnShow
 * grows the main panel, starts the staged entry animation in ShowInApp and fills the texts, images
 * and buy handler from the matching PurchaseConfig entry. Closing, by button or after a completed
 * purchase, shrinks the panel and pops the screen from GUIController half a second later.
 */
using System.Collections;
using CymeFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace tapSolder
{
    public class ScreenInAppNoADsPopup : GUIScreen
    {
        [Header("Main ScreenInAppPopup")]

        [Header("Buttons")]
        [SerializeField]
        private string productIdInApp;
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private Button buyButton;
        [SerializeField]
        private Button freeCoinsButton;

        [Header("Text")]
        [SerializeField]
        private TextMeshProUGUI titleText;
        [SerializeField]
        private TextMeshProUGUI countCoinsText;
        [SerializeField]
        private TextMeshProUGUI costInApp;

        [Header("Image")]
        [SerializeField]
        private Image inAppImage;
        [SerializeField]
        private Image secondInAppImage;

        [Header("Sound")]
        [SerializeField]
        private AudioClip buttonClickAudioClip;

        [Header("Other")]
        [SerializeField]
        private string keyGetMoney = "getFreeCoins";

        [Header("Panel")]
        [SerializeField]
        private GameObject panelMainPopup;
        [SerializeField]
        private GameObject panelNamePopup;
        [SerializeField]
        private GameObject panelMoneyPopup;

        [SerializeField]
        private Animator animatorBuyButton;

        private void Start()
        {
            closeButton.onClick.RemoveAllListeners();
            closeButton.onClick.AddListener(CloseScreen);

            freeCoinsButton.onClick.RemoveAllListeners();
            freeCoinsButton.onClick.AddListener(GetFreeCoins);

            panelMainPopup.transform.localScale = Vector3.zero;

            panelMoneyPopup.transform.localScale = Vector3.zero;

            // The buy-button animator stays off until ShowInApp enables it, after the button has
            // grown in.
            animatorBuyButton.enabled = false;

            // A zero-duration alpha tween hides the product image at once.
            LeanTween.alpha(inAppImage.GetComponent<RectTransform>(), 0, 0);
        }

        private void GetFreeCoins()
        {
            if (buttonClickAudioClip != null)
            {
                SoundManager.PlaySound(buttonClickAudioClip);
            }

            if (AdmobController.Instance.IncentivizedAvailable())
            {
                // The reward is computed before the ad plays and is captured by the completion
                // callback, so it depends on the level at click time.
                var reward = CalculateReward();

                RewardedAds.Instance.ShowRewardedVideo(null, () => { GetFreeMoney(reward); });
            }
            else
            {
                // When no ad is ready, only a localized error toast is shown and no coins are
                // granted.
                ToastMessage.ShowCustom(DLocalizationManager.Instance.GetLocalText(RewardedAds.Instance.msgError));
            }
        }

        private int CalculateReward()
        {
            // Levels up to 10 and exactly 20 keep 100, levels 11 to 19 give 500, and level 21 and
            // above give 200.
            var result = 100;
            var level = DataManager.Instance.GetCurrentData.PlayerData.lastLevel;

            if (level > 10 && level < 20)
            {
                result = 500;
            }

            if (level > 20)
            {
                result = 200;
            }

            return result;
        }

        private void GetFreeMoney(int reward)
        {
            DataManager.Instance.AddMoney(reward);
        }

        private void CloseScreen()
        {
            if (buttonClickAudioClip != null)
            {
                SoundManager.PlaySound(buttonClickAudioClip);
            }

            // The shrink lasts 0.25 s and the pop waits 0.5 s, so the panel is fully shrunk before
            // the screen is removed.
            panelMainPopup.transform.LeanScale(Vector3.zero, 0.25f);

            StartCoroutine(OnShowNextFrame());
        }

        IEnumerator OnShowNextFrame()
        {
            yield return new WaitForSeconds(0.5f);

            GUIController.Instance.PopScreen();
        }

        private IEnumerator ShowInApp()
        {
            // These offsets add to the current positions, but the tweens below move to local zero,
            // so each element ends at zero however far it started.
            panelNamePopup.transform.localPosition += Vector3.up * 200f;
            freeCoinsButton.transform.localPosition += Vector3.up * 100f;
            panelMoneyPopup.transform.localScale = Vector3.zero;
            buyButton.transform.localScale = Vector3.zero;

            LeanTween.alpha(inAppImage.GetComponent<RectTransform>(), 0, 0);

            closeButton.transform.localScale = Vector3.zero;

            // From here, elements tween in at 0.1 s and the buy animator starts at 0.35 s. The
            // close button grows in last, from 0.85 s.
            yield return new WaitForSeconds(0.1f);

            panelNamePopup.transform.LeanMoveLocal(Vector3.zero, 0.25f);
            freeCoinsButton.transform.LeanMoveLocal(Vector3.zero, 0.25f);
            panelMoneyPopup.transform.LeanScale(Vector3.one, 0.25f);
            buyButton.transform.LeanScale(Vector3.one, 0.25f);
            LeanTween.alpha(inAppImage.GetComponent<RectTransform>(), 1, 0.25f);

            yield return new WaitForSeconds(0.25f);

            animatorBuyButton.enabled = true;

            yield return new WaitForSeconds(0.5f);

            closeButton.transform.LeanScale(Vector3.one, 0.25f);
        }

        protected override void OnShow()
        {
            // The scale is reset to zero so the grow-in always starts from nothing, even if an
            // earlier close tween left it partway.
            panelMainPopup.transform.localScale = Vector3.zero;
            panelMainPopup.transform.LeanScale(Vector3.one, 0.25f);

            StartCoroutine(ShowInApp());
            // Content is filled in the same frame the animation starts, while the animated
            // elements are still hidden.
            CreateInApp();
        }

        protected override void OnHide()
        {
            panelMainPopup.transform.localScale = Vector3.zero;
        }

        private void CreateInApp()
        {
            // A linear search by productId uses only the first matching entry. With no match, the
            // texts, images and buy handler keep their earlier values.
            var purchaseinfos = ShopManager.Instance.PurchaseConfig.purchases;

            for (int i = 0; i < purchaseinfos.Length; i++)
            {
                PurchaseInfo purchase = purchaseinfos[i];

                if (purchase.productId == productIdInApp)
                {
                    titleText.text = DLocalizationManager.Instance.GetLocalText(purchase.productTitle);
                    countCoinsText.text = purchase.productValue.ToString();
                    costInApp.text = purchase.productValue.ToString();

                    buyButton.onClick.RemoveAllListeners();
                    buyButton.onClick.AddListener(() => 
                    {
                        if (buttonClickAudioClip != null)
                        {
                            SoundManager.PlaySound(buttonClickAudioClip);
                        }

                        // The handler captures this purchase entry. OnPurchaseAction closes the
                        // popup only when the result reports completion; any other result leaves
                        // it open.
                        ShopManager.Instance.BuyProductID(purchase.productId, OnPurchaseAction); 
                    });

                    // The cost label ends up showing the price string that ShopManager returns for
                    // the product.
                    costInApp.text = string.Format("{0}", ShopManager.Instance.GetPurchasePrice(purchase.productId));

                    inAppImage.sprite = purchase.productIcon;

                    if (secondInAppImage != null)
                    {
                        // The outline sprite is optional; without the second image only the main
                        // icon is set.
                        secondInAppImage.sprite = purchase.markOutlineSprite;
                    }

                    break;
                }
            }
        }

        private void OnPurchaseAction(bool isComplete, PurchaseInfo info)
        {
            // On a completed purchase the popup closes by the same path as the close button, click
            // clip included.
            if (isComplete)
            {
                CloseScreen();
            }
        }
    }
}
