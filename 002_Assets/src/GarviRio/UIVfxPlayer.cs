/*
 * Plays one UI effect on its own holder GameObject. Play creates the holder, then Init finds the
 * AnimationConfig record and requests up to three prefabs; each prefab that arrives is
 * instantiated hidden, sorted above the owner form and timed. Update runs the states Loading,
 * Delaying, Starting, then Looping or Disappearing, and Finished, plus an optional flight that
 * ends in Stop. Stop, StopHard and arrival lead into BeginDisappear. Finish destroys the holder,
 * and OnDestroy unloads each asset kept in m_assets.
 */
using System;
using System.Collections.Generic;
using Config;
using GameFramework.Resource;
using UnityEngine;

namespace GarviRio
{
    /// <summary>
    /// 界面特效播放器
    /// 特效挂在界面节点下，按 AnimationConfig 载入 开始/循环/消失 三段资源（与 Common.Vfx.VfxPlayer 相同），
    /// 每段的时长取资源里粒子和动画的最长时长。
    /// 开始段播完：有循环段则进入循环并发出 OnFinished，直到 Stop；没有循环段则播消失段、发出 OnFinished 后销毁。
    /// Stop：不再循环（正在循环则转入消失段）；StopHard：立即转入消失段。被停掉的特效播完消失段后销毁，
    /// 之前没发过 OnFinished 的此时发出。OnFinished 每个特效只发一次。
    /// </summary>
    public class UIVfxPlayer : MonoBehaviour
    {
        /// <summary>
        /// Each non-empty resource name from the record is placed into this path to form the asset
        /// name.
        /// </summary>
        private const string VFX_ASSET_FORMAT = "Assets/Prefabs/{0}.prefab";
        private const float ARRIVE_DISTANCE_RATIO = 0.01f;  // 剩余距离小于起始距离的这个比例即视为到达
        /// <summary>
        /// Floor for the arrival distance, so a flight that starts on its target gets 0.001 and
        /// arrives in its first frame.
        /// </summary>
        private const float ARRIVE_DISTANCE_MIN = 0.001f;

        private AnimationConfig.Record m_config;
        private UGuiForm m_owner;
        private float m_delay;

        private GameObject m_startVfx;
        private GameObject m_loopVfx;
        private GameObject m_disappearVfx;
        private float m_startDuration;
        private float m_disappearDuration;

        private State m_state = State.Loading;
        /// <summary>
        /// Counts loads still in flight; Loading waits until this reaches zero, counting successes
        /// and failures alike.
        /// </summary>
        private int m_loadingCount;
        private readonly List<object> m_assets = new List<object>();
        private float m_timer;
        /// <summary>
        /// Set by Stop and StopHard; once this is set, EndStart goes to the disappear stage instead
        /// of the loop.
        /// </summary>
        private bool m_loopStopped;
        /// <summary>
        /// Records a StopHard that came during Loading; it is applied once all loads end, so the
        /// disappear prefab can still show.
        /// </summary>
        private bool m_stopHard;
        private bool m_finishedRaised;

        private bool m_moving;
        private Vector3 m_moveTarget;
        private float m_moveSpeed;
        private float m_moveArriveDistance;
        private Action m_onArrive;

        /// <summary>
        /// 特效播完（见类说明）
        /// </summary>
        public event Action<UIVfxPlayer> OnFinished;

        /// <summary>
        /// 在 parent 节点下播放特效
        /// </summary>
        /// <param name="vfxId">AnimationConfig id</param>
        /// <param name="owner">所属界面，特效的层级跟随界面</param>
        /// <param name="parent">挂点</param>
        /// <param name="delay">延迟播放的秒数</param>
        public static UIVfxPlayer Play(int vfxId, UGuiForm owner, Transform parent, float delay = 0f)
        {
            // With no parent, the owner's transform is used; if both are null, the holder stays at
            // the scene root.
            if (parent == null && owner != null)
            {
                parent = owner.transform;
            }

            UIVfxPlayer player = Create(vfxId, parent);
            player.Init(vfxId, owner, delay);
            return player;
        }

        /// <summary>
        /// 在界面上的世界坐标处播放特效
        /// </summary>
        public static UIVfxPlayer Play(int vfxId, UGuiForm owner, Vector3 position, float delay = 0f)
        {
            UIVfxPlayer player = Create(vfxId, owner != null ? owner.transform : null);
            // World position is set after parenting, so the effect lands on that point whatever
            // the parent's transform is.
            player.transform.position = position;
            player.Init(vfxId, owner, delay);
            return player;
        }

        public static void Stop(UIVfxPlayer player)
        {
            if (player != null)
            {
                player.Stop();
            }
        }

        public static void StopHard(UIVfxPlayer player)
        {
            if (player != null)
            {
                player.StopHard();
            }
        }

        /// <summary>
        /// 不再循环：正在循环的转入消失段，还在开始段的播完开始段后直接消失
        /// </summary>
        public void Stop()
        {
            m_loopStopped = true;
            // In Loading, Delaying or Starting, only the flag is set and EndStart acts on it
            // later; while disappearing or finished, nothing changes.
            if (m_state == State.Looping)
            {
                BeginDisappear();
            }
        }

        /// <summary>
        /// 立即结束开始段和循环段，播放消失段
        /// </summary>
        public void StopHard()
        {
            m_loopStopped = true;
            switch (m_state)
            {
                case State.Loading:
                    // Disappearing now would run before the disappear prefab is loaded, so the
                    // stop is deferred.
                    m_stopHard = true;
                    break;
                case State.Delaying:
                case State.Starting:
                case State.Looping:
                    BeginDisappear();
                    break;
            }
        }

        /// <summary>
        /// 以 speed（每秒逼近剩余距离的速率）飞向世界坐标 worldPos，到达后回调 onArrive 并停止特效
        /// </summary>
        public void MoveTo(Vector3 worldPos, float speed, Action onArrive = null)
        {
            m_moveTarget = worldPos;
            m_moveSpeed = speed;
            m_onArrive = onArrive;
            // The arrival radius is 1% of the starting distance, so a flight from 200 units away
            // ends within 2.
            m_moveArriveDistance = Math.Max(Distance(transform.position, worldPos) * ARRIVE_DISTANCE_RATIO, ARRIVE_DISTANCE_MIN);
            m_moving = true;
        }

        #region 私有方法

        private static UIVfxPlayer Create(int vfxId, Transform parent)
        {
            var go = new GameObject($"UIVfx_{vfxId}");
            go.transform.SetParent(parent);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            return go.AddComponent<UIVfxPlayer>();
        }

        private void Init(int vfxId, UGuiForm owner, float delay)
        {
            m_owner = owner;
            m_delay = delay;
            m_state = State.Loading;
            m_config = AnimationConfig.FindConfigByid(vfxId);
            // With no record nothing is loaded and the count stays 0, so every stage has zero
            // length; with no delay, the player finishes and raises OnFinished in its first
            // Update.
            if (m_config == null)
            {
                // 没有配置的特效什么也不显示，照常走完流程
                Debug.LogError($"找不到特效,id:{vfxId}");
                return;
            }

            // The index tells OnVfxLoaded which stage a prefab fills; an empty name leaves that
            // stage empty.
            LoadVfx(m_config.resource_start, 1);
            LoadVfx(m_config.resource_loop, 2);
            LoadVfx(m_config.resource_disappear, 3);
        }

        private void LoadVfx(string vfxName, int vfxIndex)
        {
            if (string.IsNullOrEmpty(vfxName))
            {
                return;
            }

            m_loadingCount++;
            string assetName = string.Format(VFX_ASSET_FORMAT, vfxName);
            GameEntry.Resource.LoadAsset(assetName, typeof(GameObject), new LoadAssetCallbacks(
                (name, asset, duration, userData) =>
                {
                    m_loadingCount--;
                    OnVfxLoaded(asset as GameObject, vfxIndex);
                    // Unity reports a destroyed player as null, and its OnDestroy has already
                    // emptied m_assets, so the asset is unloaded here instead of being kept.
                    if (this == null)
                    {
                        GameEntry.Resource.UnloadAsset(asset);
                    }
                    else
                    {
                        // A player that has finished but is not yet destroyed still keeps the
                        // asset here, so OnDestroy unloads it.
                        m_assets.Add(asset);
                    }
                },
                (name, status, errorMessage, userData) =>
                {
                    // 资源缺失时这一段当作空的
                    m_loadingCount--;
                    Debug.LogWarning($"特效资源加载失败:{name},status:{status},{errorMessage}");
                }));
        }

        private void OnVfxLoaded(GameObject prefab, int vfxIndex)
        {
            // A prefab that arrives after the player finished is not instantiated, though the load
            // callback still tracks its asset.
            if (this == null || m_state == State.Finished || prefab == null)
            {
                return;
            }

            GameObject obj = Instantiate(prefab);
            obj.FixShaders(false);
            obj.transform.SetParent(transform);
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localPosition = Vector3.zero;
            // The prefab root's own scale is replaced, either by the record's scale or by 1 when
            // the record has none.
            obj.transform.localScale = m_config.scale == null
                ? Vector3.one
                : new Vector3(m_config.scale.x, m_config.scale.y, m_config.scale.z);
            obj.SetActive(false);        //轮到这一段时才显示

            ChangeSortingOrder(obj);

            if (vfxIndex == 1)
            {
                m_startVfx = obj;
                // Only the start and disappear stages are timed; the loop runs until stopped, so
                // no duration is kept for it.
                m_startDuration = GetDuration(obj);
            }
            else if (vfxIndex == 2)
            {
                m_loopVfx = obj;
            }
            else
            {
                m_disappearVfx = obj;
                m_disappearDuration = GetDuration(obj);
            }
        }

        /// <summary>
        /// 特效显示在所属界面之上
        /// </summary>
        private void ChangeSortingOrder(GameObject vfx)
        {
            if (m_owner == null)
            {
                return;
            }

            // With Depth 100, every renderer under the instance gets order 101; without an owner,
            // renderers keep the prefab's orders.
            int sortingOrder = m_owner.Depth + 1;
            ForEachInChildren<Renderer>(vfx.transform, renderer => renderer.sortingOrder = sortingOrder);
        }

        /// <summary>
        /// 一段特效的时长：粒子时长和默认动画时长中最长的
        /// </summary>
        private static float GetDuration(GameObject vfx)
        {
            float maxDuration = 0f;
            // The instance was deactivated just before this, so only a walk that includes inactive
            // nodes finds anything.
            ForEachInChildren<ParticleSystem>(vfx.transform, ps => maxDuration = Math.Max(maxDuration, ps.main.duration));
            ForEachInChildren<Animation>(vfx.transform, animation =>
            {
                if (animation.clip != null)
                {
                    // Only each Animation's default clip counts, so particles of 1.5 s and a 2 s
                    // clip give 2. With neither, the stage lasts 0 and passes in the frame it
                    // starts.
                    maxDuration = Math.Max(maxDuration, animation[animation.clip.name].length);
                }
            });
            return maxDuration;
        }

        /// <summary>
        /// 包括未激活的子节点
        /// </summary>
        private static void ForEachInChildren<T>(Transform node, Action<T> action)
        {
            foreach (T component in node.GetComponents<T>())
            {
                action(component);
            }
            for (int i = 0; i < node.childCount; i++)
            {
                ForEachInChildren(node.GetChild(i), action);
            }
        }

        private void Update()
        {
            float deltaTime = Time.deltaTime;
            if (m_moving)
            {
                // Movement runs first, so an arrival this frame, which calls Stop, is seen by the
                // state update in the same frame.
                UpdateMove(deltaTime);
            }
            UpdateState(deltaTime);
        }

        private void UpdateState(float deltaTime)
        {
            // 时长为 0 的阶段在同一帧内连续走过
            while (true)
            {
                State before = m_state;
                switch (m_state)
                {
                    case State.Loading:
                        if (m_loadingCount > 0)
                        {
                            return;
                        }
                        if (m_stopHard)
                        {
                            BeginDisappear();
                        }
                        else
                        {
                            m_state = State.Delaying;
                            m_timer = m_delay;
                        }
                        break;
                    case State.Delaying:
                        m_timer -= deltaTime;
                        // The frame's time is spent only once: with a 0.1 s delay and a 0.3 s
                        // frame, the start stage still gets its full duration.
                        deltaTime = 0f;
                        if (m_timer > 0f)
                        {
                            return;
                        }
                        BeginStart();
                        break;
                    case State.Starting:
                        m_timer -= deltaTime;
                        deltaTime = 0f;
                        if (m_timer > 0f)
                        {
                            return;
                        }
                        EndStart();
                        break;
                    case State.Disappearing:
                        m_timer -= deltaTime;
                        deltaTime = 0f;
                        // 飞行中的特效到达目标后才结束
                        if (m_timer > 0f || m_moving)
                        {
                            return;
                        }
                        Finish();
                        return;
                    default:
                        return;
                }

                if (m_state == before)
                {
                    return;
                }
            }
        }

        private void BeginStart()
        {
            m_state = State.Starting;
            // Without a start prefab, the timer stays 0 and the stage ends in this same Update.
            m_timer = 0f;
            if (m_startVfx != null)
            {
                m_startVfx.SetActive(true);
                m_timer = m_startDuration;
            }
        }

        private void EndStart()
        {
            ReleaseVfx(ref m_startVfx);
            if (!m_loopStopped && m_loopVfx != null)
            {
                m_state = State.Looping;
                m_loopVfx.SetActive(true);
                // Entering the loop counts as finished for OnFinished, although the loop keeps
                // playing until stopped.
                RaiseFinished();
            }
            else
            {
                BeginDisappear();
            }
        }

        private void BeginDisappear()
        {
            // Releasing whatever start or loop instance remains lets this be called from any
            // earlier stage.
            ReleaseVfx(ref m_startVfx);
            ReleaseVfx(ref m_loopVfx);
            m_state = State.Disappearing;
            m_timer = 0f;

            // A hidden holder, whether it or an ancestor is inactive, goes straight to Finish and
            // is destroyed.
            if (!gameObject.activeInHierarchy)
            {
                // 看不见的特效不用再播消失段
                Finish();
                return;
            }

            if (m_disappearVfx != null)
            {
                m_disappearVfx.SetActive(true);
                // With no disappear prefab, the timer stays at 0, so the next UpdateState pass
                // finishes unless the effect is still flying.
                m_timer = m_disappearDuration;
            }
        }

        private void Finish()
        {
            ReleaseVfx(ref m_startVfx);
            ReleaseVfx(ref m_loopVfx);
            ReleaseVfx(ref m_disappearVfx);
            // Cleared so that an Update running before the deferred Destroy neither moves the
            // holder nor calls onArrive.
            m_moving = false;
            m_state = State.Finished;
            RaiseFinished();
            Destroy(gameObject);
        }

        /// <summary>
        /// 特效实例随播放器销毁，这时才释放载入的资源
        /// </summary>
        private void OnDestroy()
        {
            for (int i = 0; i < m_assets.Count; i++)
            {
                GameEntry.Resource.UnloadAsset(m_assets[i]);
            }
            m_assets.Clear();
        }

        private void RaiseFinished()
        {
            if (m_finishedRaised)
            {
                return;
            }

            m_finishedRaised = true;
            Action<UIVfxPlayer> handler = OnFinished;
            // Subscribers are dropped before the call, so nothing can receive OnFinished twice and
            // no handlers are held afterwards.
            OnFinished = null;
            handler?.Invoke(this);
        }

        private static void ReleaseVfx(ref GameObject vfx)
        {
            if (vfx != null)
            {
                Destroy(vfx);
            }
            // Taking the field by ref clears it, so later releases of the same field do nothing.
            vfx = null;
        }

        private void UpdateMove(float deltaTime)
        {
            Vector3 position = transform.position;
            // Each second covers 1 - e^-speed of the remaining distance; speed 5 and a 0.02 s
            // frame cover about 9.5%, and the path over time does not depend on frame length.
            float t = 1f - (float)Math.Exp(-m_moveSpeed * deltaTime);
            position = position + (m_moveTarget - position) * t;
            if (Distance(position, m_moveTarget) > m_moveArriveDistance)
            {
                transform.position = position;
                return;
            }

            transform.position = m_moveTarget;
            m_moving = false;
            Action onArrive = m_onArrive;
            m_onArrive = null;
            // The callback is cleared before it runs, so an onArrive that starts a new MoveTo
            // keeps its new callback.
            onArrive?.Invoke();
            Stop();
        }

        private static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        #endregion

        /// <summary>
        /// 载入->延迟->开始段->循环段->消失段->结束
        /// </summary>
        private enum State
        {
            Loading,
            Delaying,
            Starting,
            Looping,
            Disappearing,
            Finished,
        }
    }
}
