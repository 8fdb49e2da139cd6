/*
 * Binds one UI button and its fill image to a single booster type held by the booster controller.
 * Init fetches the booster, wires the click, shows the button as ready and registers as a
 * listener. After that the controller drives the visuals through OnCanActivate and UpdateFilling,
 * and each of these ignores calls for other booster types. A click spends the booster and empties
 * the fill until the controller reports it ready again.
 */
using UnityEngine;
using UnityEngine.UI;
using CymeFen;

namespace tapSolder
{
    public class BoosterButton : MonoBehaviour, IActivateBoosterListener
    {
        [SerializeField]
        private TypeBoosterEnum typeBooster;

        [SerializeField]
        private Button useButton;

        [SerializeField]
        private Image fillingImage;

        private Booster currentBooster;

        public void Init()
        {
            currentBooster = TapSolderGame.Instance.ControllerBooster.GetBooster(typeBooster);
            // Clearing first keeps repeated Init calls from stacking several UseUpgrade handlers
            // on one button.
            useButton.onClick.RemoveAllListeners();
            useButton.onClick.AddListener(UseUpgrade);
            OnCanActivate(typeBooster);
            TapSolderGame.Instance.ControllerBooster.AddListener(this);
        }

        private void OnDestroy()
        {
            if (TapSolderGame.IsAwake)
            {
                TapSolderGame.Instance.ControllerBooster.RemoveListener(this);
            }
        }

        /// <summary>
        /// Использование апгрейда
        /// </summary>
        private void UseUpgrade()
        {
            if(GameManager.Instance.CurrentStateGame == StateGameEnum.EndGame)
            {
                return;
            }
            TapSolderGame.Instance.ControllerBooster.UseBooster(typeBooster);
            useButton.interactable = false;
            fillingImage.fillAmount = 0;
        }

        public void OnCanActivate(TypeBoosterEnum typeBoosterActivate)
        {
            if (typeBooster == typeBoosterActivate)
            {
                useButton.interactable = true;
                fillingImage.fillAmount = 1;
            }
        }

        public void UpdateFilling(TypeBoosterEnum boosterTimerTypeBooster, float boosterTimerValueCanActivity)
        {
            if (typeBooster == boosterTimerTypeBooster)
            {
                fillingImage.fillAmount = boosterTimerValueCanActivity;
                // Only a partial fill disables the button. Reaching 1 leaves it unchanged, so
                // re-enabling comes from OnCanActivate.
                if (fillingImage.fillAmount < 1)
                {
                    useButton.interactable = false;
                }
            }
        }
    }
}
