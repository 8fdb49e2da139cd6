/*
 * Runs the policy popup scene. If acceptance is already stored in PlayerPrefs, it loads the next
 * scene in build order. Otherwise it sets up the view for the selected account and loads the
 * policy document, retrying on timeout or failure, then waits for the view to report acceptance.
 * Start and the view's retry callback share the retryLoading flag, while Update advances the timer
 * that the loading wait checks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PolicyPopup
{
    public class PolicyManager : MonoBehaviour
    {
        [System.Serializable]
        public class AccountData
        {
            public string name;
            public string package;
            public int viewStyleIndex;
            public List<string> policyLanguages;
            public List<bool> neededLanguages;
            public List<string> localUrls;
        }

        public DocLoader docLoader;
        public CymeFen.DTextSource textSource;
        public PolicyView view;
        public PolicyViewOrientation viewOrientation;
        public int viewStyleIndex;

        public int accountIndex;
        public List<AccountData> accountDatas;
        public bool allowPolicyOnAnyScreen;

        public const string PREFS_KEY = "PrivacyPolicyAccepted";
        /// <summary>
        /// Null until first read, so PlayerPrefs is read only once; the setter updates both the
        /// stored value and the cache.
        /// </summary>
        private bool? m_isPolicyAccepted;
        private bool IsPolicyAccepted
        {
            get
            {
                if (!m_isPolicyAccepted.HasValue)
                {
                    m_isPolicyAccepted = PlayerPrefs.GetInt(PREFS_KEY, 0) == 1;
                }
                return m_isPolicyAccepted.Value;
            }
            set
            {
                PlayerPrefs.SetInt(PREFS_KEY, value ? 1 : 0);
                m_isPolicyAccepted = value;
            }
        }

        private const float LOADING_TIME_OUT = 10.0f;
        private float docLoadingTimer;

        private void TryLoadNextScene()
        {
            if (IsPolicyAccepted)
            {
                // Relies on the scene to show after the popup coming next in build order.
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
            }
        }

        void Awake()
        {
            TryLoadNextScene();
        }

        IEnumerator Start()
        {
            bool retryLoading;

            AccountData account = accountDatas[accountIndex];

            view.Init(viewOrientation, view.styles[account.viewStyleIndex], textSource);
            view.OnUserRetriesLoading = () =>
            {
                retryLoading = true;
            };
            view.OnUserAcceptsPolicy = AcceptPolicy;

            // Example: if the language sits at index 1 but neededLanguages[1] is false, or the
            // language is not listed at all, localUrls[0] is used.
            int index = account.policyLanguages.IndexOf(textSource.language);
            string supportUrl;
            if (index >= 0 && account.neededLanguages[index])
                supportUrl = account.localUrls[index];
            else
                supportUrl = account.localUrls[0];

            // Only a true Result ends the loop; false, or a Result still unset at the timeout,
            // goes to the error window and waits for a retry.
            while (docLoader.Result != true)
            {
                view.StartLoading();
                docLoader.Init(supportUrl, view.styles[account.viewStyleIndex].hypertextColor, view.HrefContainer);
                docLoadingTimer = 0;
                // Waits until the loader sets Result or until Update has accumulated ten seconds
                // since the reset above.
                yield return new WaitWhile(() => !docLoader.Result.HasValue && docLoadingTimer < LOADING_TIME_OUT);

                if (docLoader.Result != true)
                {
                    view.EndLoading();

                    // Reset before waiting so that an earlier click cannot skip this wait; the
                    // error window's button sets it back to true.
                    retryLoading = false;
                    yield return new WaitUntil(() => retryLoading);
                }
            }

            view.EndLoading(docLoader.LoadedHeader, docLoader.LoadedText);
        }

        private void Update()
        {
            docLoadingTimer += Time.deltaTime;
        }

        void AcceptPolicy()
        {
            IsPolicyAccepted = true;
            TryLoadNextScene();
        }
    }
}
