/*
 * Plays a pooled one-shot explosion animation and returns the object to the TapSolderGame pool
 * when 'explosion' completes or when timeToDestroy seconds pass, whichever comes first. Activate
 * starts both the fallback timer and the animation, which plays once. Returning to the pool stops
 * the timer, so a completed animation cancels the pending timeout.
 */
using DragonBones;
using System.Collections;
using UnityEngine;

namespace tapSolder
{
    public class ExplosionObject : MonoBehaviour, IPoolObject
    {
        [SerializeField]
        private float timeToDestroy = 5.0f;

        private Coroutine destroyCoroutine;
        [SerializeField]
        private UnityArmatureComponent _armatureComponent;
        private AnimationState _activateState;

        private void Awake()
        {
            _armatureComponent.AddEventListener(EventObject.FADE_IN_COMPLETE, _animationEventHandler);
            _armatureComponent.AddEventListener(EventObject.FADE_OUT_COMPLETE, _animationEventHandler);
            _armatureComponent.AddEventListener(EventObject.COMPLETE, _animationEventHandler);
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, _animationEventHandler);
        }

        /// <summary>
        /// Only the COMPLETE event of 'explosion' counts; with playTimes 1 it fires once the single
        /// play ends. The armature is reset before the object goes back to the pool.
        /// </summary>
        private void _animationEventHandler(string type, EventObject eventObject)
        {
            if (type == EventObject.COMPLETE && eventObject.animationState.name == "explosion")
            {
                _armatureComponent.animation.Reset();
                _activateState.resetToPose = false;
                _activateState.autoFadeOutTime = _activateState.fadeTotalTime;

                DestroyBullet();
            }
        }

        private IEnumerator DestroyBulletCorutine()
        {
            yield return new WaitForSeconds(timeToDestroy);
            DestroyBullet();
        }

        private void DestroyBullet()
        {
            if (destroyCoroutine != null)
            {
                StopCoroutine(destroyCoroutine);
                destroyCoroutine = null;
            }

            Singleton<TapSolderGame>.Instance.Pool.DestroyFromPool(this.gameObject);
        }

        
        public bool IsPooledObject
        {
            get;
            set;
        }

        public void Deactivate()
        {
        }

        public void Activate(GameObject templatePrefab)
        {
            // Example: a one-second animation with timeToDestroy 5 returns after about one second.
            // The timer acts only if the completion event never arrives.
            destroyCoroutine = StartCoroutine(DestroyBulletCorutine());
            _activateState = _armatureComponent.animation.FadeIn("explosion", -1, 1, 0, null, AnimationFadeOutMode.SameGroup);
            _activateState.resetToPose = false;
            _activateState.autoFadeOutTime = _activateState.fadeTotalTime;
        }
    }
}
