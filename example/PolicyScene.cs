/*
 * Assembles the policy popup scene in code. It makes a localized text source, a manager object
 * carrying PolicyManager and DocLoader, and a canvas whose PolicyView gets four windows, a loading
 * image, an overlay image and one style asset. The manager is then wired to the loader, the text
 * source and the view, and gets one account whose languages all point at the given policy URL.
 * Window builds each window's child objects under names made from a prefix.
 */
using System.Collections.Generic;
using CymeFen;
using PolicyPopup;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Build index 0: the privacy policy popup, built as Unity's loader would build it from the
    /// scene file. Accepting the policy loads the next scene.
    /// </summary>
    public static class PolicyScene
    {
        public static void Build(string policyUrl)
        {
            GameScene.MainCamera();

            // AddComponent runs Awake while resource is still empty, so DTextSource skips Init
            // here and its table is only read when Init is called later.
            DTextSource textSource = new GameObject("TextSource").AddComponent<DTextSource>();
            textSource.resource = "Localization";
            // With this flag set, Init picks "en" for an English system, "ru" for Russian, and the
            // table's first language for any other.
            textSource.runtimeLanguageDefinition = true;

            GameObject managerObject = new GameObject("PolicyManager");
            PolicyManager manager = managerObject.AddComponent<PolicyManager>();
            DocLoader docLoader = managerObject.AddComponent<DocLoader>();

            Transform canvas = GameScene.Ui("PolicyCanvas", null).transform;
            PolicyView view = GameScene.Ui("PolicyView", canvas).AddComponent<PolicyView>();
            view.transitionsDuration = 0.5f;
            view.loadingDeltaRotation = -6f;
            // The landscape windows get prefixed part names and the portrait ones plain names, so
            // each of the four can be found by name.
            view.windowLandscape = Window("Landscape", view.transform, false);
            view.errorLandscape = Window("LandscapeError", view.transform, true);
            view.windowPortrait = Window("", view.transform, false);
            view.errorPortrait = Window("Error", view.transform, true);
            view.loadingImage = GameScene.Image("Loading", view.transform);
            view.overlayImage = GameScene.Image("Overlay", view.transform);
            // Opaque black: alpha is 1.
            view.overlayImage.color = new Color(0f, 0f, 0f, 1f);

            PolicyViewStyle style = ScriptableObject.CreateInstance<PolicyViewStyle>();
            style.name = "PolicyViewStyle";
            style.windowImageSprite = new Sprite("policy_window");
            style.loadingSprite = new Sprite("policy_loading");
            style.textFont = new Font("Roboto");
            style.headerTextColor = new Color(0.1f, 0.1f, 0.1f, 1f);
            style.mainTextColor = new Color(0.25f, 0.25f, 0.25f, 1f);
            style.hypertextColor = new Color(0.1f, 0.4f, 0.9f, 1f);
            style.scrollbarBackSprite = new Sprite("policy_scrollbar_back");
            style.scrollbarHandleSprite = new Sprite("policy_scrollbar_handle");
            style.agreeButtonSprite = new Sprite("policy_checkbox");
            style.checkmarkSprite = new Sprite("policy_checkmark");
            style.agreeTextColor = new Color(0.1f, 0.1f, 0.1f, 1f);
            style.okButtonSprite = new Sprite("policy_button");
            style.okTextColor = Color.white;
            // The list holds one style, so index 0 is the only valid style index for the manager
            // and the account.
            view.styles = new List<PolicyViewStyle> { style };

            manager.docLoader = docLoader;
            manager.textSource = textSource;
            manager.view = view;
            // Portrait selects the windowPortrait and errorPortrait pair, the ones with the plain
            // part names.
            manager.viewOrientation = PolicyViewOrientation.Portrait;
            manager.viewStyleIndex = 0;
            manager.accountIndex = 0;
            // One account, index 0, matching accountIndex.
            manager.accountDatas = new List<PolicyManager.AccountData>
            {
                new PolicyManager.AccountData
                {
                    name = "TapSolder",
                    package = "com.example.tapsolder",
                    viewStyleIndex = 0,
                    policyLanguages = new List<string> { "en", "ru" },
                    neededLanguages = new List<bool> { true, true },
                    localUrls = new List<string> { policyUrl, policyUrl },
                },
            };
        }

        /// <summary>
        /// A policy window (header, scrolled text with its links, agree box, OK) or an error
        /// window (message and retry button). Part names start with prefix so all four windows
        /// can be told apart; the portrait ones, which the scene uses, have the plain names.
        /// </summary>
        private static PolicyWindow Window(string prefix, Transform parent, bool error)
        {
            // The error flag picks between a message-and-retry layout and the full policy layout.
            GameObject windowObject = GameScene.Ui("PolicyWindow" + prefix, parent);
            PolicyWindow window = windowObject.AddComponent<PolicyWindow>();
            window.windowImage = windowObject.AddComponent<Image>();
            if (error)
            {
                window.mainText = GameScene.Text(prefix + "Text", windowObject.transform, "");
                // The portrait error window's button is plain "TryAgain", while "LandscapeError"
                // gives "LandscapeErrorTryAgain".
                window.okButton = GameScene.Button(prefix == "Error" ? "TryAgain" : prefix + "TryAgain", windowObject.transform);
                // The label's name comes from the button's, for example "TryAgainText".
                window.okText = GameScene.Text(window.okButton.name + "Text", window.okButton.transform, "");
                return window;
            }
            window.headerText = GameScene.Text(prefix + "Header", windowObject.transform, "");
            window.scrollbarBackImage = GameScene.Image(prefix + "Scrollbar", windowObject.transform);
            // The handle is parented to the scrollbar background, not to the window.
            window.scrollbarHandleImage = GameScene.Image(prefix + "ScrollbarHandle", window.scrollbarBackImage.transform);
            window.mainText = GameScene.Text(prefix + "PolicyText", windowObject.transform, "");
            // The link container sits under the policy text, and HypertextContainer.Add puts one
            // child button per link under it, named after the link's label.
            window.hrefContainer = GameScene.Ui(prefix + "Links", window.mainText.transform).AddComponent<HypertextContainer>();
            window.agreeButton = GameScene.Button(prefix + "Agree", windowObject.transform);
            window.checkmarkImage = GameScene.Image(prefix + "Checkmark", window.agreeButton.transform);
            window.agreeText = GameScene.Text(prefix + "AgreeText", window.agreeButton.transform, "");
            window.okButton = GameScene.Button(prefix + "Ok", windowObject.transform);
            window.okText = GameScene.Text(prefix + "OkText", window.okButton.transform, "");
            return window;
        }
    }
}
