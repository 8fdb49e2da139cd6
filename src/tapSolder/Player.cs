/*
 * Player character with a damage callback, a weapon and a shield. Init subscribes the damage
 * callback and selects the pistol muzzle. SetNewWeapon swaps the weapon data, bullet speed,
 * animation set and muzzle point, and Attack runs a coroutine that fires the weapon's bullets from
 * the pool one by one. Incoming damage reaches the callback only while isCanDamage is true:
 * ActivateShield clears it, and DeactivateShield or Death set it again.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = System.Random;

namespace tapSolder
{
    public class Player : MonoBehaviour, ICharacter
    {
        private PlayerAnimation playerAnimation;
        
#pragma warning disable 649
        [SerializeField] private Shield securityShield;
        [SerializeField] private Transform bulletGunTransform;
        [SerializeField] private Transform bulletShotGunTransform;
        [SerializeField] private Transform bulletAutoGunTransform;
        [SerializeField] private Transform currentBulletTransform;
#pragma warning restore 649
        private float speedBullet;

        private WeaponInfo weaponInfo;
        private Action<float> damageAction;

        /// <summary>
        /// False while the shield is up; GetDamage then swallows hits.
        /// </summary>
        private bool isCanDamage;

        public void Init(Action<float> damageAction)
        {
            // Adds to any earlier subscriber rather than replacing it, so each Init call adds one
            // more handler that is invoked on every hit.
            this.damageAction += damageAction;
            playerAnimation = GetComponent<PlayerAnimation>();
            currentBulletTransform = bulletGunTransform;
            isCanDamage= true;
        }

        public void SetNewWeapon(WeaponInfo weaponInfo, float speedBullet)
        {
            this.weaponInfo = weaponInfo;
            this.speedBullet = speedBullet;
            if (playerAnimation!=null)
            {
                playerAnimation.SetGun(weaponInfo.WeaponType);
            }
            // A weapon type not listed here keeps the previous muzzle transform.
            switch (weaponInfo.WeaponType)
            {
                case WeaponTypeEnum.gun:
                    currentBulletTransform = bulletGunTransform;
                    break;
                case WeaponTypeEnum.shotgun:
                    currentBulletTransform = bulletShotGunTransform;
                    break;
                case WeaponTypeEnum.autoGun:
                    currentBulletTransform = bulletAutoGunTransform;
                    break;
            }
        }
        /// <summary>
        /// Returns true whether or not the damage was forwarded, so callers cannot tell a shielded
        /// hit from a real one.
        /// </summary>
        public bool GetDamage(float count)
        {
            if (isCanDamage&&damageAction!=null)
            {
                damageAction.Invoke(count);
            }
            return true;
        }

        public void ActivateShield()
        {
            securityShield.Activate();
            isCanDamage = false;
        }
        
        /// <summary>
        /// Fires weaponInfo.countBullet bullets and waits delayBullet after each. For example,
        /// countBullet 3 and delayBullet 0.1 fire at 0, 0.1 and 0.2 s, then wait once more before
        /// the coroutine ends. Each bullet carries this object's tag as its owner, and each shot
        /// replays the matching shoot animation.
        /// </summary>
        IEnumerator BulletSpawn(DirectionPointEnum directionPointEnum, float damage)
        {
            for (int i = 0; i < weaponInfo.countBullet; i++)
            {
                var bullet = Singleton<TapSolderGame>.Instance.Pool
                    .InstantiateFromPool(weaponInfo.BulletPrefab.gameObject, transform.position, Quaternion.Euler(Vector3.zero), PoolType.Bullet).GetComponent<Bullet>();

                switch(directionPointEnum)
                {
                    case DirectionPointEnum.Left:
                        if (playerAnimation!=null)
                        {
                            playerAnimation.ShootPlay(true);
                        }
                        // isLeft is true for left-side shots; PlayerAnimation mirrors the armature
                        // for right-side ones.
                        bullet.Init(gameObject.tag,Vector3.left, damage, speedBullet);
                        break;
                    case DirectionPointEnum.Right:
                        if (playerAnimation!=null)
                        {
                            playerAnimation.ShootPlay(false);
                        }
                        bullet.Init(gameObject.tag,Vector3.right, damage, speedBullet);
                        break;
                    case DirectionPointEnum.LeftUp:
                        if (playerAnimation!=null)
                        {
                            playerAnimation.ShootUpPlay(true);
                        }
                        bullet.Init(gameObject.tag,new Vector3(-1, 1, 0), damage, speedBullet);
                        break;
                    case DirectionPointEnum.RightUp:
                        if (playerAnimation!=null)
                        {
                            playerAnimation.ShootUpPlay(false);
                        }
                        bullet.Init(gameObject.tag,new Vector3(1, 1, 0), damage, speedBullet);
                        break;
                    default:
                        // An unknown direction throws inside the coroutine, which ends the volley
                        // after the bullet has already been taken from the pool.
                        throw new ArgumentOutOfRangeException(nameof(directionPointEnum), directionPointEnum, null);
                }
                if (weaponInfo.ShootAudioClip != null)
                {
                    SoundManager.PlaySound(weaponInfo.ShootAudioClip);
                }
                // The bullet is spawned at the player's position and only then moved to the
                // current weapon's muzzle.
                bullet.transform.position = currentBulletTransform.position;
                yield return new WaitForSeconds(weaponInfo.delayBullet);
            }
        }

        
        public void Attack(DirectionPointEnum directionPointEnum, float damage)
        {
            StartCoroutine(BulletSpawn(directionPointEnum, damage));
        }

        public void Death()
        {
            if (playerAnimation!=null)
            {
                playerAnimation.DeathPlay();
            }
            // Shield.Deactivate also tells the booster controller to end the shield booster;
            // damage is re-enabled right after.
            securityShield.Deactivate();
            isCanDamage = true;
        }

        public void Rescue()
        {
            if (playerAnimation!=null)
            {
                playerAnimation.RescuePlay();
            }
        }

        public void PlaySoundDamage()
        {
            if (playerAnimation!=null)
            {
                playerAnimation.DamagePlay();
            }
        }

        /// <summary>
        /// Only re-enables damage; the shield's visuals are left to Shield itself.
        /// </summary>
        public void DeactivateShield()
        {
            isCanDamage = true;
        }
    }
}
