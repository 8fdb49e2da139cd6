/*
 * Drives a melee character that walks horizontally to a stopping point beside its target, then
 * repeatedly switches on a MeleeWeapon. MoveEmpty plays the looping 'move' animation and move
 * sound, tweens x over Speed seconds, stops the sound, waits DelayAttack and starts AttackMelee.
 * AttackMelee's handle is stored for the base Deactivate. needIdle is false while walking and true
 * after arrival, so the handler resets the armature when a 'move' loop finishes after the
 * character has stopped.
 */
using DragonBones;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace tapSolder
{
    public class EmptyMelee : Empty
    {
        [SerializeField]
        private MeleeWeapon attackGameObject;


        [SerializeField]
        private UnityArmatureComponent _armatureComponent;
        private AnimationState _activateState;
        private bool needIdle;

        private void Awake()
        {
            
            _armatureComponent.AddEventListener(EventObject.FADE_IN_COMPLETE, _animationEventHandler);
            _armatureComponent.AddEventListener(EventObject.FADE_OUT_COMPLETE, _animationEventHandler);
            _armatureComponent.AddEventListener(EventObject.COMPLETE, _animationEventHandler);
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, _animationEventHandler);
        }


        private void _animationEventHandler(string type, EventObject eventObject)
        {
            if (type == EventObject.LOOP_COMPLETE && eventObject.animationState.name == "move")
            {
                if (needIdle)
                {
                    _armatureComponent.animation.Reset();
                    _activateState.resetToPose = false;
                    _activateState.autoFadeOutTime = _activateState.fadeTotalTime;
                }
            }
        }
      

        public override void Deactivate()
        {
            base.Deactivate();
            if (soundMove)
            {
                SoundManager.StopSound(indexSoundMove);
                soundMove = false;
            }
            _armatureComponent.animation.Reset();
            _activateState.resetToPose = false;
            _activateState.autoFadeOutTime = _activateState.fadeTotalTime;
        }

        private void Update()
        {
            if (Singleton<GameManager>.Instance.CurrentStateGame == StateGameEnum.EndGame)
            {
                if (this.soundMove)
                {
                    SoundManager.StopSound(indexSoundMove);
                    soundMove = false;
                }
            }
        }
        protected override IEnumerator MoveEmpty()
        {
            if (TargetMove != null)
            {             
                indexSoundMove = SoundManager.PlaySound(moveAudioClip, 0.7f, true, null);
                soundMove = true;
                // The weapon is switched off before walking; AttackMelee switches it on again with
                // Activate on each swing.
                attackGameObject.DeactivateWeapon();             
                // In DragonBones FadeIn, playTimes 0 loops without end and a fade time of -1 uses
                // the default.
                _activateState = _armatureComponent.animation.FadeIn("move", -1.0f, 0, 0, null, AnimationFadeOutMode.Single);
                _armatureComponent.armature.flipX = currentDirectionPointEnum == DirectionPointEnum.Right || currentDirectionPointEnum == DirectionPointEnum.RightUp;

                needIdle = false;
                // The stopping point is the target's x plus DistanceAttack for Right and RightUp,
                // or minus it otherwise, reached over Speed seconds with no jitter. Example:
                // target at x 0, DistanceAttack 1 and Right give x 1. With a maxPointTransform,
                // DistanceAttack is 0, so the character lands on the point.
                LeanTween.moveX(this.gameObject, TargetMove.transform.position.x  +( currentDirectionPointEnum == DirectionPointEnum.Right || currentDirectionPointEnum == DirectionPointEnum.RightUp ? 1:-1)* DistanceAttack, Speed);
                yield return new WaitForSeconds(Speed);
                needIdle = true;
                if (soundMove)
                {
                    SoundManager.StopSound(indexSoundMove);
                    soundMove = false;
                }    
                var heading = TargetMove.transform.position - this.transform.position;

                yield return new WaitForSeconds(DelayAttack);
                AttackCoroutine = StartCoroutine(AttackMelee(heading, this.damage));

            }
            yield return null;

        }

        /// <summary>
        /// Each SpeedAttack-second cycle fades 'Atack' in over SpeedAttack seconds and plays it
        /// once. A quarter of the way in, it plays the sound and switches the weapon on with this
        /// character's tag and damage. SpeedAttack 2 strikes at 0.5 s, then every 2 s. During
        /// EndGame the swing is skipped and the loop blocks on WaitUntil.
        /// </summary>
        private IEnumerator AttackMelee(Vector3 directionShoot, float damage)
        {
            while (true)
            {
                if (Singleton<GameManager>.Instance.CurrentStateGame != StateGameEnum.EndGame)
                {
                    _activateState = _armatureComponent.animation.FadeIn("Atack", this.SpeedAttack, 1, 0, null, AnimationFadeOutMode.Single);
                   _activateState.resetToPose = false;
                  

                    yield return new WaitForSeconds(SpeedAttack / 4);
                    SoundManager.PlaySound(attackAudioClip, 0.7f, false, null);
                    attackGameObject.Activate(this.gameObject.tag, damage);
                    _activateState.resetToPose = false;
                    _activateState.autoFadeOutTime = _activateState.fadeTotalTime;
                }
                yield return new WaitForSeconds(SpeedAttack / 4 * 3);
                yield return new WaitUntil(() => Singleton<GameManager>.Instance.CurrentStateGame != StateGameEnum.EndGame);
            }
        }
    }
}
