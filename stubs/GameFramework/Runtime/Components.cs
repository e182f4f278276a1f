// Stand-in for UnityGameFramework.Runtime (the Game Framework fork): component base, base, event, procedure, sound and game saver components.
using System;
using System.Collections;
using System.Collections.Generic;
using GameFramework.Event;
using GameFramework.GameSaver;
using GameFramework.Procedure;
using GameFramework.Sound;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    public abstract class GameFrameworkComponent : MonoBehaviour
    {
        /// <summary>
        /// Empty in this stub, unlike Game Framework, whose Awake registers the component with
        /// GameEntry.
        /// </summary>
        protected virtual void Awake()
        {
        }
    }

    /// <summary>
    /// Empty in this stub; Game Framework's BaseComponent holds framework-wide settings such as
    /// frame rate and game speed.
    /// </summary>
    public sealed class BaseComponent : GameFrameworkComponent
    {
    }

    public sealed class EventComponent : GameFrameworkComponent
    {
        private readonly Dictionary<int, List<EventHandler<GameEventArgs>>> m_Handlers = new Dictionary<int, List<EventHandler<GameEventArgs>>>();
        private readonly Queue<QueuedEvent> m_Queue = new Queue<QueuedEvent>();

        public void Subscribe(int id, EventHandler<GameEventArgs> handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            List<EventHandler<GameEventArgs>> handlers;
            if (!m_Handlers.TryGetValue(id, out handlers))
            {
                handlers = new List<EventHandler<GameEventArgs>>();
                m_Handlers.Add(id, handlers);
            }

            // A duplicate handler is dropped silently in this stub, where Game Framework's event
            // pool throws.
            if (!handlers.Contains(handler))
            {
                handlers.Add(handler);
            }
        }

        public void Unsubscribe(int id, EventHandler<GameEventArgs> handler)
        {
            List<EventHandler<GameEventArgs>> handlers;
            if (handler != null && m_Handlers.TryGetValue(id, out handlers))
            {
                // A null or unsubscribed handler is ignored in this stub, where Game Framework
                // throws.
                handlers.Remove(handler);
            }
        }

        public void Fire(object sender, GameEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException(nameof(e));
            }

            m_Queue.Enqueue(new QueuedEvent(sender, e.Id, e));
        }

        public void Fire(object sender, int id, GameEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException(nameof(e));
            }

            m_Queue.Enqueue(new QueuedEvent(sender, id, e));
        }

        public void FireNow(object sender, GameEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException(nameof(e));
            }

            Deliver(sender, e.Id, e);
        }

        private void Update()
        {
            // Only what was queued before this frame's delivery began; events fired by handlers wait for the next frame.
            int count = m_Queue.Count;
            for (int i = 0; i < count; i++)
            {
                QueuedEvent queued = m_Queue.Dequeue();
                Deliver(queued.Sender, queued.Id, queued.Args);
            }
        }

        private void Deliver(object sender, int id, GameEventArgs e)
        {
            List<EventHandler<GameEventArgs>> handlers;
            if (!m_Handlers.TryGetValue(id, out handlers) || handlers.Count == 0)
            {
                return;
            }

            EventHandler<GameEventArgs>[] snapshot = handlers.ToArray();
            foreach (EventHandler<GameEventArgs> handler in snapshot)
            {
                if (!handlers.Contains(handler))
                {
                    continue;
                }

                try
                {
                    handler(sender, e);
                }
                catch (Exception exception)
                {
                    Debug.LogError("Event " + id + " (" + e.GetType().Name + ") handler " + handler.Method.DeclaringType + "." + handler.Method.Name + " failed: " + exception);
                }
            }
        }

        private struct QueuedEvent
        {
            public QueuedEvent(object sender, int id, GameEventArgs args)
            {
                Sender = sender;
                Id = id;
                Args = args;
            }

            public object Sender { get; }

            public int Id { get; }

            public GameEventArgs Args { get; }
        }
    }

    public sealed class ProcedureComponent : GameFrameworkComponent
    {
        public string[] AvailableProcedureTypeNames = new string[0];

        public string EntranceProcedureTypeName;

        private ProcedureManager m_ProcedureManager;

        public ProcedureBase CurrentProcedure
        {
            get { return m_ProcedureManager == null ? null : m_ProcedureManager.CurrentProcedure; }
        }

        private void Start()
        {
            List<ProcedureBase> procedures = new List<ProcedureBase>();
            Type entranceType = null;
            foreach (string typeName in AvailableProcedureTypeNames ?? new string[0])
            {
                Type type = FindType(typeName);
                if (type == null || !typeof(ProcedureBase).IsAssignableFrom(type) || type.IsAbstract)
                {
                    Debug.LogError("Can not find procedure type '" + typeName + "'.");
                    continue;
                }

                procedures.Add((ProcedureBase)Activator.CreateInstance(type));
                if (typeName == EntranceProcedureTypeName)
                {
                    entranceType = type;
                }
            }

            if (entranceType == null)
            {
                Debug.LogError("Entrance procedure '" + EntranceProcedureTypeName + "' is not one of the available procedures.");
                return;
            }

            m_ProcedureManager = new ProcedureManager();
            m_ProcedureManager.Initialize(procedures);
            StartCoroutine(StartEntrance(entranceType));
        }

        private IEnumerator StartEntrance(Type entranceType)
        {
            // As upstream: the entrance procedure starts at the end of the first frame, once every component has started.
            yield return new WaitForEndOfFrame();
            m_ProcedureManager.StartProcedure(entranceType);
        }

        private void Update()
        {
            if (m_ProcedureManager != null)
            {
                m_ProcedureManager.Update(Time.deltaTime, Time.unscaledDeltaTime);
            }
        }

        private static Type FindType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }

            Type type = Type.GetType(typeName);
            if (type != null)
            {
                return type;
            }

            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(typeName);
                if (type != null)
                {
                    return type;
                }
            }

            return null;
        }
    }

    public sealed class SoundComponent : GameFrameworkComponent
    {
        private readonly HashSet<int> m_Playing = new HashSet<int>();
        private int m_Serial;

        public int PlaySound(string soundAssetName, string soundGroupName, int priority, PlaySoundParams playSoundParams)
        {
            // Nothing is played in this stub: the call only logs and hands out serial ids, and
            // priority and playSoundParams are ignored, unlike Game Framework, which plays the
            // asset through a sound agent.
            int serialId = ++m_Serial;
            m_Playing.Add(serialId);
            Debug.Log("sound " + serialId + ": " + soundGroupName + " " + soundAssetName);
            return serialId;
        }

        public bool StopSound(int serialId)
        {
            // Only forgets the id; nothing is stopped.
            return m_Playing.Remove(serialId);
        }
    }

    public sealed class GameSaverComponent : GameFrameworkComponent
    {
        private readonly Dictionary<string, GameProfileBase> m_Profiles = new Dictionary<string, GameProfileBase>();

        // No new() constraint: the game's GameSaverExt calls this with only `where T : GameProfileBase`.
        public T GetGameProfile<T>(string name) where T : GameProfileBase
        {
            GameProfileBase profile;
            if (m_Profiles.TryGetValue(name ?? string.Empty, out profile) && profile is T)
            {
                return (T)profile;
            }

            T created = Activator.CreateInstance<T>();
            m_Profiles[name ?? string.Empty] = created;
            return created;
        }
    }
}
