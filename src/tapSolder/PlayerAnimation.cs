/*
 * Drives the player's DragonBones armature for each weapon. A table maps each weapon type to its
 * idle, straight-shot, upward-shot, death and rescue animation names, and SetGun selects the
 * entry. The shoot methods fade into a one-shot attack, which the loop-complete handler replaces
 * with idle. Damage and rescue sounds are played here too, and the animation methods use the entry
 * that SetGun chose.
 */
using System;
using System.Collections.Generic;
using DragonBones;
using UnityEngine;

namespace tapSolder
{
    public class PlayerAnimation : MonoBehaviour
    {
        [SerializeField] private UnityArmatureComponent _armatureComponent;

        private DragonBones.AnimationState _activateState;

        private List<AnimationWeaponPlayer> AnimationWeaponPlayerList;
        private AnimationWeaponPlayer currentAnimationWeaponPlayer;
        
        [Header("Sounds")] [SerializeField] private AudioClip getDamageAudioClip;
        [SerializeField] private AudioClip deathAudioClip;
        [SerializeField] private AudioClip rescueAudioClip;

        private void Awake()
        {
            // Four event types are subscribed, but the handler reacts only to LOOP_COMPLETE.
            _armatureComponent.AddEventListener(EventObject.FADE_IN_COMPLETE, _animationEventHandler);
            _armatureComponent.AddEventListener(EventObject.FADE_OUT_COMPLETE, _animationEventHandler);
            _armatureComponent.AddEventListener(EventObject.COMPLETE, _animationEventHandler);
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, _animationEventHandler);
            // The list is built in Awake, so a SetGun call that arrives earlier finds a null list
            // and returns without effect.
            InitAnimWeapon();
        }

        private void InitAnimWeapon()
        {
            AnimationWeaponPlayerList = new List<AnimationWeaponPlayer>();
            AnimationWeaponPlayerList.Add(new AnimationWeaponPlayer(WeaponTypeEnum.gun,"Edle_Pist","Atack_Pist_Straight","Atack_Pist_UP","Death_Pist", "Rescue_Pist"));
            AnimationWeaponPlayerList.Add(new AnimationWeaponPlayer(WeaponTypeEnum.shotgun,"Edle_Shootgun","Atack_Shoot_Straight","Atack_Shootgun_UP","Death_ShootGun", "Rescue_Shootgun"));
            AnimationWeaponPlayerList.Add(new AnimationWeaponPlayer(WeaponTypeEnum.autoGun,"Edle_Aut","Atack_Aut_Straight","Atack_Aut_UP","Death_Aut", "Rescue_Aut"));
        }

        public void SetGun(WeaponTypeEnum weaponType)
        {
            // Skips reselecting the weapon already shown, so its idle is not restarted. An unknown
            // type keeps the previous entry but still fades into its idle.
            if (AnimationWeaponPlayerList == null || currentAnimationWeaponPlayer!=null &&currentAnimationWeaponPlayer.WeaponType == weaponType)
            {
                return;
            }
            var index = AnimationWeaponPlayerList.FindIndex((g) => g.WeaponType == weaponType);
            if(index != -1)
            {
                currentAnimationWeaponPlayer = AnimationWeaponPlayerList[index];
            }

            // A play count of 0 loops the idle until another state in the same group replaces it.
            _activateState = _armatureComponent.animation.FadeIn(currentAnimationWeaponPlayer.Idle, -1f, 0,0,null, AnimationFadeOutMode.SameGroup);
        }
        
        private void _animationEventHandler(string type, EventObject eventObject)
        {
            if (type == DragonBones.EventObject.LOOP_COMPLETE)
            {
                // Only the current weapon's shot animations return to idle; loop ends of idle or
                // any other animation are ignored.
                if (eventObject.animationState.name == currentAnimationWeaponPlayer.Shoot|| eventObject.animationState.name == currentAnimationWeaponPlayer.ShootUp)
                {
                    _activateState = _armatureComponent.animation.FadeIn(currentAnimationWeaponPlayer.Idle, -1f, -1, 0, null, AnimationFadeOutMode.SameGroup);
                }
            }
        }

        public void ShootPlay(bool isLeft)
        {
            // The armature is mirrored for right-side shots, so its unflipped pose faces left.
            _armatureComponent.armature.flipX = !isLeft; 
            // The shot plays once. resetToPose false keeps the bones where the shot leaves them,
            // and setting autoFadeOutTime to the fade-in time makes the state fade out over the
            // same span.
            _activateState = _armatureComponent.animation.FadeIn(currentAnimationWeaponPlayer.Shoot, -1f, 1, 0,null, AnimationFadeOutMode.SameGroup);
            _activateState.resetToPose = false;
            _activateState.autoFadeOutTime = _activateState.fadeTotalTime;
        }
        public void ShootUpPlay(bool isLeft)
        {
            _armatureComponent.armature.flipX = !isLeft; 
            _activateState = _armatureComponent.animation.FadeIn(currentAnimationWeaponPlayer.ShootUp, -1f, 1, 0,null, AnimationFadeOutMode.SameGroup);
            _activateState.resetToPose = false;
            _activateState.autoFadeOutTime = _activateState.fadeTotalTime;
        }

        public void DeathPlay()
        {
            // The current state is stopped outright rather than faded, then the death animation
            // plays once.
            _activateState.Stop();
            _activateState = _armatureComponent.animation.Play(currentAnimationWeaponPlayer.Death, 1);
        }

        public void DamagePlay()
        {
            if (getDamageAudioClip != null)
            {
                SoundManager.PlaySound(getDamageAudioClip);
            }
        }

        public void RescuePlay()
        {
            if (rescueAudioClip != null)
            {
                SoundManager.PlaySound(rescueAudioClip);
            }
            _activateState = _armatureComponent.animation.Play(currentAnimationWeaponPlayer.Rescue, 1);
        }
    }

    /// <summary>
    /// Serializable record tying one weapon type to its five animation names, filled by
    /// InitAnimWeapon.
    /// </summary>
    [Serializable]
    public class AnimationWeaponPlayer
    {
        public WeaponTypeEnum WeaponType;
        public string Idle;
        public string Shoot;
        public string ShootUp;
        public string Death;
        public string Rescue;

        public AnimationWeaponPlayer(WeaponTypeEnum weaponType, string idle, string shoot, string shootUp, string death, string rescue)
        {
            WeaponType = weaponType;
            Idle = idle;
            Shoot = shoot;
            ShootUp = shootUp;
            Death = death;
            Rescue = rescue;
        }
    }
}
