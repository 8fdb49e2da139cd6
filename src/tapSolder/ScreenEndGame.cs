/*
 * Drives the end-of-level screen. SetEndMission picks the win or lose panel, then on show a
 * coroutine runs the rest of the sequence. For a lost level it offers a rewarded-video resume with
 * a five-step countdown. It then pushes the score popup, slides in the upgrade panel and finally
 * reveals the restart button. The sequence waits for panelResume to turn inactive, which happens
 * when the countdown ends, an ad fails or the screen hides. A completed rewarded video sets
 * TapSolderGame.IsResume before restarting, so the next game keeps its kill count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace tapSolder
{
    public class ScreenEndGame : GUIScreen
    {
        [Header("Main ScreenEndGame")]
        [SerializeField]
        private Button restartButton;
        [SerializeField]
        private GameObject panelWin;
        [SerializeField]
        private GameObject panelLose;
        [SerializeField]
        private GameObject panelRestart;
        [SerializeField]
        private GameObject panelUpgrade;
        [SerializeField]
        private GameObject panelTop;

        // resume

        [SerializeField]
        private GameObject panelResume;

        [SerializeField]
        private Button resumeButton;

        [SerializeField]
        private TextMeshProUGUI counterText;

        [SerializeField]
        private List<UpgradeButton> upgradeButtons;

        [SerializeField]
        private MoneyViewer moneyViewer;

        [Header("Sound")]
        [SerializeField]
        private AudioClip buttonClickAudioClip;

        [SerializeField]
        private AudioClip failedAudioClip;

        /// <summary>
        /// Set by SetEndMission before the screen shows. CanRestartEnumerator reads it to decide
        /// whether to offer a resume and which sound the score popup opens with.
        /// </summary>
        private bool isSuccessfulLevel;
        private Vector3 defaultPosUpgrade;

        /// <summary>
        /// Flipped at the end of each countdown, so with ads enabled an interstitial is shown on
        /// alternate countdowns. It is mirrored into TapSolderGame.needAds.
        /// </summary>
        public bool needAds;

        Coroutine onShowCoroutine;
        Coroutine counterCoroutine;
        Coroutine pulserCoroutine;

        private void Start()
        {
            restartButton.onClick.RemoveAllListeners();
            restartButton.onClick.AddListener(Restart);

            resumeButton.onClick.RemoveAllListeners();
            resumeButton.onClick.AddListener(Resume);
            panelResume.gameObject.SetActive(false);
            // Zero scale hides the resume button until CanRestartEnumerator grows it in.
            resumeButton.transform.localScale = Vector3.zero;
            
            foreach (var button in upgradeButtons)
            {
                button.Init();
            }
            moneyViewer.Init();
            // Captured once so each show can start the upgrade panel 500 units lower and tween it
            // back to this position.
            defaultPosUpgrade = panelUpgrade.transform.localPosition;
        }

        private void Resume()
        {
            if (buttonClickAudioClip != null)
            {
                SoundManager.PlaySound(buttonClickAudioClip);
            }

            // The countdown and pulse are stopped only when an ad is available. Without one, the
            // countdown keeps running and still closes the panel.
            if (AdmobController.Instance.IncentivizedAvailable())
            {
                StopCoroutine(counterCoroutine);
                StopCoroutine(pulserCoroutine);
                // Both FaildedAds callbacks just close the resume panel, which lets
                // CanRestartEnumerator move on to the score popup.
                RewardedAds.Instance.ShowRewardedVideo(null, ContinueGame, FaildedAds, FaildedAds);
            }
            else
            {
                ToastMessage.ShowCustom(CymeFen.DLocalizationManager.Instance.GetLocalText(RewardedAds.Instance.msgError));
            }
        }

        /// <summary>
        /// Hiding panelResume is the signal CanRestartEnumerator waits for. Counter also calls this
        /// when the countdown runs out.
        /// </summary>
        private void FaildedAds()
        {
            panelResume.SetActive(false);
        }

        private void ContinueGame()
        {
            // Stops the show sequence so it does not go on to push the score popup for a level
            // that is being resumed.
            StopCoroutine(onShowCoroutine);
            TapSolderGame.Instance.IsResume = true;
            Restart();
        }


        private void Update()
        {
            moneyViewer.UpdateMoney();
        }

        public void SetEndMission(bool isSuccessful)
        {
            panelUpgrade.SetActive(false);
            panelTop.SetActive(false);
            panelWin.SetActive(isSuccessful);
            panelLose.SetActive(!isSuccessful);
            panelRestart.SetActive(false);
            isSuccessfulLevel = isSuccessful;
        }

        protected override void OnShow()
        {
            onShowCoroutine = StartCoroutine(CanRestartEnumerator());
        }

        protected override void OnHide()
        {
            panelResume.gameObject.SetActive(false);
            resumeButton.transform.localScale = Vector3.zero;
        }

        private IEnumerator PulseResumer()
        {
            while (resumeButton.gameObject.activeSelf)
            {
                resumeButton.transform.LeanScale(Vector3.one * 1.2f, 0.3f);
                yield return new WaitForSeconds(0.3f);
                resumeButton.transform.LeanScale(Vector3.one * 1f, 0.3f);
                yield return new WaitForSeconds(0.3f);
            }
        }

        private IEnumerator Counter()
        {
            counterText.gameObject.SetActive(true);
           
            // Counts i from 4 down to 0 and displays i+1, so the player sees 5, 4, 3, 2, 1. Each
            // number stays for 0.8 seconds, about 4 seconds in total.
            for (int i = 4; i >=0; i--)
            {
                counterText.text = (i+1).ToString();

                // Cancelling the previous tween before resetting the scale to 0.8 keeps each
                // digit's pop from overlapping the last one.
                LeanTween.cancel(counterText.gameObject);
                counterText.gameObject.transform.localScale = Vector3.one * 0.8f;
                counterText.gameObject.transform.LeanScale(Vector3.one * 1.1f, 0.8f);

                yield return new WaitForSeconds(0.8f);
                
            }

            if (!DataManager.Instance.IsAdsDisabled && needAds)
            {
                AdmobController.Instance?.Show();
                Debug.Log("ADS show");
                needAds = false;
                TapSolderGame.Instance.needAds = false;
            }
            else
            {
                needAds = true;
                TapSolderGame.Instance.needAds = true;
            }

            FaildedAds();
        }

        IEnumerator CanRestartEnumerator()
        {
            panelResume.SetActive(false);
            resumeButton.transform.localScale = Vector3.zero;

            // Only a lost level gets the resume offer. On a win panelResume stays inactive, so the
            // wait below passes at once.
            if (!isSuccessfulLevel)
            {
                //Resume Panel
                panelResume.SetActive(true);
                if (failedAudioClip != null)
                {
                    SoundManager.PlaySound(failedAudioClip);
                }
                resumeButton.transform.localScale = Vector3.zero;
                resumeButton.transform.LeanScale(Vector3.one, 0.25f);
                yield return new WaitForSeconds(0.26f);

                pulserCoroutine = StartCoroutine(PulseResumer());
                counterCoroutine = StartCoroutine(Counter());

            }
            
            yield return null;
            // Continues only once the resume panel is closed by the countdown end, a failed ad or
            // OnHide.
            yield return new WaitUntil(() => { return !panelResume.activeSelf; });
            var screenResult = GUIController.Instance.FoundScreen<ScreenScorePopup>();
            screenResult.SetSoundOpen(isSuccessfulLevel);
            GUIController.Instance.PushScreen(screenResult);
            // The upgrade panel appears only after the score popup reports it is no longer showed.
            yield return new WaitUntil(() => { return !screenResult.IsShowed; });

            panelWin.SetActive(false);
            panelLose.SetActive(false);
            // For example, with a default local position of (0, 100, 0) the panel starts at (0,
            // -400, 0) and rises back in 0.25 seconds.
            panelUpgrade.transform.localPosition = defaultPosUpgrade - Vector3.up * 500f;
            panelUpgrade.transform.LeanMoveLocal(defaultPosUpgrade, 0.25f);
            panelUpgrade.SetActive(true);
            panelTop.SetActive(true);
            // Restart is held back until every screen pushed on the GUI stack is closed, such as
            // the free-coins popup from UpgradeButton.
            yield return new WaitUntil(() => { return GUIController.Instance.CountScreenInStack <= 0; });
            panelRestart.SetActive(true);
        }

        private void Restart()
        {
            // Hides this screen and clears through ControllerEmpty before GameManager starts a new
            // game. TapSolderGame.IsResume decides whether that game resumes.
            GUIController.Instance.HideScreen<ScreenEndGame>();
            TapSolderGame.Instance.ControllerEmpty.ClearEmpty();
            GameManager.Instance.StartGame(StateGameEnum.Game);
        }

    }
}
