/*
 * Holds the widgets of one popup window and applies a style and content visibility to them through
 * two write-only properties. Every widget is null-checked, so a window that lacks some widgets can
 * still take the same style and toggles.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PolicyPopup
{
    public class PolicyWindow : MonoBehaviour
    {
        public Image windowImage;
        public Text headerText;
        public Text mainText;
        public HypertextContainer hrefContainer;
        public Image scrollbarBackImage;
        public Image scrollbarHandleImage;
        public Button agreeButton;
        public Image checkmarkImage;
        public Text agreeText;
        public Button okButton;
        public Text okText;

        /// <summary>
        /// Copies each sprite, the font and each color onto the matching widget; hypertextColor is
        /// not applied here.
        /// </summary>
        public PolicyViewStyle Style
        {
            set
            {
                if (windowImage != null) { windowImage.sprite = value.windowImageSprite; }
                if (headerText != null)
                {
                    headerText.font = value.textFont;
                    headerText.color = value.headerTextColor;
                }
                if (mainText != null)
                {
                    mainText.font = value.textFont;
                    mainText.color = value.mainTextColor;
                }
                if (agreeText != null)
                {
                    agreeText.font = value.textFont;
                    agreeText.color = value.agreeTextColor;
                }
                if (okText != null)
                {
                    okText.font = value.textFont;
                    okText.color = value.okTextColor;
                }
                if (scrollbarBackImage != null) { scrollbarBackImage.sprite = value.scrollbarBackSprite; }
                if (scrollbarHandleImage != null) { scrollbarHandleImage.sprite = value.scrollbarHandleSprite; }
                // GetComponentInChildren also searches the button's own GameObject and, with true,
                // inactive children, so the first Image found gets the sprite.
                if (agreeButton != null) { agreeButton.GetComponentInChildren<Image>(true).sprite = value.agreeButtonSprite; }
                if (okButton != null) { okButton.GetComponentInChildren<Image>(true).sprite = value.okButtonSprite; }
                if (checkmarkImage != null) { checkmarkImage.sprite = value.checkmarkSprite; }
            }
        }

        /// <summary>
        /// PolicyView turns this off while loading and on once loaded. windowImage,
        /// scrollbarHandleImage and hrefContainer are not toggled, so the window frame stays
        /// visible.
        /// </summary>
        public bool ContentEnabled
        {
            set
            {
                if (headerText != null) { headerText.gameObject.SetActive(value); }
                if (mainText != null) { mainText.gameObject.SetActive(value); }
                if (agreeText != null) { agreeText.gameObject.SetActive(value); }
                if (okText != null) { okText.gameObject.SetActive(value); }
                if (scrollbarBackImage != null) { scrollbarBackImage.gameObject.SetActive(value); }
                if (agreeButton != null) { agreeButton.gameObject.SetActive(value); }
                if (okButton != null) { okButton.gameObject.SetActive(value); }
                if (checkmarkImage != null) { checkmarkImage.gameObject.SetActive(value); }
            }
        }
    }
}
