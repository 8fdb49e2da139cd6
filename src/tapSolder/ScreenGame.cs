/*
 * Runs the in-game HUD. It initialises booster buttons and viewers, refreshes lives, money and
 * level progress every frame, and keeps a banner spacer sized to the current ad banner. The top
 * and bottom panels and the fill of complitePanel are parked off-screen at start and animated in
 * on each show. The CloseScreen coroutine animates them out before another screen replaces this
 * one. The tap zones are reset on show and hide, so no press carries over between screens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using CymeFen;

namespace tapSolder
{
    public class ScreenGame : GUIScreen
    {
        [Header("Main ScreenGame")]
        [SerializeField]
        private List<ZoneTapControlPlayer> zoneTapList;

        [SerializeField]
        private List<BoosterButton> boosterButtons;

        [SerializeField]
        private LiveViewer liveViewer;

        [SerializeField]
        private LevelViewer levleCompleteViewer;

        [SerializeField]
        private MoneyViewer moneyViewer;

        [SerializeField]
        private LayoutElement bannerContainer;

        [SerializeField]
        private TextMeshProUGUI counterText;

        [Header("Panels")]
        [SerializeField]
        private GameObject topPanel;
        [SerializeField]
        private GameObject bottomPanel;
        [SerializeField]
        private Image complitePanel;

        [Header("Sound")]
        [SerializeField]
        private AudioClip musicAudioClip;

        public List<ZoneTapControlPlayer> ZoneTapList => zoneTapList;

        private void Start()
        {
            foreach (var boosterButton in boosterButtons)
            {
                boosterButton.Init();
            }
            liveViewer.Init();
            moneyViewer.Init();
            levleCompleteViewer.Init();
            SoundManager.PlayMusic(musicAudioClip, 1, true, true); 
            // Subscribes to banner height changes, so the spacer follows later banner updates as
            // well as the value read in OnShow.
            AdmobController.Instance.OnSetAdBannerHeight += SetBannerContainer;
            // Zero-duration moves park the top panel 150 units up and the bottom panel 250 down,
            // the positions OnShow slides them back from.
            topPanel.GetComponent<RectTransform>().LeanMove(Vector3.up * 150, 0);
            bottomPanel.GetComponent<RectTransform>().LeanMove(Vector3.up * -250, 0);
            // A zero-length tween from 1 to 0 empties complitePanel at once, so OnShow can fill
            // it.
            LeanTween.value(gameObject, 1, 0f, 0f).setOnUpdate(v => complitePanel.fillAmount = v);
        }

        private void SetBannerContainer(float height)
        {
            // A height of zero or less hides the spacer. A positive height becomes its minimum
            // layout height.
            if (height > 0)
            {
                bannerContainer.gameObject.SetActive(true);
                bannerContainer.minHeight = height;
            }
            else
            {
                bannerContainer.gameObject.SetActive(false);
            }
        }

        private void Update()
        {
            liveViewer.UpdateLivesInfo();
            moneyViewer.UpdateMoney();
            levleCompleteViewer.UpdateInfo();
        }

        protected override void OnShow()
        {
            foreach (var zone in ZoneTapList)
            {
                // Resetting sends a release to each zone's listeners, so they never see a press
                // left open across screens.
                zone.ResetClick();
            }
            SetBannerContainer(AdmobController.Instance.AdBannerHeight);
            topPanel.GetComponent<RectTransform>().LeanMove(Vector3.zero, 0.25f);
            bottomPanel.GetComponent<RectTransform>().LeanMove(Vector3.zero, 0.25f);
            LeanTween.value(gameObject, 0f, 1f, 0.5f).setOnUpdate(v => complitePanel.fillAmount = v);
        }

        protected override void OnHide()
        {
            foreach (var zone in ZoneTapList)
            {
                zone.ResetClick();
            }
        }

        public void ShowCounter(string textCounter)
        {
            // A null text hides the counter. Any other string is shown with the same 0.8 to 1.1
            // scale pop.
            if (textCounter == null)
            {
                counterText.gameObject.SetActive(false);
                return;
            }
            counterText.gameObject.SetActive(true);

            counterText.text = textCounter;

            counterText.gameObject.transform.localScale = Vector3.one * 0.8f;
            counterText.gameObject.transform.LeanScale(Vector3.one * 1.1f, 0.8f);
        }

        public void OpenNewScreen(GUIScreen newScreen)
        {
            StartCoroutine(CloseScreen(newScreen));
        }

        IEnumerator CloseScreen(GUIScreen newScreen)
        {
            topPanel.GetComponent<RectTransform>().LeanMove(Vector3.up * 150, 0.25f);
            bottomPanel.GetComponent<RectTransform>().LeanMove(Vector3.up * -250, 0.25f);
            LeanTween.value(gameObject, 1f, 0f, 0.25f).setOnUpdate(v => complitePanel.fillAmount = v);
            // Waits 0.26 seconds, just past the 0.25-second exit tweens, before swapping screens.
            yield return new WaitForSeconds(0.26f);
            GUIController.Instance.HideScreen<ScreenGame>();
            GUIController.Instance.ShowScreen(newScreen, false);
        }
    }
}
