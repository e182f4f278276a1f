/*
 * Plays an effect at a fixed world point. SetPosition must come before Play, and OnBind places the
 * effect at that point plus the offset, turned by the angle around Y.
 */
using Config;
using GarviRio;
using UnityEngine;

namespace Common.Vfx
{
    public class PointVfxPlayer : VfxPlayer
    {
        private Vector3 m_pos;


        internal void SetPosition(Vector3 pos)
        {
            m_pos = pos;
        }

        protected override void OnBind(Vector3 offset, float angle)
        {
            transform.position = m_pos + offset;
            transform.rotation = Quaternion.Euler(0, angle, 0);
        }
    }
}
