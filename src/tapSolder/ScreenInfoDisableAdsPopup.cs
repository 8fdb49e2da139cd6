/*
 * A confirmation popup with a message, a continue button and a close button, configured through
 * one of two Init overloads. OnShow grows the panel and then the buttons in turn. CloseScreen
 * shrinks the panel, resets the buttons to zero scale and pops the screen from GUIController. One
 * overload runs the caller's actions; the other starts a store purchase.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace tapSolder
{
    public class ScreenInfoDisableAdsPopup : GUIScreen
    {
        [Header("Main ScreenScorePopup")]

        [Header("Buttons")]
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private Button continueButton;

        [Header("text")]
        [SerializeField]
        private TextMeshProUGUI messageText;

        [Header("Sound")]
        [SerializeField]
        private AudioClip buttonClickAudioClip;

        [SerializeField]
        private AudioClip openScreenAudioClip;

        [Header("Panel")]
        [SerializeField]
        private GameObject panelMainPopup;

        private void Start()
        {
            closeButton.onClick.RemoveAllListeners();
            // Start clears closeButton's listeners, so a close handler set by Init before Start's
            // first run is replaced with CloseScreen.
            closeButton.onClick.AddListener(CloseScreen);

            panelMainPopup.transform.localScale = Vector3.zero;

            closeButton.transform.localScale = Vector3.zero;
            continueButton.transform.localScale = Vector3.zero;
        }

        protected override void OnShow()
        {
            if (openScreenAudioClip != null)
            {
                SoundManager.PlaySound(openScreenAudioClip);
            }

            // The buttons are hidden again on each show so AnimGetButton can grow them in once
            // more.
            closeButton.transform.localScale = Vector3.zero;
            continueButton.transform.localScale = Vector3.zero;

            panelMainPopup.transform.LeanScale(Vector3.one, 0.25f);

            StartCoroutine(AnimGetButton());
        }

        IEnumerator AnimGetButton()
        {
            // The continue button appears at 0.25 s, after the panel's 0.25 s growth, and the
            // close button at 0.75 s.
            yield return new WaitForSeconds(0.25f);

            continueButton.transform.LeanScale(Vector3.one, 0.25f);

            yield return new WaitForSeconds(0.5f);

            closeButton.transform.LeanScale(Vector3.one, 0.25f);
        }

        public void Init(System.Action buttonOk, System.Action buttonClose, string message)
        {
            messageText.text = message;

            continueButton.onClick.RemoveAllListeners();
            continueButton.onClick.AddListener(() => 
            {
                if (buttonClickAudioClip != null)
                {
                    SoundManager.PlaySound(buttonClickAudioClip);
                }

                // buttonOk runs before the popup closes, and it is invoked without a null check.
                buttonOk();

                CloseScreen();
            });

            closeButton.onClick.RemoveAllListeners();

            // A null buttonClose falls back to CloseScreen. A supplied one runs instead, and this
            // popup does not close itself.
            if (buttonClose == null)
            {
                closeButton.onClick.AddListener(CloseScreen);
            }
            else
            {
                closeButton.onClick.AddListener(() =>
                {
                    if (buttonClickAudioClip != null)
                    {
                        SoundManager.PlaySound(buttonClickAudioClip);
                    }

                    buttonClose();
                });
            }
        }

        /// <summary>
        /// This overload leaves messageText unchanged. The purchase result goes straight to
        /// onPurchaseCompleted, and the popup neither closes nor changes on it.
        /// </summary>
        public void Init(string productId, System.Action<bool, PurchaseInfo> onPurchaseCompleted)
        {
            continueButton.onClick.RemoveAllListeners();
            continueButton.onClick.AddListener(() =>
            {
                if (buttonClickAudioClip != null)
                {
                    SoundManager.PlaySound(buttonClickAudioClip);
                }

                ShopManager.Instance.BuyProductID(productId, onPurchaseCompleted);
            });

            closeButton.onClick.RemoveAllListeners();
            closeButton.onClick.AddListener(CloseScreen);
        }

        private void CloseScreen()
        {
            if (buttonClickAudioClip != null)
            {
                SoundManager.PlaySound(buttonClickAudioClip);
            }

            panelMainPopup.transform.LeanScale(Vector3.zero, 0.25f);

            StartCoroutine(OnShowNextFrame());
        }

        IEnumerator OnShowNextFrame()
        {
            // The wait covers the 0.25 s shrink. The buttons are then hidden so the next show
            // starts them from zero.
            yield return new WaitForSeconds(0.25f);

            closeButton.transform.localScale = Vector3.zero;
            continueButton.transform.localScale = Vector3.zero;

            GUIController.Instance.PopScreen();
        }
    }
}
