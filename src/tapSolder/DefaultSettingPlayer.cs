/*
 * Asset with the player's default skin, base firing stats and a weapon list, from which
 * GetWeaponInfo picks the weapon for an upgrade level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace tapSolder
{
    [CreateAssetMenu(fileName = "DefaultSettingPlayer", menuName = "Data/DefaultSettingPlayer")]
    public class DefaultSettingPlayer : ScriptableObject
    {
        public Player DefaultSkin;
        public float Live;
        public float TimeFires = 2;
        public float SpeedBullet = 2;
        public float Damage = 100;
        public List<WeaponInfo> WeaponList;

        /// <summary>
        /// Starts at the first entry and keeps the last weapon, in list order, whose LevelOpen is
        /// reached. With LevelOpen 0, 3, 6 and level 4 it returns the second; a level below every
        /// LevelOpen returns the first. Needs a non-empty list.
        /// </summary>
        public WeaponInfo GetWeaponInfo(int lvlUpgradeGun)
        {
            var resultWeapon = WeaponList[0];

            foreach (var weapon in WeaponList)
            {
                if (lvlUpgradeGun >= weapon.LevelOpen)
                {
                    resultWeapon = weapon;
                }
            }
            return resultWeapon;
        }
    }

    [Serializable]
    public class WeaponInfo
    {
        public Bullet BulletPrefab;
        public WeaponTypeEnum WeaponType;
        public AudioClip ShootAudioClip;
        public int LevelOpen;

        public int countBullet;
        public float delayBullet;
    }
}
