/*
 * Shows the policy popup with its loading, error and loaded states for one orientation.
 * PolicyManager calls Init, then StartLoading and EndLoading. Those calls and the OK button only
 * queue a state, and Update applies it on the next frame by toggling the windows and the spinner.
 * Update also fades a full-screen overlay out while the popup is in use and back in after
 * acceptance, then invokes OnUserAcceptsPolicy once the overlay is fully opaque. The error
 * window's button forwards to OnUserRetriesLoading.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PolicyPopup
{
    public class PolicyView : MonoBehaviour
    {
        private enum State
        {
            None,
            Loading,
            Error,
            Loaded,
            Done,
        }

        /// <summary>
        /// m_currentState is the state already applied; m_nextState holds a request that Update has
        /// not yet applied.
        /// </summary>
        private State? m_currentState;
        private State? m_nextState;

        private State CurrentState
        {
            get
            {
                if (!m_currentState.HasValue)
                {
                    m_currentState = State.None;
                }
                return m_currentState.Value;
            }
            set
            {
                // Only queues the change. Setting it twice before Update keeps the last value, and
                // setting the already applied state is ignored.
                if (m_currentState != value) { m_nextState = value; }
            }
        }

        [Header("Animation")]
        public Image overlayImage;
        public float transitionsDuration;

        public Image loadingImage;
        public float loadingDeltaRotation;

        [Header("Windows")]
        public PolicyWindow windowLandscape;
        public PolicyWindow errorLandscape;
        public PolicyWindow windowPortrait;
        public PolicyWindow errorPortrait;

        [Header("Styles")]
        public List<PolicyViewStyle> styles;

        // Action to call if the user wants to retry loading
        public System.Action OnUserRetriesLoading;

        // Action to call if the user accepts the policy
        public System.Action OnUserAcceptsPolicy;

        /// <summary>
        /// Both keep the overlay's authored RGB and differ only in alpha, so a fade changes
        /// transparency alone.
        /// </summary>
        private Color overlayColorTransparent;
        private Color overlayColorOpaque;

        private PolicyWindow window;
        private PolicyWindow errorWindow;

        private bool m_isChecked;
        /// <summary>
        /// Checking the agree box shows the OK button and unchecking hides it, so the policy can
        /// only be accepted after agreeing.
        /// </summary>
        private bool IsChecked
        {
            get
            {
                return m_isChecked;
            }
            set
            {
                window.checkmarkImage.enabled = value;
                window.okButton.gameObject.SetActive(value);
                m_isChecked = value;
            }
        }

        public HypertextContainer HrefContainer
        {
            get
            {
                return window.hrefContainer;
            }
        }

        public void Init(PolicyViewOrientation orientation, PolicyViewStyle style, CymeFen.DTextSource textSource)
        {
            switch(orientation)
            {
                case PolicyViewOrientation.Landscape:
                    window = windowLandscape;
                    errorWindow = errorLandscape;
                    break;
                case PolicyViewOrientation.Portrait:
                    window = windowPortrait;
                    errorWindow = errorPortrait;
                    break;
            }
            // All four windows start hidden; Update shows the selected ones when it applies a
            // state.
            windowLandscape.gameObject.SetActive(false);
            errorLandscape.gameObject.SetActive(false);
            windowPortrait.gameObject.SetActive(false);
            errorPortrait.gameObject.SetActive(false);

            window.Style = style;
            errorWindow.Style = style;
            window.headerText.text = string.Empty;
            window.mainText.text = string.Empty;
            window.agreeText.text = textSource.GetLocalText("agree");
            window.okText.text = textSource.GetLocalText("button_ok");
            errorWindow.mainText.text = textSource.GetLocalText("no_connection");
            errorWindow.okText.text = textSource.GetLocalText("try_again");

            // Listeners are cleared first so that calling Init again does not add duplicate
            // handlers.
            window.agreeButton.onClick.RemoveAllListeners();
            window.agreeButton.onClick.AddListener(() =>
            {
                IsChecked = !IsChecked;
            });

            window.okButton.onClick.RemoveAllListeners();
            window.okButton.onClick.AddListener(() =>
            {
                CurrentState = State.Done;
            });

            errorWindow.okButton.onClick.RemoveAllListeners();
            errorWindow.okButton.onClick.AddListener(() =>
            {
                OnUserRetriesLoading?.Invoke();
            });

            overlayColorTransparent = new Color(overlayImage.color.r, overlayImage.color.g, overlayImage.color.b, 0f);
            overlayColorOpaque = new Color(overlayImage.color.r, overlayImage.color.g, overlayImage.color.b, 1f);
            // The overlay starts opaque, and with raycastTarget off, clicks reach the windows
            // while Update fades it out.
            overlayImage.color = overlayColorOpaque;
            overlayImage.raycastTarget = false;

            loadingImage.sprite = style.loadingSprite;
            loadingImage.gameObject.SetActive(true);
        }

        public void StartLoading()
        {
            CurrentState = State.Loading;
        }

        public void EndLoading(string header = null, string main = null)
        {
            // A missing header or body counts as a failed load, so calling EndLoading with no
            // arguments shows the error window.
            if (string.IsNullOrEmpty(main) || string.IsNullOrEmpty(header))
            {
                CurrentState = State.Error;
            }
            else
            {
                window.headerText.text = header;
                window.mainText.text = main;
                CurrentState = State.Loaded;
            }
        }

        private void Update()
        {
            // Applies a queued state once; when the request equals the applied state, nothing is
            // toggled.
            if (m_nextState.HasValue && m_nextState != CurrentState)
            {
                switch (m_nextState)
                {
                    case State.Loading:
                        window.gameObject.SetActive(true);
                        window.ContentEnabled = false;
                        loadingImage.gameObject.SetActive(true);
                        errorWindow.gameObject.SetActive(false);
                        break;
                    case State.Error:
                        window.gameObject.SetActive(false);
                        loadingImage.gameObject.SetActive(false);
                        errorWindow.gameObject.SetActive(true);
                        break;
                    case State.Loaded:
                        window.gameObject.SetActive(true);
                        window.ContentEnabled = true;
                        // Each successful load starts unchecked, which hides OK until the user
                        // agrees again.
                        IsChecked = false;
                        loadingImage.gameObject.SetActive(false);
                        errorWindow.gameObject.SetActive(false);
                        break;
                    case State.Done:
                        // From here the overlay blocks input while it fades back in.
                        overlayImage.raycastTarget = true;
                        break;
                    default:
                        break;
                }
                m_currentState = m_nextState;
            }

            if (CurrentState != State.Done)
            {
                if (overlayImage.color.a > 0f)
                {
                    // Color.Lerp clamps t to 0..1, so alpha drops by deltaTime/transitionsDuration
                    // each frame. With 0.5 s and 0.02 s frames it goes 1, 0.96, 0.92 and reaches 0
                    // after 25 frames.
                    overlayImage.color = Color.Lerp(overlayColorTransparent, overlayColorOpaque, overlayImage.color.a - (Time.deltaTime / transitionsDuration));
                }
            }
            else if (overlayImage.color.a < 1f)
            {
                overlayImage.color = Color.Lerp(overlayColorTransparent, overlayColorOpaque, overlayImage.color.a + (Time.deltaTime / transitionsDuration));
                // Clamping makes alpha exactly 1 on the last step, so this holds once and the
                // callback fires a single time, since later frames skip the enclosing branch.
                if (overlayImage.color.a == 1f)
                {
                    OnUserAcceptsPolicy?.Invoke();
                }
            }

            if (CurrentState == State.Loading)
            {
                // Turns by loadingDeltaRotation degrees per frame, not per second, so the spin
                // speed follows the frame rate.
                loadingImage.transform.Rotate(Vector3.forward, loadingDeltaRotation, Space.World);
            }
        }
    }
}
