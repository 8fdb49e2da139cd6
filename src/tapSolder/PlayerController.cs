/*
 * Runs the player's character: it spawns it, tracks its life, fires while a tap zone is held and
 * reapplies upgrades. Init must run first. It registers with the upgrade manager once and with
 * every tap zone of the game screen, creates the player and computes life, bullet speed and weapon
 * from base settings plus upgrade levels. Tap zones call ClickDirectionShot to set direction and
 * fire state, which Update reads each frame to pace attacks. Damage arrives through the callback
 * given to the player, and life reaching zero marks death, stops firing and fails the level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace tapSolder
{
    public class PlayerController : MonoBehaviour, IClickDirectionShotListener, IBuyUpgradeListener
    {
        #region Prefabs

        [Header("Prefabs")]
        [SerializeField]
        private Player playerPrefab;

        private Bullet bulletPrefab;
        private DefaultSettingPlayer settingPlayer;

        #endregion

        #region Other

        [Header("Other")]
        [SerializeField]
        private Transform spawnTransform;

        /// <summary>
        /// Starting value only; Init replaces it with the interval from the player settings.
        /// </summary>
        private float timeBetweenFires = 0.3f;
        /// <summary>
        /// Seconds left before the next shot is allowed; Update refills it to timeBetweenFires
        /// whenever it runs out or a shot is ready.
        /// </summary>
        private float timeTilNextFire;

        private Player player;
        private List<ZoneTapControlPlayer> zoneTapShot;

        private DirectionPointEnum currentDirection;
        private bool isFire;
        private float damage;
        private float speedBullet;
        private bool isDeath;
        private float live;
        private float maxlive;
        /// <summary>
        /// Set by the timer in Update and cleared by each shot; a direction change in
        /// ClickDirectionShot also sets it, so a new direction fires on the next frame.
        /// </summary>
        private bool canFire;
        public Transform PlayerTransform => player.transform;

        private List<ILiveListener> livesListeners = new List<ILiveListener>();

        #endregion

        #region Properties

        public float Live => live;
        public float MaxLive => maxlive;
        public DefaultSettingPlayer SettingPlayer => settingPlayer;
        public float TimeBetweenFires => timeBetweenFires;
        public float SpeedBullet => speedBullet;

        #endregion

        /// <summary>
        /// Unlike ChangeLive, this notifies listeners even when the value is unchanged and never
        /// checks for death.
        /// </summary>
        public void SetLive(float newLive)
        {
            float oldLive = live;
            live = newLive;
            if (livesListeners.Count > 0)
            {
                livesListeners.ForEach(curListener => curListener.OnLiveChange(live, oldLive));
            }
        }

        /// <summary>
        /// Init revives the player if dead and refills life, then the shield booster is used; the
        /// three-second wait comes after both, so it only delays when the coroutine ends.
        /// </summary>
        public IEnumerator RescuePlayer()
        {
            Init(settingPlayer);
            Singleton<TapSolderGame>.Instance.ControllerBooster.UseBooster(TypeBoosterEnum.Shield);
            yield return new WaitForSeconds(3f);
        }

        /// <summary>
        /// Once dead, further changes are ignored, so later hits cannot end the level a second
        /// time. Example: live 10 and addLive -4 gives listeners (6, 10) and a damage sound;
        /// addLive -12 gives -2, which triggers death.
        /// </summary>
        public void ChangeLive(float addLive)
        {
            if (isDeath)
            {
                return;
            }
            float oldLive = live;
            live += addLive;
            if (oldLive != live)
            {
                if (livesListeners.Count > 0)
                {
                    livesListeners.ForEach(curListener => curListener.OnLiveChange(live, oldLive));
                }
            }


            if (addLive < 0)
            {
                player.PlaySoundDamage();
            }

            if (live <= 0)
            {
                player.Death();
                // Set before the level is finished so that any ChangeLive call during that step
                // returns early.
                isDeath = true;
                SetFailLevel();
            }
        }

        private void SetFailLevel()
        {
            Singleton<TapSolderGame>.Instance.LevelFinish(false);
        }

        /// <summary>
        /// Adding the same listener twice has no effect.
        /// </summary>
        public void AddLiveListener(ILiveListener listener)
        {
            if (!livesListeners.Contains(listener))
            {
                livesListeners.Add(listener);
            }
        }

        public void RemoveLiveListener(ILiveListener listener)
        {
            livesListeners.Remove(listener);
        }

        /// <summary>
        /// The settings are stored and the upgrade listener added only on the first call, so later
        /// calls such as RescuePlayer keep the first settings and do not register again.
        /// </summary>
        public void Init(DefaultSettingPlayer defaultSettingPlayer)
        {
            if (settingPlayer == null)
            {
                settingPlayer = defaultSettingPlayer;
                Singleton<UpgradeManager>.Instance.AddListener(this);
            }

            ScreenGame screenGame = Singleton<GUIController>.Instance.FoundScreen<ScreenGame>();
            zoneTapShot = screenGame.ZoneTapList;
            // Each tap zone of the game screen reports presses to ClickDirectionShot.
            foreach (var curZone in zoneTapShot)
            {
                curZone.AddClickListener(this);
            }

            WeaponInfo weaponInfo;
            // The player is created once under spawnTransform and gets DamagePlayer as its damage
            // callback; on later calls a dead player is revived instead.
            if (player == null)
            {
                player = Instantiate(playerPrefab, spawnTransform.position, Quaternion.identity, spawnTransform);
                player.Init(DamagePlayer);
            }
            else
            {
                if (isDeath)
                {
                    player.Rescue();
                }
            }

            //тут реализуем апгрейд.
            SetLive(settingPlayer.Live + Singleton<UpgradeManager>.Instance.GetValueUpgrade(TypeUpgradeEnum.Live,
                Singleton<DataManager>.Instance.GetCurrentUpgradeData.levelUpgradeLive));
            // Max life is set to the new total, so each Init starts at full health.
            maxlive = live;
            timeBetweenFires = settingPlayer.TimeFires;
            // The clamp keeps speed from going negative: a base of 5 with an upgrade value of -7
            // gives 0.
            speedBullet = Mathf.Clamp(settingPlayer.SpeedBullet + Singleton<UpgradeManager>.Instance
                    .GetValueUpgrade(TypeUpgradeEnum.Gun, Singleton<DataManager>.Instance.GetCurrentUpgradeData
                        .levelUpgradeWeapon), 0,
                float.MaxValue);

            // Damage comes from the argument of this call, not from the stored settingPlayer.
            damage = defaultSettingPlayer.Damage;
            weaponInfo = settingPlayer.GetWeaponInfo(Singleton<DataManager>.Instance.GetCurrentUpgradeData
                .levelUpgradeWeapon);
            player.SetNewWeapon(weaponInfo, speedBullet);
            // Cleared last, so Update and ChangeLive resume only after setup is done.
            isDeath = false;
        }

        public void DamagePlayer(float damage)
        {
            ChangeLive(-damage);
        }

        /// <summary>
        /// The countdown runs only while no shot is pending. When it reaches zero, canFire is set
        /// and the timer refilled; with 0.3 s a held zone fires about every 0.3 s. While nothing is
        /// held, the else branch runs each frame and keeps canFire true.
        /// </summary>
        private void Update()
        {
            if (isDeath)
            {
                return;
            }

            if (!canFire && timeTilNextFire > 0)
            {
                timeTilNextFire -= Time.deltaTime;
            }
            else
            {
                canFire = true;
                timeTilNextFire = timeBetweenFires;
            }

            if (canFire && isFire)
            {
                canFire = false;
                if (player != null)
                {
                    player.Attack(currentDirection, damage);
                }
            }
        }

        /// <summary>
        /// Unregisters from every tap zone and from the upgrade manager, which is touched only if
        /// its singleton reports being awake.
        /// </summary>
        private void OnDestroy()
        {
            if (zoneTapShot != null)
            {
                foreach (var curZone in zoneTapShot)
                {
                    curZone.RemoveClickListener(this);
                }
            }

            if (Singleton<UpgradeManager>.IsAwake)
            {
                Singleton<UpgradeManager>.Instance.RemoveListener(this);
            }
        }

        /// <summary>
        /// Ignored while dead. A life upgrade replaces current life with the new total, refilling
        /// health; a gun upgrade recomputes speed and weapon with the same formula as Init.
        /// </summary>
        public void OnBuyUpgrade(TypeUpgradeEnum typeUpgrade)
        {
            if (isDeath)
            {
                return;
            }

            switch (typeUpgrade)
            {
                case TypeUpgradeEnum.Live:
                    SetLive(settingPlayer.Live + Singleton<UpgradeManager>.Instance.GetValueUpgrade(
                        TypeUpgradeEnum.Live,
                        Singleton<DataManager>.Instance.GetCurrentUpgradeData.levelUpgradeLive));
                    maxlive = live;
                    break;
                case TypeUpgradeEnum.Gun:
                    speedBullet = Mathf.Clamp(
                        settingPlayer.SpeedBullet + Singleton<UpgradeManager>.Instance.GetValueUpgrade(
                            TypeUpgradeEnum.Gun,
                            Singleton<DataManager>.Instance.GetCurrentUpgradeData.levelUpgradeWeapon), 0,
                        float.MaxValue);
                    WeaponInfo weaponInfo = settingPlayer.GetWeaponInfo(Singleton<DataManager>.Instance
                        .GetCurrentUpgradeData.levelUpgradeWeapon);
                    bulletPrefab = weaponInfo.BulletPrefab;
                    player.SetNewWeapon(weaponInfo, speedBullet);
                    break;
                case TypeUpgradeEnum.Booster:
                    Singleton<TapSolderGame>.Instance.ControllerBooster.UpdateBoosters();
                    break;
            }
        }

        /// <summary>
        /// Releasing a zone (isDown false) stops fire but keeps the last direction.
        /// </summary>
        public void ClickDirectionShot(DirectionPointEnum directionPointEnum, bool isDown)
        {
            if (currentDirection != directionPointEnum)
            {
                canFire = true;
            }

            currentDirection = directionPointEnum;
            isFire = isDown;
        }

        public void ActivateShield()
        {
            player.ActivateShield();
        }

        public void DeactivateShield()
        {
            player.DeactivateShield();
        }
    }
}
