/*
 * Runs a popup that sells one store product, chosen by productIdInApp, and also grants coins after
 * a rewarded ad. Start wires the close and free-coin buttons and hides the panels and image.
 * OnShow first fills the texts, images and buy handler from the matching PurchaseConfig entry,
 * then grows the main panel and runs the staged entry animation in ShowInApp. The close button, or
 * a completed purchase, shrinks the panel and pops the screen from GUIController 0.5 s later.
 */
using System.Collections;
using CymeFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace tapSolder
{
    public class ScreenInAppWithADsPopup : GUIScreen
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

            // The buy-button animator is kept off until its button has grown in during ShowInApp.
            animatorBuyButton.enabled = false;

            // A zero-duration alpha tween makes the product image invisible at once.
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
                // The reward is fixed now and captured by the callback, so the level at click time
                // decides it even if the ad ends later.
                var reward = CalculateReward();

                RewardedAds.Instance.ShowRewardedVideo(null, () => { GetFreeMoney(reward); });
            }
            else
            {
                // When no rewarded ad is available, a localized error toast is shown and no money
                // is added.
                ToastMessage.ShowCustom(DLocalizationManager.Instance.GetLocalText(RewardedAds.Instance.msgError));
            }
        }

        private int CalculateReward()
        {
            // A level of 15 yields 500 and a level of 25 yields 200. Levels of 10 or below, and
            // exactly 20, keep the base 100.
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

            // The 0.25 s shrink finishes well inside the 0.5 s wait before the screen is popped.
            panelMainPopup.transform.LeanScale(Vector3.zero, 0.25f);

            StartCoroutine(OnShowNextFrame());
        }

        IEnumerator OnShowNextFrame()
        {
            yield return new WaitForSeconds(0.5f);

            GUIController.Instance.PopScreen();
        }

        protected override void OnShow()
        {
            // Content is filled before the panel grows, so the first visible frame already shows
            // the product.
            CreateInApp();

            // The panel grows from its current scale, which Start and OnHide set to zero.
            panelMainPopup.transform.LeanScale(Vector3.one, 0.25f);

            StartCoroutine(ShowInApp());
        }

        private IEnumerator ShowInApp()
        {
            // Offsets add to the current positions, while the later tweens target fixed positions,
            // so the end state does not depend on where elements started.
            panelNamePopup.transform.localPosition += Vector3.up * 200f;
            freeCoinsButton.transform.localPosition += Vector3.up * 100f;
            panelMoneyPopup.transform.localScale = Vector3.zero;
            buyButton.transform.localScale = Vector3.zero;

            LeanTween.alpha(inAppImage.GetComponent<RectTransform>(), 0, 0);

            closeButton.transform.localScale = Vector3.zero;

            // The outline image starts 250 units left of its current position. It then slides to
            // 50 units right of local zero over 0.5 s, outlasting the other 0.25 s tweens.
            secondInAppImage.transform.localPosition += Vector3.left * 250f;

            yield return new WaitForSeconds(0.1f);

            panelNamePopup.transform.LeanMoveLocal(Vector3.zero, 0.25f);
            freeCoinsButton.transform.LeanMoveLocal(Vector3.zero, 0.25f);
            secondInAppImage.transform.LeanMoveLocal(Vector3.zero + Vector3.right * 50f, 0.5f);
            panelMoneyPopup.transform.LeanScale(Vector3.one, 0.25f);
            buyButton.transform.LeanScale(Vector3.one, 0.25f);
            LeanTween.alpha(inAppImage.GetComponent<RectTransform>(), 1, 0.25f);

            // The buy animator starts once the 0.1 s delay and 0.25 s tweens have passed, at 0.35
            // s. The close button starts growing at 0.85 s.
            yield return new WaitForSeconds(0.25f);

            animatorBuyButton.enabled = true;

            yield return new WaitForSeconds(0.5f);

            closeButton.transform.LeanScale(Vector3.one, 0.25f);
        }

        protected override void OnHide()
        {
            panelMainPopup.transform.localScale = Vector3.zero;
        }

        private void CreateInApp()
        {
            // Only the first PurchaseConfig entry whose productId matches is used. If none
            // matches, the popup keeps whatever texts, sprites and buy handler it had before.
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

                        // The buy handler captures this entry's productId. OnPurchaseAction closes
                        // the popup only on a completed purchase.
                        ShopManager.Instance.BuyProductID(purchase.productId, OnPurchaseAction); 
                    });

                    // The cost label shows the price string from ShopManager, which replaces the
                    // value written above.
                    costInApp.text = string.Format("{0}", ShopManager.Instance.GetPurchasePrice(purchase.productId));

                    inAppImage.sprite = purchase.productIcon;

                    if (secondInAppImage != null)
                    {
                        secondInAppImage.sprite = purchase.markOutlineSprite;
                    }

                    break;
                }
            }
        }

        private void OnPurchaseAction(bool isComplete, PurchaseInfo info)
        {
            // Any result that is not complete leaves the popup open so the player can retry or
            // close it.
            if (isComplete)
            {
                CloseScreen();
            }
        }
    }
}
