/*
 * Turns pointer presses on a screen zone into shot-direction events. Each press and each release
 * calls every registered listener with the zone's configured direction and whether it is a press.
 * While the zone is held, press time accumulates in timePressed, which each new press resets to
 * zero. ResetClick sends a release without a pointer event, so a screen change ends any open
 * press.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace tapSolder
{
    public class ZoneTapControlPlayer : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private List<IClickDirectionShotListener> clickListeners = new List<IClickDirectionShotListener>();
        private bool pressedButton;

        [SerializeField]
        private float timePressed;

        [SerializeField]
        private DirectionPointEnum directionPoint;

        /// <summary>
        /// Добавить слушателя на клик
        /// </summary>
        /// <param name="listener">слушатель</param>
        public void AddClickListener(IClickDirectionShotListener listener)
        {
            // Duplicates are skipped, so a listener is not called twice per press.
            if (!clickListeners.Contains(listener))
            {
                clickListeners.Add(listener);
            }
        }

        /// <summary>
        /// Удалить слушателя на клик
        /// </summary>
        /// <param name="listener">слушатель</param>
        public void RemoveClickListener(IClickDirectionShotListener listener)
        {
            clickListeners.Remove(listener);
        }

        public void OnPointerDown(PointerEventData pointerEventData)
        {
            pressedButton = true;
            timePressed = 0;
            ClickDirection(true);
        }

        private void ClickDirection(bool isDown)
        {
            if (clickListeners.Count > 0)
            {
                clickListeners.ForEach(curListener => curListener.ClickDirectionShot(directionPoint, isDown));
            }
        }

        public void OnPointerUp(PointerEventData pointerEventData)
        {
            pressedButton = false;
            ClickDirection(false);
        }

        private void Update()
        {
            if (pressedButton)
            {
                timePressed += Time.deltaTime;
            }
        }

        public void ResetClick()
        {
            pressedButton = false;
            // Sends a release even when nothing was pressed, so listeners must accept repeated
            // releases.
            ClickDirection(false);
        }
    }
}
