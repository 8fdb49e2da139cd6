/*
 * Drives a ranged character that slides horizontally toward its target, then fires pooled Bullets
 * at the player on a fixed cycle. MoveEmpty starts the looping move sound and the 'Move'
 * animation, tweens x over Speed seconds, switches to 'Edle', waits DelayAttack and hands over to
 * Shoot. Shoot's handle goes into AttackCoroutine so the base Deactivate can stop it. Update stops
 * the move sound once the game reaches EndGame, and Deactivate also stops it and resets the
 * armature.
 */
using System;
using System.Collections;
using UnityEngine;
using DragonBones;

namespace tapSolder
{
    public class EmptyFlyShoot : Empty
    {
        [SerializeField]
        private Bullet bulletPrefab;
        [SerializeField]
        private Transform spawnBulletTransform;
        [SerializeField]
        private UnityArmatureComponent _armatureComponent;
        private AnimationState _activateState;
        private bool needIdle;

        /// <summary>
        /// Routes the armature's fade and completion events to one handler, which reacts only to
        /// LOOP_COMPLETE.
        /// </summary>
        private void Awake()
        {
            _armatureComponent.AddEventListener(EventObject.FADE_IN_COMPLETE, _animationEventHandler);
            _armatureComponent.AddEventListener(EventObject.FADE_OUT_COMPLETE, _animationEventHandler);
            _armatureComponent.AddEventListener(EventObject.COMPLETE, _animationEventHandler);
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, _animationEventHandler);
        }

        /// <summary>
        /// When needIdle is set, a finished loop of 'Move' clears the armature and a finished loop
        /// of 'Attack' fades into 'Edle'.
        /// </summary>
        private void _animationEventHandler(string type, EventObject eventObject)
        {
          if (type == EventObject.LOOP_COMPLETE)
            {
                if (eventObject.animationState.name == "Move" && needIdle)
                {
                    _armatureComponent.animation.Reset();
                    _activateState.resetToPose = false;
                    _activateState.autoFadeOutTime = _activateState.fadeTotalTime;
                }
                if ((eventObject.animationState.name == "Attack") && needIdle)
                {
                    _activateState = _armatureComponent.animation.FadeIn("Edle",-1,0,0,null,AnimationFadeOutMode.SameGroup);
                }
            }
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
                _activateState =_armatureComponent.animation.FadeIn("Move",-1,0,0,null,AnimationFadeOutMode.SameGroup);
                _armatureComponent.armature.flipX = currentDirectionPointEnum == DirectionPointEnum.Left || currentDirectionPointEnum == DirectionPointEnum.LeftUp;


                // Speed is the tween's duration in seconds, so a larger value means slower
                // movement. The end x is the target's x, plus a random jitter of -0.2 to 0.2, plus
                // DistanceAttack on the side the character starts from. Example: target at 0,
                // character at 5, DistanceAttack 2 and jitter 0.1 end at 2.1.
                LeanTween.moveX(this.gameObject, TargetMove.transform.position.x + UnityEngine.Random.Range(-0.2f, 0.2f) + (TargetMove.transform.position.x < this.transform.position.x ? 1 : -1) * DistanceAttack, Speed);    
                yield return new WaitForSeconds(Speed);
                _activateState = _armatureComponent.animation.FadeIn("Edle", -1, 0, 0, null, AnimationFadeOutMode.SameGroup);
                yield return new WaitForSeconds(DelayAttack);
                // The heading is taken once, from the bullet spawn point to the player's position
                // at this moment, and every shot reuses it. It is not normalized, so bullet speed
                // grows with this distance.
                var heading = Singleton<TapSolderGame>.Instance.ControllerPlayer.PlayerTransform.position - spawnBulletTransform.position;
                AttackCoroutine = StartCoroutine(Shoot(heading, damage));
            }
            yield return null;
        }
        

        /// <summary>
        /// Each cycle lasts SpeedAttack seconds: the attack animation plays once, the bullet leaves
        /// a quarter of the way in, and the rest is waited out. SpeedAttack 1 fires at 0.25 s and
        /// then every second. During EndGame the firing block is skipped and the loop waits on
        /// WaitUntil until the state changes.
        /// </summary>
        private IEnumerator Shoot(Vector3 directionShoot, float damageBull)
        {
            while (true)
            {
                if (Singleton<GameManager>.Instance.CurrentStateGame != StateGameEnum.EndGame)
                {
                    _activateState = _armatureComponent.animation.FadeIn("Attack", -1, 1, 0, null, AnimationFadeOutMode.SameGroup);
                    _activateState.resetToPose = false;
                    _activateState.autoFadeOutTime = _activateState.fadeTotalTime;
                    yield return new WaitForSeconds(SpeedAttack / 4);
                    // Init gets no speed, so the bullet uses its default. The owner tag makes the
                    // bullet ignore colliders tagged like this character.
                    Singleton<TapSolderGame>.Instance.Pool.InstantiateFromPool(bulletPrefab.gameObject, spawnBulletTransform.position, Quaternion.Euler(Vector3.zero), PoolType.Bullet).GetComponent<Bullet>().Init(this.gameObject.tag, directionShoot, damageBull);
                    SoundManager.PlaySound(attackAudioClip, 0.7f, false, null);

                }

                yield return new WaitForSeconds(SpeedAttack / 4 * 3);
                yield return new WaitUntil(() => Singleton<GameManager>.Instance.CurrentStateGame != StateGameEnum.EndGame);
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
    }
}
