/*
 * Moves a pooled projectile each frame along the direction given to Init. It returns itself to the
 * TapSolderGame pool when it leaves camera view, when its lifetime timer ends, when the game
 * reaches EndGame, or when it hits something that takes damage. Activate starts the lifetime
 * timer. Init stores the owner tag, direction, damage and speed that collision filtering and
 * movement read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace tapSolder
{
    public class Bullet : MonoBehaviour, IPoolObject
    {
        [SerializeField]
        private float timeToDestroy = 5.0f;       
        [SerializeField]
        private float speedFlyDefault;
        [SerializeField]
        private Vector3 directionShoot;
        [SerializeField]
        private float damageBull;
        [SerializeField]
        private GameObject spriteBullet;
        private float speedFly;
        private Vector3 lastPosition;
        public string OwnerTag { get { return ownerTag; } }

        private Coroutine destroyCoroutine;
        private string ownerTag;

        private void OnBecameInvisible()
        {
            DestroyBullet();
        }


        /// <summary>
        /// Vector2.Angle is unsigned (0 to 180), so the sign comes from the perpendicular of t,
        /// which is t turned 90 degrees counterclockwise. If forward lies within 90 degrees of that
        /// perpendicular, t is clockwise from forward. Example: forward (1,0) and t (0,-1) give
        /// angle 90 and perpendicular (1,0), so sign is -1 and the sprite turns -90 to point down.
        /// The angle is measured from the sprite's current right axis, so multiplying it onto the
        /// existing rotation still aligns the sprite after an earlier use. Any speedBullet of 0 or
        /// below selects speedFlyDefault.
        /// </summary>
        public void Init(string ownerTag, Vector3 directionShoot, float damageBull, float speedBullet = -1) //начальные установки пули
        {
            this.ownerTag = ownerTag;
            this.directionShoot = directionShoot;

            Vector2 forward = spriteBullet.transform.right;
            Vector2 t = (Vector2)directionShoot - (Vector2)spriteBullet.transform.localPosition;
            float angle = Vector2.Angle(forward, t);
            Vector2 perpendicS = Vector3.Cross(Vector3.forward, t);
            int sign = 1;
            if (Vector2.Angle(perpendicS, forward) < 90f) //flip the angle on the right side
            {
                sign = -1;
            }
            spriteBullet.transform.rotation *= Quaternion.AngleAxis(angle * sign, Vector3.forward);


            this.damageBull = damageBull;
            if (speedBullet > 0)
            {
                this.speedFly = speedBullet;
            } else
            {
                this.speedFly = speedFlyDefault;
            }
        }


        private IEnumerator DestroyBulletCorutine()
        {           
            yield return new WaitForSeconds(timeToDestroy);
            DestroyBullet();
        }

        /// <summary>
        /// Translate works in local space and directionShoot is not normalized, so real speed is
        /// speedFly times the vector's length. A direction of length 5 at speedFly 2 covers 10
        /// units per second.
        /// </summary>
        private void Update()
        {
            transform.Translate(directionShoot * speedFly * Time.deltaTime);
            if (Singleton<GameManager>.Instance.CurrentStateGame == StateGameEnum.EndGame)
            {
                DestroyBullet();
            }
        }

        /// <summary>
        /// Stopping the timer first keeps a pending DestroyBulletCorutine from returning the object
        /// to the pool again. Clearing the handle lets a later call go straight to the pool.
        /// </summary>
        private void DestroyBullet()
        {
            if (destroyCoroutine != null)
            {
                StopCoroutine(destroyCoroutine);
                destroyCoroutine = null;
            }

            Singleton<TapSolderGame>.Instance.Pool.DestroyFromPool(this.gameObject);
        }

        /// <summary>
        /// Colliders with the owner's tag are ignored, and Player bullets pass through Shield
        /// objects. GetDamage returns false for a target already at zero life, and then the bullet
        /// flies on. A true result zeroes the damage and returns the bullet. Bullets from any other
        /// owner are returned when they touch a Shield.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D collider)
        {
            if (collider.gameObject.CompareTag(ownerTag) || (collider.gameObject.CompareTag("Shield") && ownerTag == "Player")) return;

            var character = collider.GetComponent<ICharacter>();
            if (character != null && character.GetDamage(damageBull))
            {
                this.damageBull = 0;
                DestroyBullet();
                return;
            }


            if (collider.gameObject.CompareTag("Shield") && ownerTag != "Player")
            {
                DestroyBullet();
                return;
            }

          
        }
        public bool IsPooledObject
        {
            get;
            set;
        }

        public void Deactivate()
        {
        }

        /// <summary>
        /// Starts a fresh lifetime timer, keeping its handle for DestroyBullet, and records the
        /// start position.
        /// </summary>
        public void Activate(GameObject templatePrefab)
        {
            lastPosition = transform.position;
            destroyCoroutine = StartCoroutine(DestroyBulletCorutine());
        }
    }
}
