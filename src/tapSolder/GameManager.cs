using System.Collections;
using UnityEngine;

namespace tapSolder
{
    /// <summary>
    /// Holds the game state and the debug and shop flags set by ManagersCreator, and puts the game
    /// in its initial state once the scene has started.
    /// </summary>
    public class GameManager : Singleton<GameManager>
    {
        private bool isDebug;
        private bool isFakeShop;
        private StateGameEnum currentStateGame;

        public bool IsDebug => isDebug;

        public bool IsFakeShop => isFakeShop;

        public StateGameEnum CurrentStateGame
        {
            get { return currentStateGame; }
            set { currentStateGame = value; }
        }

        private IGame Game => Singleton<TapSolderGame>.Instance;

        public void Init(bool isDebug, bool isFakeShop, StateGameEnum curStateGame)
        {
            this.isDebug = isDebug;
            this.isFakeShop = isFakeShop;
            currentStateGame = curStateGame;
        }

        /// <summary>
        /// Waits one frame, so every scene object (the screens, DataManager's load) has started.
        /// </summary>
        private IEnumerator Start()
        {
            yield return null;

            switch (currentStateGame)
            {
                case StateGameEnum.Menu:
                    GUIController.Instance.ShowScreen<ScreenMenu>();
                    break;
                case StateGameEnum.Game:
                    StartGame(StateGameEnum.Game);
                    break;
            }
        }

        public void StartGame(StateGameEnum state)
        {
            currentStateGame = state;
            if (state == StateGameEnum.Game)
            {
                Game.StartGame();
            }
        }
    }
}
