using System.Collections.Generic;
using UnityEngine;

namespace tapSolder
{
    /// <summary>
    /// Holds the scene's screens: shows one and hides the rest, or stacks popups over what is shown.
    /// </summary>
    public class GUIController : Singleton<GUIController>
    {
        [SerializeField]
        private List<GUIScreen> screens;

        private Stack<GUIScreen> stackScreens = new Stack<GUIScreen>();

        public int CountScreenInStack => stackScreens.Count;

        public T FoundScreen<T>() where T : GUIScreen
        {
            return screens.Find(screen => screen is T) as T;
        }

        /// <summary>
        /// Shows T and hides every other active screen.
        /// </summary>
        public void ShowScreen<T>() where T : GUIScreen
        {
            ShowScreen(FoundScreen<T>(), true);
        }

        public void ShowScreen(GUIScreen screen, bool hideOthers)
        {
            if (hideOthers)
            {
                foreach (var other in screens)
                {
                    if (other != screen && other.gameObject.activeSelf)
                    {
                        other.Hide();
                    }
                }
            }

            screen.Show();
        }

        public void HideScreen<T>() where T : GUIScreen
        {
            FoundScreen<T>().Hide();
        }

        /// <summary>
        /// Shows a popup over what is shown and puts it on the stack.
        /// </summary>
        public void PushScreen(GUIScreen screen)
        {
            stackScreens.Push(screen);
            screen.Show();
        }

        public void PushScreen<T>(bool hidePrevious) where T : GUIScreen
        {
            if (hidePrevious)
            {
                PopScreen();
            }

            PushScreen(FoundScreen<T>());
        }

        /// <summary>
        /// Takes the top off the stack before hiding it, so its OnHide can push the next popup.
        /// </summary>
        public void PopScreen()
        {
            // Empty when ScreenScorePopup's OnHide pushes with hidePrevious after its own pop.
            if (stackScreens.Count == 0)
            {
                return;
            }

            stackScreens.Pop().Hide();
        }
    }
}
