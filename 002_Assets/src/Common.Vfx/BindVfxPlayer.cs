/*
 * Attaches an effect to a holder's bind point and keeps it there. OnBind stores the offset and
 * angle, resolves the bind point once, and places the effect through OnFollow. Each update stops
 * the effect if SetHolder was never given a holder; otherwise it mirrors the holder's visibility.
 */
using Config;
using GarviRio;
using UnityEngine;

namespace Common.Vfx
{
    public class BindVfxPlayer : VfxPlayer
    {
        private IVfxHolder m_holder;
        private Transform m_bindPoint;
        private Vector3 m_offset;
        private float m_angle;

        internal void SetHolder(IVfxHolder holder)
        {
            m_holder = holder;
        }

        /// <summary>
        /// Without a holder this returns early, so offset, angle and bind point stay unset and
        /// OnFollow moves nothing.
        /// </summary>
        protected override void OnBind(Vector3 offset, float angle)
        {
            if (m_holder == null)
            {
                Debug.LogWarning("--Exception-->特效没有指定EffectHolder,特效id:" + m_config.id);
                return;
            }

            m_offset = offset;
            m_angle = angle;

            //获取绑定挂点
            if (m_bindPoint == null)
                m_bindPoint = m_holder.GetBindPoint(m_config.bind_point);

            OnFollow();
        }

        protected override void OnFollow()
        {
            base.OnFollow();
            if (m_bindPoint != null)
            {
                Vector3 forward = m_bindPoint.forward;
                Vector3 right = m_bindPoint.right;
                // Only z and x apply, along forward and right; y is ignored. Offset (1,5,2) puts
                // the effect 2 ahead, 1 right, same height.
                transform.position = m_bindPoint.position + forward * m_offset.z + right * m_offset.x;
                transform.rotation = m_bindPoint.rotation * Quaternion.Euler(0, m_angle, 0);
            }
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            if (m_holder == null)
            {
                StopHard();
                return;
            }

            // Just one stage is toggled: start first, else loop, else disappear.
            if (m_startVfx != null)
                m_startVfx.SetActive(m_holder.IsVisible());

            else if (m_loopVfx != null)
                m_loopVfx.SetActive(m_holder.IsVisible());

            else if (m_disappearVfx != null)
                m_disappearVfx.gameObject.SetActive(m_holder.IsVisible());
        }
    }
}
