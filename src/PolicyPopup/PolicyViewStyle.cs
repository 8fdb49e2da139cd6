/*
 * Asset holding the sprites, font and colors that PolicyWindow.Style copies onto a window's
 * widgets; PolicyManager passes hypertextColor to the document loader instead.
 */
using UnityEngine;

namespace PolicyPopup
{
    public class PolicyViewStyle : ScriptableObject
    {
        public Sprite windowImageSprite;
        public Sprite loadingSprite;
        public Font textFont;
        public Color headerTextColor;
        public Color mainTextColor;
        public Color hypertextColor;
        public Sprite scrollbarBackSprite;
        public Sprite scrollbarHandleSprite;
        public Sprite agreeButtonSprite;
        public Sprite checkmarkSprite;
        public Color agreeTextColor;
        public Sprite okButtonSprite;
        public Color okTextColor;
    }
}
