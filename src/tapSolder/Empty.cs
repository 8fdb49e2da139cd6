/*
 * Abstract base for pooled characters that take damage, move toward a target and attack;
 * subclasses supply the MoveEmpty and attack coroutines. Init copies per-spawn stats, picks the
 * movement target and starts MoveEmpty. Deactivate stops that coroutine, any AttackCoroutine a
 * subclass stored, and all LeanTween tweens on the object. Pointer press and release on the
 * character go to ControllerPlayer.ClickDirectionShot with the character's direction. Death
 * releases that press before the character is removed.
 */
using DragonBones;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace tapSolder
{
    public abstract class Empty : MonoBehaviour, ICharacter, IPointerDownHandler, IPointerUpHandler, IPoolObject
    {
        [SerializeField]
        protected ExplosionObject explosionObject;
        [SerializeField]
        protected TypeEmptyEnum typeEmpty;

        [SerializeField]
        protected float Live = 1000;
        [SerializeField]
        protected float SpeedAttack = 1f;
        [SerializeField]
        protected float DistanceAttack = 2f;
        [SerializeField]
        protected float Speed = 2f;
        [SerializeField]
        protected float DelayAttack = 1f;
        [SerializeField]
        protected float damage = 100f;
        [SerializeField]
        protected int RewardKill = 100;

        [SerializeField]
        protected GameObject Target;
        [SerializeField]
        protected Transform TargetMove;
        [SerializeField]
        protected bool canFly;

        [Header("Sounds")]
        [SerializeField]
        protected AudioClip moveAudioClip;
        [SerializeField]
        protected AudioClip attackAudioClip;
        [SerializeField]
        protected AudioClip deathAudioClip;
        /// <summary>
        /// PlaySound returns an index that StopSound needs later. The paired flag records whether
        /// that looped sound is still playing, so it is stopped only once.
        /// </summary>
        protected int indexSoundMove;
        protected bool soundMove = false;
        protected bool isResume;
        protected int indexSoundAttack;
        protected bool soundAttack = false;
        protected int indexSoundDeath;
        protected bool soundDeath = false;

        protected Coroutine AttackCoroutine;
        protected Coroutine MoveCoroutine;

        protected DirectionPointEnum currentDirectionPointEnum;

        public TypeEmptyEnum TypeEmpty { get { return typeEmpty; } }
        /// <summary>
        /// When maxPointTransform is set, the character heads for that point and DistanceAttack
        /// becomes 0, so it stops on the point's x instead of short of it. Otherwise it heads for
        /// the player. Target always holds the player object.
        /// </summary>
        public virtual void Init(DirectionPointEnum currentDirectionPointEnum, TypeEmptyEnum type, float live, float speedAttack, float distanceAttack, float speed, float delayAttack, float damage, int rewardKill, Transform playerTransform, Transform maxPointTransform = null)
        {
            this.currentDirectionPointEnum = currentDirectionPointEnum;
            this.typeEmpty = type;
            this.Live = live;
            this.SpeedAttack = speedAttack;
            this.DistanceAttack = distanceAttack;
            this.Speed = speed;
            this.damage = damage;
            this.DelayAttack = delayAttack;
            this.RewardKill = rewardKill;
            this.Target = playerTransform.gameObject;
            if (maxPointTransform != null)
            {
                this.TargetMove = maxPointTransform;
                this.DistanceAttack = 0;
            }
            else
            {
                TargetMove = playerTransform;
            }
            MoveCoroutine = StartCoroutine(MoveEmpty());
        }


        public void ResumeEmpty()
        {
          isResume = true;
        }
        protected virtual IEnumerator MoveEmpty()
        {
            yield return null;
        }

        protected virtual IEnumerator Attack(Vector3 directionShoot, float damage)
        {
            yield return null;
        }

        /// <summary>
        /// Returns false only when life is already 0 or less, so a dying character refuses further
        /// hits. Any hit on a living character returns true, even if it survives. Example: Live 150
        /// takes 100 and returns true at 50. Another 100 drops it to -50, which releases the
        /// direction press, pays RewardKill, spawns the explosion from the pool, hands the
        /// character to ControllerEmpty.DestroyEmpty and plays the death clip. A third hit returns
        /// false.
        /// </summary>
        public bool GetDamage(float count)
        {
            if(Live <= 0)
            {
                return false;
            }
            Live -= count;
            if (Live <= 0f)
            {
                ClickDirection(false);
                Singleton<TapSolderGame>.Instance.KillEmpty(RewardKill);

                Singleton<TapSolderGame>.Instance.Pool.InstantiateFromPool(explosionObject.gameObject, this.transform.position, Quaternion.identity, PoolType.EffectShot);
                Singleton<TapSolderGame>.Instance.ControllerEmpty.DestroyEmpty(this);
                if (deathAudioClip != null)
                {
                    SoundManager.PlaySound(deathAudioClip, 0.7f, false, null);
                }

            }
           
            return true;
        }

        public void Attack(DirectionPointEnum directionPointEnum, float damage)
        {
        }

        public void OnPointerDown(PointerEventData pointerEventData)
        {
            ClickDirection(true);
        }

        private void ClickDirection(bool isDown)
        {
            Singleton<TapSolderGame>.Instance.ControllerPlayer.ClickDirectionShot(currentDirectionPointEnum, isDown);
        }

        public void OnPointerUp(PointerEventData pointerEventData)
        {
            ClickDirection(false);
        }

        
      
        public bool IsPooledObject
        {
            get;
            set;
        }

        /// <summary>
        /// Cancelling LeanTween tweens halts a moveX still running, so a pooled instance stops
        /// sliding once removed. The coroutine handles are left as they are.
        /// </summary>
        public virtual void Deactivate()
        {
            if (MoveCoroutine != null)
            {
                StopCoroutine(MoveCoroutine);
            }
            if (AttackCoroutine != null)
            {
                StopCoroutine(AttackCoroutine);
            }

            LeanTween.cancel(this.gameObject);
        }

        public void Activate(GameObject templatePrefab)
        {
        }
    }
}
