/*
 * Pooled projectile that either homes on an Empty or flies to a fixed point. An Init overload
 * picks the target and starts a coroutine that moves the missile at speedFly each frame, while
 * Update keeps it turned toward the same target. On arrival within 0.2 units it damages Empty
 * targets with 10000, may spawn an explosion effect, returns itself to the pool and stops its
 * looping fly sound. The pool's Deactivate callback plays the explosion sound.
 */
using System.Collections;
using UnityEngine;

namespace tapSolder
{
    public class Missile : MonoBehaviour, IPoolObject
    {
        #pragma warning disable 649
        [SerializeField] private float speedFly = 4f;
        [SerializeField] protected float explosionRadius = 0.3f;
        [SerializeField] protected ExplosionObject explosionObject;
    
        [Header("Sounds")] [SerializeField] private AudioClip flyAudioClip;
        [SerializeField] private AudioClip explosionAudioClip;
        #pragma warning restore 649
        private Transform targeTransform;
        
        private Vector3 targetPostion;
        

        public void Init(Empty empty)
        {
            targeTransform = empty.transform;
            StartCoroutine(FlyMissile(empty));
        }

        /// <summary>
        /// Clearing targeTransform makes Update aim at this fixed point instead of an Empty tracked
        /// earlier.
        /// </summary>
        public void Init(Vector3 targetPostion)
        {
            this.targetPostion = targetPostion;
            targeTransform = null;
            StartCoroutine(FlyMissile());
        }
        

        private IEnumerator FlyMissile()
        {
            Vector3 heading = targetPostion - transform.position;
            
            var indexSound = SoundManager.PlaySound(flyAudioClip, 0.7f, true);
            
            // heading is measured before each step, so the loop ends on the first frame that
            // starts within 0.2 units. MoveTowards never overshoots: with speedFly 4 and a 0.02 s
            // frame, each step covers at most 0.08 units.
            while (heading.magnitude > 0.2f)
            {
                heading = targetPostion - transform.position;
                transform.position = Vector3.MoveTowards(transform.position, targetPostion, speedFly * Time.deltaTime);
                yield return null;
            }
            
            // Every Empty whose collider overlaps explosionRadius around the arrival point takes
            // the damage; other colliders are skipped.
            Collider2D[] target = Physics2D.OverlapCircleAll(transform.position, explosionRadius);

            if (target.Length != 0)
            {
                foreach (Collider2D collider2D in target)
                {
                    var empty = collider2D.GetComponent<Empty>();

                    if (empty != null)
                    {
                        empty.GetDamage(10000);
                    }
                }
            }
            
            Singleton<TapSolderGame>.Instance.Pool.InstantiateFromPool(explosionObject.gameObject, transform.position, Quaternion.identity, PoolType.EffectShot);
            Singleton<TapSolderGame>.Instance.Pool.DestroyFromPool(gameObject);
            
            SoundManager.StopSound(indexSound);
        }

        private void Update()
        {
            if (targeTransform != null)
            {
                transform.LookAt2D(-transform.up, targeTransform);
                return;
            }
            transform.LookAt2D(-transform.up, targetPostion);
        }

        private IEnumerator FlyMissile(Empty empty)
        {
            Vector3 heading = empty.transform.position - transform.position;
            
            var indexSound = SoundManager.PlaySound(flyAudioClip, 0.7f, true);

            // The loop also stops early if the target is deactivated mid-flight, which leads to
            // the else branch below and an explosion where the missile is.
            while (heading.magnitude > 0.2f && empty.gameObject.activeSelf)
            {
                heading = empty.transform.position - transform.position;
                transform.position = Vector3.MoveTowards(transform.position, empty.transform.position, speedFly * Time.deltaTime);
                yield return null;
            }
            
            // A target that is still active is damaged directly and no explosion effect is spawned
            // here; the effect appears only when the target vanished first.
            if (empty.gameObject.activeSelf)
            {
                empty.GetDamage(10000);   
            }
            else
            {                                
                Singleton<TapSolderGame>.Instance.Pool.InstantiateFromPool(
                    explosionObject.gameObject, transform.position, Quaternion.identity, PoolType.EffectShot);
            }

            Singleton<TapSolderGame>.Instance.Pool.DestroyFromPool(gameObject);         
            
            SoundManager.StopSound(indexSound);
        }

        public bool IsPooledObject { get; set; }
        public void Deactivate()
        {
            if (explosionAudioClip != null)
            {
                SoundManager.PlaySound(explosionAudioClip, 0.7f);
            }
        }

        public void Activate(GameObject templatePrefab)
        {
            
        }
    }
}
