// Stands in for DragonBones (the DragonBonesCSharp skeletal animation runtime for Unity); nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DragonBones
{
    public delegate void ListenerDelegate<T>(string type, T eventObject);

    public enum AnimationFadeOutMode
    {
        None,
        SameLayer,
        SameGroup,
        SameLayerAndGroup,
        All,
        Single
    }

    public class EventObject
    {
        public const string FADE_IN_COMPLETE = "fadeInComplete";
        public const string FADE_OUT_COMPLETE = "fadeOutComplete";
        public const string COMPLETE = "complete";
        public const string LOOP_COMPLETE = "loopComplete";

        public AnimationState animationState;
    }

    public class Armature
    {
        public bool flipX;
    }

    public class AnimationState
    {
        public string name;
        public bool resetToPose = true;
        public float autoFadeOutTime = -1f;
        public float fadeTotalTime;

        internal int playTimes;
        internal float time;
        internal int loopsDone;
        internal bool fadeInDone;
        internal bool isPlaying = true;

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Animation
    {
        /// <summary>With no animation data every animation lasts this long per loop.</summary>
        public const float LoopLength = 0.5f;
        public const float DefaultFadeInTime = 0.1f;

        private readonly UnityArmatureComponent owner;
        private AnimationState state;

        internal Animation(UnityArmatureComponent owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Only one animation state is kept, and layer, group and fadeOutMode are ignored. The old
        /// state just stops, with no fade-out and no FADE_OUT_COMPLETE event, whereas DragonBones
        /// fades earlier states out by the given mode.
        /// </summary>
        public AnimationState FadeIn(string animationName, float fadeInTime = -1f, int playTimes = -1, int layer = 0,
            string group = null, AnimationFadeOutMode fadeOutMode = AnimationFadeOutMode.SameLayerAndGroup)
        {
            if (state != null)
            {
                state.isPlaying = false;
            }
            state = new AnimationState
            {
                name = animationName,
                playTimes = playTimes,
                fadeTotalTime = fadeInTime < 0f ? DefaultFadeInTime : fadeInTime
            };
            return state;
        }

        /// <summary>
        /// A playTimes of zero or below loops forever here, whereas DragonBones loops forever on 0
        /// and takes the animation data's count on -1. A null name starts a nameless state here,
        /// instead of resuming, replaying or playing the default animation as DragonBones does.
        /// </summary>
        public AnimationState Play(string animationName = null, int playTimes = -1)
        {
            return FadeIn(animationName, 0f, playTimes);
        }

        public void Reset()
        {
            if (state != null)
            {
                state.isPlaying = false;
            }
            state = null;
        }

        internal void Advance(float deltaTime)
        {
            var current = state;
            if (current == null || !current.isPlaying)
            {
                return;
            }
            current.time += deltaTime;
            if (!current.fadeInDone && current.time >= current.fadeTotalTime)
            {
                current.fadeInDone = true;
                owner.Dispatch(EventObject.FADE_IN_COMPLETE, current);
            }
            while (IsCurrent(current) && current.time >= (current.loopsDone + 1) * LoopLength)
            {
                current.loopsDone++;
                owner.Dispatch(EventObject.LOOP_COMPLETE, current);
                if (IsCurrent(current) && current.playTimes > 0 && current.loopsDone >= current.playTimes)
                {
                    current.isPlaying = false;
                    owner.Dispatch(EventObject.COMPLETE, current);
                }
            }
        }

        private bool IsCurrent(AnimationState s)
        {
            return state == s && s.isPlaying;
        }
    }

    public class UnityArmatureComponent : MonoBehaviour
    {
        [NonSerialized] private Animation _animation;
        [NonSerialized] private Armature _armature;
        [NonSerialized] private Dictionary<string, List<ListenerDelegate<EventObject>>> _listeners;

        public Animation animation => _animation ??= new Animation(this);
        public Armature armature => _armature ??= new Armature();

        public void AddEventListener(string type, ListenerDelegate<EventObject> listener)
        {
            _listeners ??= new Dictionary<string, List<ListenerDelegate<EventObject>>>();
            if (!_listeners.TryGetValue(type, out var list))
            {
                list = new List<ListenerDelegate<EventObject>>();
                _listeners[type] = list;
            }
            list.Add(listener);
        }

        internal void Dispatch(string type, AnimationState state)
        {
            if (_listeners == null || !_listeners.TryGetValue(type, out var list))
            {
                return;
            }
            var e = new EventObject { animationState = state };
            foreach (var listener in list.ToArray())
            {
                listener(type, e);
            }
        }

        private void Update()
        {
            animation.Advance(Time.deltaTime);
        }
    }
}
