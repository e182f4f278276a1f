/*
 * Drives a particle effect built from up to three pooled prefabs (start, loop and disappear), from
 * asynchronous loading to destroying its own object. PlayAtPosition creates a host object with the
 * concrete player, and Init requests all three prefabs. Once three load reports arrive, the state
 * becomes Initialized and the load callback calls Play. OnPlay runs the start phase for its
 * longest particle duration, then keeps the loop running until Stop or StopHard, or goes straight
 * to stopping. Stopping releases the start and loop objects, plays the disappear phase, raises
 * OnFinished and destroys the host; subclasses supply placement through OnBind, OnFollow and
 * OnUpdate.
 */
using Config;
using GarviRio;
using System.Collections;
using UnityEngine;
using UnityGameFramework.Runtime;
using DalveTec.GOPool;

namespace Common.Vfx
{
    /// <summary>
    /// 特效播放器
    /// </summary>
    public abstract class VfxPlayer : MonoBehaviour
    {
        protected AnimationConfig.Record m_config;//特效配置
        /// <summary>
        /// This is the longest main duration among the start prefab's particle systems, and OnPlay
        /// waits this long before releasing the start object.
        /// </summary>
        private float m_startDuration;//初始阶段的粒子持续播放的时间
        private float m_disappearDuration;//消失阶段的粒子持续播放的时间

        protected GameObject m_startVfx = null;//初始阶段的粒子特效
        protected GameObject m_loopVfx = null;//循环阶段的粒子特效
        protected GameObject m_disappearVfx = null;//消失阶段的粒子特效

        private State m_state = State.NotInit;//当前状态
        /// <summary>
        /// Handle of the running OnPlay coroutine, kept so OnStopInternal can cancel it.
        /// </summary>
        private IEnumerator m_playCoroutine = null;

        public event System.Action OnFinished;

        public delegate void OnLoadVfxFinishedEventHandler(VfxPlayer vfxPlayer);
        private OnLoadVfxFinishedEventHandler m_loadCallback;
        private int m_loadedCount;//已经成功载入了多少个prefab(请通过CheckLoadState来计数)
        /// <summary>
        /// Set by Stop. OnPlay reads it after the start phase to skip the loop and stop instead.
        /// </summary>
        private bool m_loopStoped = false;

        //特效绑定的方式不同
        protected abstract void OnBind(Vector3 offset, float angle);
        /// <summary>
        /// If the id has no config, this logs and returns without creating anything, so the
        /// caller's callback never runs. Otherwise the new host object starts loading and calls
        /// back once all three prefabs have reported.
        /// </summary>
        private static void Load<T>(int vfxID, int sortingOrder, OnLoadVfxFinishedEventHandler loadCallback) where T : VfxPlayer
        {
            AnimationConfig.Record animationConfig = AnimationConfig.FindConfigByid(vfxID);
            if (animationConfig == null)
            {
                Debug.LogError($"找不到特效,id:{vfxID}");
                return;
            }

            GameObject go = new GameObject("VFX_" + animationConfig.id);
            var player = (VfxPlayer)go.AddComponent<T>();
            player.Init(animationConfig, sortingOrder, loadCallback);
        }

        /// <summary>
        /// 在指定位置播放特效(无目标)
        /// </summary>
        public static void PlayAtPosition(int vfxID, Vector3 pos, Vector3 offset, float angle = 0, float delay = 0, int sortingOrder = 0, System.Action<VfxPlayer> callback = null)
        {
            // Id 0 returns at once, with no object created and no callback.
            if (vfxID == 0)
                return;
            Load<PointVfxPlayer>(vfxID, sortingOrder, (player) =>
            {
                var handler = player as PointVfxPlayer;
                if (handler != null)
                {
                    handler.SetPosition(pos);
                    handler.Play(offset, angle, delay);
                }
                // The callback runs after Play has been called, receiving the player.
                callback?.Invoke(handler);
            });
        }

        public static void PlayAtPosition(int vfxID, Vector3 pos, float angle = 0, float delay = 0, int sortingOrder = 0, System.Action<VfxPlayer> callback = null)
        {
            PlayAtPosition(vfxID, pos, Vector3.zero, angle, delay, sortingOrder, callback);
        }

        #region 私有方法

        private void Init(AnimationConfig.Record config, int sortingOrder, OnLoadVfxFinishedEventHandler loadCallback)
        {
            m_config = config;
            m_loadCallback = loadCallback;
            m_loadedCount = 0;

            //载入特效,并初始化
            LoadVfx(m_config.resource_start, 1, sortingOrder);
            // The loop prefab uses the four-argument overload directly because no duration is
            // recorded for it; the loop runs until stopped.
            LoadVfx(m_config.resource_loop, 2, sortingOrder,loadFinish:null);
            LoadVfx(m_config.resource_disappear, 3, sortingOrder);
        }

        /// <summary>
        /// Each call reports to CheckLoadState exactly once: immediately for an empty name, or in
        /// the pool callback once the prefab arrives. So the three calls in Init always reach a
        /// count of three. Loaded objects are parented under this host, reset to the local origin,
        /// scaled from the config and hidden until their phase plays.
        /// </summary>
        private void LoadVfx(string vfxName, int vfxIndex, int sortingOrder, System.Action<GameObject> loadFinish)
        {
            if (!string.IsNullOrEmpty(vfxName))
            {
                GameEntry.GOPool.GetGameObjectFromAsset($"Assets/Prefabs/{vfxName}.prefab", (GameObject obj) =>
                {
                    obj.FixShaders(false);
                    obj.transform.SetParent(transform);
                    obj.transform.localRotation = Quaternion.identity;
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localScale = new Vector3(m_config.scale.x, m_config.scale.y, m_config.scale.z);
                    obj.gameObject.SetActive(false);        //初始化完成后设置为不可见

                    ChangeSortingOrder(obj, sortingOrder);

                    if (vfxIndex == 1)
                        m_startVfx = obj;
                    if (vfxIndex == 2)
                        m_loopVfx = obj;
                    if (vfxIndex == 3)
                        m_disappearVfx = obj;
                    loadFinish?.Invoke(obj);
                    // Counted after loadFinish, so this phase's duration is stored before the load
                    // callback can call Play.
                    CheckLoadState();
                });
            }
            else
            {
                loadFinish?.Invoke(null);
                CheckLoadState();
            }
        }

        /// <summary>
        /// 改变特效的Sorting Order
        /// </summary>
        public void ChangeAllSortingOrder(int sortingOrder)
        {
            ChangeSortingOrder(m_startVfx, sortingOrder);
            ChangeSortingOrder(m_loopVfx, sortingOrder);
            ChangeSortingOrder(m_disappearVfx, sortingOrder);
        }
        /// <summary>
        /// Sets the sorting order on the Renderers found under the object; a null object is
        /// ignored.
        /// </summary>
        private void ChangeSortingOrder(GameObject vfx, int sortingOrder)
        {
            if (vfx == null)
                return;

            Renderer[] renderers = vfx.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].sortingOrder = sortingOrder;
            }
        }

        /// <summary>
        /// Wraps the loader to record, for start (index 1) and disappear (index 3), the longest
        /// main.duration among the prefab's ParticleSystems. For example, systems of 0.5 s and 1.2
        /// s give 1.2. An empty name or a prefab with no systems leaves the duration at 0.
        /// </summary>
        private void LoadVfx(string vfxName, int vfxIndex, int sortingOrder)
        {
            LoadVfx(vfxName, vfxIndex, sortingOrder, (vfxObj) =>
            {
                if (vfxObj != null)
                {
                    float maxDuration = 0;
                    ParticleSystem[] pses = vfxObj.GetComponentsInChildren<ParticleSystem>();
                    for (int i = 0; i < pses.Length; i++)
                    {
                        if (maxDuration < pses[i].main.duration)
                            maxDuration = pses[i].main.duration;
                    }
                    if (vfxIndex == 1)
                        m_startDuration = maxDuration;
                    if (vfxIndex == 3)
                        m_disappearDuration = maxDuration;
                }
            });
        }
        /// <summary>
        /// 检查是否已经把3个特效都载入了
        /// </summary>
        private void CheckLoadState()
        {
            m_loadedCount++;
            // Three matches the three LoadVfx calls in Init. The callback is cleared and the
            // counter reset so the load callback fires only once.
            if (m_loadedCount >= 3)
            {
                //加载完成回调
                m_state = State.Initialized;
                m_loadCallback?.Invoke(this);
                m_loadCallback = null;
                m_loadedCount = 0;
            }
        }

        private void Update()
        {
            // Nothing runs while loading, delaying or stopped. Follow is reapplied every frame
            // only when the config enables it.
            if (m_state == State.Playing)
            {
                if (m_config.follow)
                {
                    OnFollow();
                }
                OnUpdate();
            }
        }
        protected virtual void OnUpdate() { }

        #endregion

        #region 播放

        /// <summary>
        /// Requires Initialized, so a call before every prefab has reported, or a second call after
        /// playback has started, only logs a warning. OnBind places the object before the coroutine
        /// starts, so the first visible frame is already positioned.
        /// </summary>
        public void Play(Vector3 offset, float angle, float delay)
        {
            if (m_state != State.Initialized)
            {
                Debug.LogWarning("--Warning-->只有Initialized状态的特效才能播放,当前状态:" + m_state);
                return;
            }

            OnBind(offset, angle);
            m_playCoroutine = OnPlay(delay);
            StartCoroutine(m_playCoroutine);
        }

        IEnumerator OnPlay(float delay)
        {
            // With no delay, the state goes straight from Initialized to Playing.
            if (delay > 0)
            {
                m_state = State.Delaying;
                yield return new WaitForSeconds(delay);
            }

            m_state = State.Playing;
            if (m_startVfx != null)
            {
                //播放粒子
                PlayVfx(m_startVfx);
                yield return new WaitForSeconds(m_startDuration);
                //释放资源
                GameEntry.GOPool.ReleaseObject(m_startVfx);
                m_startVfx = null;
            }
            // If Stop was called during the start phase, or there is no loop prefab, playback goes
            // straight to the disappear phase.
            if (!m_loopStoped && m_loopVfx != null)
            {
                //播放粒子
                PlayVfx(m_loopVfx);
            }
            else
            {
                // StopHard acts only in Playing, which was set above, so this call always begins
                // stopping.
                StopHard();
            }
        }

        /// <summary>
        /// Only a Playing effect can be stopped. Switching to Stopped first makes repeated calls do
        /// nothing, and a Delaying or Initialized effect is left as it is.
        /// </summary>
        public void StopHard()
        {
            if (m_state == State.Playing)
            {
                m_state = State.Stopped;

                StartCoroutine(OnStopInternal());
            }
        }
        /// <summary>
        /// Soft stop. While the start object is still held, only the flag is set and OnPlay stops
        /// after the start wait; once only the loop remains, stopping begins at once.
        /// </summary>
        public void Stop()
        {
            m_loopStoped = true;
            if (m_startVfx == null && m_loopVfx != null)
            {
                StopHard();
            }
        }

        IEnumerator OnStopInternal()
        {
            // Cancels OnPlay so its pending start wait does not resume and carry on the play
            // sequence.
            StopCoroutine(m_playCoroutine);
            m_playCoroutine = null;
            //释放初始阶段资源
            if (m_startVfx != null)
            {
                GameEntry.GOPool.ReleaseObject(m_startVfx);
                m_startVfx = null;
            }
            //释放循环阶段资源
            if (m_loopVfx != null)
            {
                GameEntry.GOPool.ReleaseObject(m_loopVfx);
                m_loopVfx = null;
            }

            //消失阶段异步播放
            if (m_disappearVfx != null)
            {
                //播放粒子
                PlayVfx(m_disappearVfx);
                yield return new WaitForSeconds(m_disappearDuration);
            }
            //释放消失阶段资源
            if (m_disappearVfx != null)
            {
                GameEntry.GOPool.ReleaseObject(m_disappearVfx);
                m_disappearVfx = null;
            }

            //播放完成回调
            if (OnFinished != null)
            {
                // Handlers are cleared after the call, so OnFinished fires once per effect.
                OnFinished();
                OnFinished = null;
            }

            //回收游戏对象
            Destroy(gameObject);
        }

        /// <summary>
        /// Activating the prefab starts its particles. OnUpdate runs right away so subclass
        /// visibility rules apply on the same frame.
        /// </summary>
        private void PlayVfx(GameObject ps)
        {
            if (ps == null)
                return;

            ps.SetActive(true);        //每次播放时设置为可见,粒子会直接播放
            OnUpdate();
        }


        protected virtual void OnFollow() { }

        /// <summary>
        /// 特效状态,未初始化->已初始化->播放中->播放完成
        /// </summary>
        protected enum State
        {
            NotInit,
            Initialized,
            /// <summary>
            /// Lasts from Play to the end of the delay; Update does nothing in this state.
            /// </summary>
            Delaying,
            Playing,
            /// <summary>
            /// Set by StopHard, and held while the disappear phase plays until the object is
            /// destroyed.
            /// </summary>
            Stopped
        }
        #endregion

    }
}
