/*
 * Drives a ground ranged character that walks horizontally toward its target, then fires pooled
 * Bullets on a fixed cycle. MoveEmpty plays the looping 'Move' animation and move sound, tweens x
 * over Speed seconds, stops the sound, waits DelayAttack and starts Shoot. The base Deactivate
 * uses Shoot's handle to stop it. Each shot restarts the attack animation from a cleared armature.
 */
using System.Collections;
using UnityEngine;
using DragonBones;

namespace tapSolder
{
    public class EmptyShoot : Empty
    {
        [SerializeField]
        private Bullet bulletPrefab;
        [SerializeField]
        private Transform spawnBulletTransform;
        [SerializeField]
        private UnityArmatureComponent _armatureComponent;
        private AnimationState _activateState;
        private bool needIdle;
        private bool canAttack;

        private void Awake()
        {
            _armatureComponent.AddEventListener(EventObject.FADE_IN_COMPLETE, _animationEventHandler);
            _armatureComponent.AddEventListener(EventObject.FADE_OUT_COMPLETE, _animationEventHandler);
            _armatureComponent.AddEventListener(EventObject.COMPLETE, _animationEventHandler);
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, _animationEventHandler);
        }
        private void _animationEventHandler(string type, EventObject eventObject)
        {
          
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
                canAttack = false;
                // AnimationFadeOutMode.All fades out every other state, and playTimes 0 keeps
                // 'Move' looping until something replaces it.
                _activateState = _armatureComponent.animation.FadeIn("Move", -1, 0, 0, null, AnimationFadeOutMode.All);
                _activateState.resetToPose = false;
                _armatureComponent.armature.flipX = currentDirectionPointEnum == DirectionPointEnum.Right || currentDirectionPointEnum == DirectionPointEnum.RightUp;

                // The end x is the target's x, plus a jitter of -0.2 to 0.2, plus DistanceAttack
                // on the side the character approaches from. Speed is the tween's duration, not a
                // velocity.
                LeanTween.moveX(this.gameObject, TargetMove.transform.position.x + UnityEngine.Random.Range(-0.2f, 0.2f) + (TargetMove.transform.position.x < this.transform.position.x ? 1 : -1) * DistanceAttack, Speed);
                yield return new WaitForSeconds(Speed);
                needIdle = true;
                if (soundMove)
                {
                    SoundManager.StopSound(indexSoundMove);
                    soundMove = false;
                }
                // The heading runs from this character's own position, not the spawn point, to the
                // target at arrival. It stays fixed for all shots and is not normalized, so bullet
                // speed grows with the gap.
                var heading =TargetMove.transform.position - this.transform.position;
                yield return new WaitForSeconds(DelayAttack);
                AttackCoroutine = StartCoroutine(Shoot(heading, damage));

            }
            yield return null;

        }

        /// <summary>
        /// Each SpeedAttack-second cycle clears the armature so 'Atack' restarts from its first
        /// frame, fires a quarter of the way in, and waits out the rest. SpeedAttack 1.2 fires at
        /// 0.3 s and then every 1.2 s. While EndGame holds, firing is skipped and WaitUntil blocks.
        /// </summary>
        private IEnumerator Shoot(Vector3 directionShoot, float damageBull)
        {
            while (true)
            {
                if (Singleton<GameManager>.Instance.CurrentStateGame != StateGameEnum.EndGame)
                {
                    _armatureComponent.animation.Reset();
                    _activateState.resetToPose = false;
                    _activateState = _armatureComponent.animation.FadeIn("Atack", -1, 1, 0, null, AnimationFadeOutMode.All);
                    _activateState.resetToPose = false;
                    _activateState.autoFadeOutTime = _activateState.fadeTotalTime;
                    yield return new WaitForSeconds(SpeedAttack / 4);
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
