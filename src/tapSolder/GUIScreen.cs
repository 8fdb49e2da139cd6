using UnityEngine;

namespace tapSolder
{
    /// <summary>
    /// Base of every screen and popup. GUIController shows and hides it; the screen reacts in
    /// OnShow and OnHide.
    /// </summary>
    public class GUIScreen : MonoBehaviour
    {
        public bool IsShowed { get; private set; }

        internal void Show()
        {
            gameObject.SetActive(true);
            IsShowed = true;
            OnShow();
        }

        internal void Hide()
        {
            IsShowed = false;
            OnHide();
            gameObject.SetActive(false);
        }

        protected virtual void OnShow()
        {
        }

        protected virtual void OnHide()
        {
        }
    }
}
