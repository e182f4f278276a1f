// Stand-in for UnityEngine (Unity engine): the legacy Animation component, AnimationState, AnimationClip and WrapMode.
// Clips come from the layout file (name, length in seconds, optional event method); nothing is animated, but a clip
// plays over frames, reports isPlaying until its length has passed and then calls its event method by name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8,
    }

    public sealed class AnimationClip : Object
    {
        internal readonly float m_length;
        internal readonly string m_eventMethod;

        internal AnimationClip(string name, float length, string eventMethod)
        {
            this.name = name;
            m_length = length;
            m_eventMethod = eventMethod;
        }
    }

    public sealed class AnimationState
    {
        internal readonly AnimationClip m_clip;
        internal bool m_playing;

        internal AnimationState(AnimationClip clip)
        {
            m_clip = clip;
        }

        public float length => m_clip.m_length;

        public float speed { get; set; } = 1f;

        public float time { get; set; }
    }

    public sealed class Animation : Behaviour
    {
        internal List<AnimationClip> m_clips = new List<AnimationClip>();
        private AnimationClip m_clip;
        private bool m_clipAssigned;
        [NonSerialized]
        private Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
        [NonSerialized]
        private AnimationState m_current;

        // The default clip: the first one listed in the layout unless assigned.
        public AnimationClip clip
        {
            get => m_clipAssigned ? m_clip : (m_clips.Count > 0 ? m_clips[0] : null);
            set
            {
                m_clip = value;
                m_clipAssigned = true;
            }
        }

        /// <summary>
        /// Stored but never read: Tick ends every clip once its length has passed, whereas Unity
        /// loops, ping-pongs or clamps a clip according to its wrap mode.
        /// </summary>
        public WrapMode wrapMode { get; set; }

        public bool playAutomatically { get; set; } = true;

        public bool isPlaying => m_current != null;

        public AnimationState this[string name] => GetState(name, true);

        public bool Play()
        {
            AnimationClip defaultClip = clip;
            return defaultClip != null && Play(defaultClip.name);
        }

        public bool Play(string animation)
        {
            AnimationState state = GetState(animation, true);
            if (state == null)
            {
                return false;
            }
            if (m_current != null && m_current != state)
            {
                m_current.m_playing = false;
            }
            if (!state.m_playing)
            {
                if (state.speed >= 0f && state.time >= state.length)
                {
                    state.time = 0f;
                }
                else if (state.speed < 0f && state.time <= 0f)
                {
                    state.time = state.length;
                }
            }
            state.m_playing = true;
            m_current = state;
            return true;
        }

        // Stopping rewinds, as in Unity.
        public void Stop()
        {
            foreach (AnimationState state in m_states.Values)
            {
                state.m_playing = false;
                state.time = 0f;
            }
            m_current = null;
        }

        public void Stop(string name)
        {
            AnimationState state = GetState(name, false);
            if (state == null)
            {
                return;
            }
            state.m_playing = false;
            state.time = 0f;
            if (m_current == state)
            {
                m_current = null;
            }
        }

        internal void AddClip(AnimationClip animationClip) => m_clips.Add(animationClip);

        internal override void OnEngineEnable()
        {
            if (playAutomatically && m_current == null)
            {
                Play();
            }
        }

        internal void Tick(float deltaTime)
        {
            AnimationState state = m_current;
            if (state == null)
            {
                return;
            }
            state.time += deltaTime * state.speed;
            bool finished = state.speed >= 0f ? state.time >= state.length : state.time <= 0f;
            if (!finished)
            {
                return;
            }
            // The finished state keeps its time at the end (or at 0 when playing backwards),
            // whereas Unity's WrapMode.Once rewinds the time to the start when the clip stops;
            // Play here rewinds it only when the clip is started again.
            state.time = state.speed >= 0f ? state.length : 0f;
            state.m_playing = false;
            m_current = null;
            string method = state.m_clip.m_eventMethod;
            if (!string.IsNullOrEmpty(method))
            {
                SendAnimationEvent(method);
            }
        }

        // Like a Unity animation event: the named method on every MonoBehaviour of this GameObject.
        private void SendAnimationEvent(string method)
        {
            bool received = false;
            foreach (Component component in gameObject.m_components.ToArray())
            {
                if (!(component is MonoBehaviour behaviour) || behaviour.m_destroyed)
                {
                    continue;
                }
                MethodInfo info = Messages.Find(behaviour.GetType(), method, typeof(object));
                if (info != null)
                {
                    received = true;
                    Engine.Invoke(info, behaviour);
                }
            }
            if (!received)
            {
                Debug.LogWarning($"AnimationEvent '{method}' on '{name}' has no receiver.");
            }
        }

        private AnimationState GetState(string name, bool warn)
        {
            if (name != null && m_states.TryGetValue(name, out AnimationState state))
            {
                return state;
            }
            foreach (AnimationClip c in m_clips)
            {
                if (c.name == name)
                {
                    state = new AnimationState(c);
                    m_states[name] = state;
                    return state;
                }
            }
            if (warn)
            {
                Debug.LogWarning($"Animation '{this.name}': no clip named '{name}'.");
            }
            return null;
        }
    }
}
