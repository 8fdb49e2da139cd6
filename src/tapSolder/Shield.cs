/*
 * Animated protective bubble run by a chain of animation events. Activate plays "ON", whose loop
 * end switches to the "armor" animation; each armor loop end checks needDeactivate and, when it is
 * set, starts "Off", whose loop end hides the GameObject. A coroutine sets needDeactivate after
 * the Shield booster's ActionTime and ends the booster half a second later. Deactivate stops that
 * timer and ends the booster at once.
 */
using System.Collections;
using DragonBones;
using UnityEngine;

namespace tapSolder
{
    public class Shield : MonoBehaviour
    {
        [SerializeField] private UnityArmatureComponent _armatureComponent;

        private DragonBones.AnimationState _activateState;

        [Header("Sounds")] [SerializeField] private AudioClip soundOn;
        [SerializeField] private AudioClip soundOff;

        private Coroutine deactivaCoroutine;
        /// <summary>
        /// Read only at the end of each armor loop, so the visible switch to Off can lag by up to
        /// one loop.
        /// </summary>
        private bool needDeactivate = false;
        public float test;

        private void Awake()
        {
            _armatureComponent.AddEventListener(EventObject.FADE_IN_COMPLETE, _animationEventHandler);
            _armatureComponent.AddEventListener(EventObject.FADE_OUT_COMPLETE, _animationEventHandler);
            _armatureComponent.AddEventListener(EventObject.COMPLETE, _animationEventHandler);
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, _animationEventHandler);
        }

        private void _animationEventHandler(string type, EventObject eventObject)
        {
            if (type == DragonBones.EventObject.LOOP_COMPLETE)
            {
                if (eventObject.animationState.name == "ON")
                {
                    _activateState = _armatureComponent.animation.FadeIn("armor", -1f, -1,0,null, AnimationFadeOutMode.SameGroup);
                    _activateState.resetToPose = false;
                    _activateState.autoFadeOutTime = _activateState.fadeTotalTime;
                }

                // Hiding the GameObject here is where the shield disappears; Activate re-enables
                // it.
                if (eventObject.animationState.name == "Off")
                {
                    gameObject.SetActive(false);
                }

                if (eventObject.animationState.name == "armor")
                {
                    if (needDeactivate)
                    {
                        // SameLayerAndGroup fades out armor as well. The single play count makes
                        // Off finish once and fire the loop end that hides the object.
                        _armatureComponent.animation.FadeIn("Off", -1f, 1,0,null, AnimationFadeOutMode.SameLayerAndGroup).resetToPose = false;
                        if (soundOff != null)
                        {
                            SoundManager.PlaySound(soundOff);
                        }
                    }
                }
            }
        }

        public void Activate()
        {
            if (soundOn != null)
            {
                SoundManager.PlaySound(soundOn);   
            }
            needDeactivate = false;
            gameObject.SetActive(true);
            // Reset clears any state still running, so re-activating during Off or armor starts
            // cleanly from ON.
            _armatureComponent.animation.Reset();
            needDeactivate = false;
            _activateState = _armatureComponent.animation.FadeIn("ON", -1f, 0,0,null, AnimationFadeOutMode.SameGroup);
            _activateState.resetToPose = false;
            _activateState.autoFadeOutTime = _activateState.fadeTotalTime;
            deactivaCoroutine = StartCoroutine(DeactivateShield());
        }

        public void Deactivate()
        {
            if (deactivaCoroutine != null)
            {
                StopCoroutine(deactivaCoroutine);                
            }
            // Unlike the timed path, the booster ends immediately, while the Off animation still
            // waits for the next armor loop end.
            needDeactivate = true;
            Singleton<TapSolderGame>.Instance.ControllerBooster.DeactivateBooster(TypeBoosterEnum.Shield);
        }

        IEnumerator DeactivateShield()
        {
            // Waits the booster's ActionTime, flags deactivation, then gives the visuals 0.5 s
            // before ending the booster.
            yield return new WaitForSeconds(Singleton<TapSolderGame>.Instance.ControllerBooster.GetBooster(TypeBoosterEnum.Shield).ActionTime);
            needDeactivate = true;
            yield return new WaitForSeconds(0.5f);
            Singleton<TapSolderGame>.Instance.ControllerBooster.DeactivateBooster(TypeBoosterEnum.Shield);
        }
    }
}
