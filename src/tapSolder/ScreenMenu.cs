/*
 * Main menu screen that animates its buttons and logo in when shown. It wires buttons to start the
 * game, toggle sound and music, open links, buy no-ads, and slide a settings group open or closed.
 * Awake sets the hidden starting poses that ShowDefaultAnim tweens from, and Start binds the
 * buttons and reads the saved sound and music values. canClick lets only one settings slide run at
 * a time. StartGame waits for any running slide, closes settings if they are open, animates
 * everything out, then hands control to GameManager.
 */
using UnityEngine;
using UnityEngine.UI;
using DragonBones;

namespace tapSolder
{
    public class ScreenMenu : GUIScreen
    {
		[Header("Main ScreenMenu")]
        [Header("Buttons")]
        [SerializeField] private Button startGameButton;
        [SerializeField] private Button buyNoAdsButton;
        [SerializeField] private Button settingOpenButton;
        [SerializeField] private Button moreGameButton;
        [SerializeField] private Button settingCloseButton;
        [SerializeField] private Button settingSoundButton;
        [SerializeField] private Button settingMusicButton;
        [SerializeField] private Button privatePolicyButton;

        [Header("Panels")]
        [SerializeField] private GameObject noAdsPanel;
        [SerializeField] private GameObject settingOpenPanel;
        [SerializeField] private GameObject settingClosePanel;

        [Header("Sprites")]
        [SerializeField] private Image settingSoundImage;
        [SerializeField] private Sprite settingSoundOn;
        [SerializeField] private Sprite settingSoundOff;
        [Space]
        [SerializeField] private Image settingMusicImage;
        [SerializeField] private Sprite settingMusicOn;
        [SerializeField] private Sprite settingMusicOff;

        [Header("Other")]
        [SerializeField] private string moreGameUrl;
        [SerializeField] private string privacyUrl;
        [SerializeField] private UnityArmatureComponent _armatureComponentLogo;

        [Header("Sound")]
        [SerializeField] private AudioClip musicAudioClip;
        [SerializeField] private AudioClip buttonClickAudioClip;


        // == Private ==
        private bool openSetting;
        private bool canClick;
        private Vector3 defPosMusicButton;
        private Vector3 defPosSoundButton;
        private DragonBones.AnimationState _activateState;
        /// <summary>
        /// These timings are set in the inspector. time1 is the length of each settings tween, and
        /// sums of time1, time2 and time3 are the gaps between the staggered steps.
        /// </summary>
        public float time1, time2, time3;

        /// <summary>
        /// Places elements in their hidden poses: the two buttons are scaled to zero, the settings
        /// button is shifted 150 right, and the no-ads panel is shifted 500 down. A LeanMove with
        /// duration 0 places the element immediately.
        /// </summary>
        private void Awake()
        {
            startGameButton.transform.localScale = Vector3.zero;
            moreGameButton.transform.localScale = Vector3.zero;
            _armatureComponentLogo.transform.localScale = Vector3.one * 120f;
            settingOpenButton.GetComponent<RectTransform>().LeanMove(Vector3.right * 150f, 0);
            noAdsPanel.GetComponent<RectTransform>().LeanMove(Vector3.up * -500f, 0);
            canClick = true;
        }

        private void Start()
        {
            // Clears listeners added from script before binding each button, so running this again
            // does not stack handlers.
            startGameButton.onClick.RemoveAllListeners();
            startGameButton.onClick.AddListener(StartGame);

            settingOpenButton.onClick.RemoveAllListeners();
            settingOpenButton.onClick.AddListener(() => OpenSetting(true));

            settingCloseButton.onClick.RemoveAllListeners();
            settingCloseButton.onClick.AddListener(() => OpenSetting(false));

            moreGameButton.onClick.RemoveAllListeners();
            moreGameButton.onClick.AddListener(OpenMoreGame);

            settingSoundButton.onClick.RemoveAllListeners();
            settingSoundButton.onClick.AddListener(ChangeSound);

            settingMusicButton.onClick.RemoveAllListeners();
            settingMusicButton.onClick.AddListener(ChangeMusic);

            privatePolicyButton.onClick.RemoveAllListeners();
            privatePolicyButton.onClick.AddListener(OpenPrivatePolicy);

            openSetting = false;

            // The on sprite is shown whenever the stored value is greater than 0.
            settingSoundImage.sprite = Singleton<DataManager>.Instance.SoundValue > 0 ? settingSoundOn : settingSoundOff;
            settingMusicImage.sprite = Singleton<DataManager>.Instance.MusicValue > 0 ? settingMusicOn : settingMusicOff;
        }

        /// <summary>
        /// Slides the panel in, then rocks it between 1 and 0 degrees every second. The loop only
        /// checks activeSelf after a full two-second cycle, so it stops within two seconds of the
        /// panel being deactivated.
        /// </summary>
        private System.Collections.IEnumerator StartAnimNoAds()
        {
            noAdsPanel.GetComponent<RectTransform>().LeanMove(Vector3.zero, .25f);
            yield return new WaitForSeconds(.3f);
            while (noAdsPanel.activeSelf)
            {
                noAdsPanel.transform.LeanRotate(new Vector3(0, 0, 1f), 1f);
                yield return new WaitForSeconds(1);
                noAdsPanel.transform.LeanRotate(new Vector3(0, 0, 0f), 1f);
                yield return new WaitForSeconds(1);
            }
        }

        private void OpenPrivatePolicy()
        {
            SoundManager.PlaySound(buttonClickAudioClip);
            Application.OpenURL(privacyUrl);
        }

        private void ChangeMusic()
        {
            SoundManager.PlaySound(buttonClickAudioClip);
            // Any positive value becomes 0 and 0 becomes 1; a stored 0.5, for instance, turns
            // music off. The sprite is then re-read from DataManager rather than taken from the
            // computed value.
            var value = Singleton<DataManager>.Instance.MusicValue > 0f ? 0 : 1;
            Singleton<DataManager>.Instance.SetMusicValue(value, true);
            settingMusicImage.sprite = Singleton<DataManager>.Instance.MusicValue > 0 ? settingMusicOn : settingMusicOff;
        }

        private void ChangeSound()
        {
            SoundManager.PlaySound(buttonClickAudioClip);
            var value = Singleton<DataManager>.Instance.SoundValue > 0 ? 0 : 1;
            Singleton<DataManager>.Instance.SetSoundValue(value, true);
            settingSoundImage.sprite = Singleton<DataManager>.Instance.SoundValue > 0f ? settingSoundOn : settingSoundOff;
        }

        private void OpenMoreGame()
        {
            SoundManager.PlaySound(buttonClickAudioClip);
            Application.OpenURL(moreGameUrl);
        }

        /// <summary>
        /// Clicks are ignored while a slide is running. canClick comes back only at the end of
        /// AnimationButtonSetting, and the open button's panel stays hidden while settings are
        /// open.
        /// </summary>
        private void OpenSetting(bool open)
        {
            if (!canClick) return;
            canClick = false;
            SoundManager.PlaySound(buttonClickAudioClip);
            openSetting = open;
            StartCoroutine(AnimationButtonSetting(open));
            settingOpenPanel.gameObject.SetActive(!open);
        }

        /// <summary>
        /// Opening snaps the three buttons to their offsets and slides in sound, then music, then
        /// privacy. With time1 0.2 and time2 and time3 each 0.1, canClick returns after 0.8
        /// seconds, while privacy's 0.6-second tween is still moving.
        /// </summary>
        private System.Collections.IEnumerator AnimationButtonSetting(bool isOpen)
        {
            if (isOpen)
            {
                settingClosePanel.gameObject.SetActive(true);
                privatePolicyButton.GetComponent<RectTransform>().LeanMove(Vector3.right * 450f, 0);
                settingMusicButton.GetComponent<RectTransform>().LeanMove(Vector3.right * 120f, 0);
                settingSoundButton.GetComponent<RectTransform>().LeanMove(Vector3.right * 120f, 0);

                settingSoundButton.GetComponent<RectTransform>().LeanMove(Vector3.zero, time1);
                yield return new WaitForSeconds(time1 + time2 + time3);
                settingMusicButton.GetComponent<RectTransform>().LeanMove(Vector3.zero, time1);
                yield return new WaitForSeconds(time1 + time2 + time3);
                privatePolicyButton.GetComponent<RectTransform>().LeanMove(Vector3.zero, time1 * 3f);
            }
            else
            {
                // Closing runs in the reverse order, waiting time1 plus time2 after each step. The
                // panel is disabled after three such waits, which is the delay OnShowNextFrame
                // relies on.
                privatePolicyButton.GetComponent<RectTransform>().LeanMove(Vector3.right * 450f, time1);
                yield return new WaitForSeconds(time1 + time2);
                settingMusicButton.GetComponent<RectTransform>().LeanMove(Vector3.right * 120f, time1);
                yield return new WaitForSeconds(time1 + time2);
                settingSoundButton.GetComponent<RectTransform>().LeanMove(Vector3.right * 120f, time1);
                yield return new WaitForSeconds(time1 + time2);
                settingClosePanel.gameObject.SetActive(false);

            }
            canClick = true;
        }

        /// <summary>
        /// Rebinds the no-ads purchase and starts the menu music looping. The no-ads panel and its
        /// rocking animation appear only while ads are not disabled.
        /// </summary>
        protected override void OnShow()
        {
            CreateInApp();
            SoundManager.PlayMusic(musicAudioClip, 1f, true, true, 0.0f, 0.0f);
            noAdsPanel.gameObject.SetActive(!Singleton<DataManager>.Instance.IsAdsDisabled);
            StartCoroutine(ShowDefaultAnim());
            if (!Singleton<DataManager>.Instance.IsAdsDisabled)
            {
                StartCoroutine(StartAnimNoAds());
            }
        }

        /// <summary>
        /// Logo and buttons tween to full size over 0.5 seconds. After 0.25 seconds the logo's
        /// "explosion" animation fades in partway through that growth.
        /// </summary>
        private System.Collections.IEnumerator ShowDefaultAnim()
        {
            settingOpenButton.GetComponent<RectTransform>().LeanMove(Vector3.zero, time1);
            startGameButton.transform.LeanScale(Vector3.one, .5f);
            moreGameButton.transform.LeanScale(Vector3.one, .5f);
            _armatureComponentLogo.transform.LeanScale(Vector3.one * 120f, .5f);
            defPosMusicButton = settingMusicButton.transform.localPosition;
            defPosSoundButton = settingSoundButton.transform.localPosition;
            yield return new WaitForSeconds(.25f);
            _activateState = _armatureComponentLogo.animation.FadeIn("explosion", -1.0f, 1, 0, null, AnimationFadeOutMode.SameGroup);
            _activateState.resetToPose = false;
            _activateState.autoFadeOutTime = _activateState.fadeTotalTime;
        }

        /// <summary>
        /// Binds the buy button to the first NoAds product in the purchase config and stops there.
        /// If no such product exists, the button keeps whatever listeners it had.
        /// </summary>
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
                        SoundManager.PlaySound(buttonClickAudioClip);
                        Singleton<ShopManager>.Instance.BuyProductID(purchase.productId, OnPurchaseAction);
                    });

                    return;
                }
            }
        }

        /// <summary>
        /// On success, visibility is re-read from DataManager instead of the panel being hidden
        /// directly.
        /// </summary>
        private void OnPurchaseAction(bool isComplete, PurchaseInfo info)
        {
            if (isComplete)
            {
                noAdsPanel.gameObject.SetActive(!Singleton<DataManager>.Instance.IsAdsDisabled);
            }
        }

        /// <summary>
        /// The click sound plays at once, even if the coroutine then has to wait for a running
        /// settings slide.
        /// </summary>
        private void StartGame()
        {
            SoundManager.PlaySound(buttonClickAudioClip);
            StartCoroutine(OnShowNextFrame());
        }

        /// <summary>
        /// Lets a running settings slide finish, then closes settings and waits (time1+time2)*3,
        /// which is the length of the three-step close slide, before hiding the menu.
        /// </summary>
        private System.Collections.IEnumerator OnShowNextFrame()
        {
            yield return new WaitUntil(() => canClick);
            if (openSetting)
            {
                OpenSetting(false);
                yield return new WaitForSeconds((time1 + time2) * 3f);
            }

            // Reverses the Awake hidden poses: the settings button slides right, the buttons and
            // logo shrink, and the no-ads panel drops 500.
            settingOpenButton.GetComponent<RectTransform>().LeanMove(Vector3.right * 120f, .25f);
            settingOpenButton.GetComponent<RectTransform>().LeanMove(Vector3.right * 120f, .25f);

            startGameButton.transform.LeanScale(Vector3.zero, .25f);
            moreGameButton.transform.LeanScale(Vector3.zero, .25f);
            _armatureComponentLogo.transform.LeanScale(Vector3.zero, .25f);

            noAdsPanel.transform.GetComponent<RectTransform>().LeanMove(Vector3.up * -500f, .25f);
            // The 0.3-second wait outlasts the 0.25-second tweens, so the exit animation finishes
            // before the screen is hidden.
            yield return new WaitForSeconds(.3f);
            
            Singleton<GUIController>.Instance.HideScreen<ScreenMenu>();
            Singleton<GameManager>.Instance.StartGame(StateGameEnum.Game);
        }
    }
}
