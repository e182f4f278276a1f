/*
 * Plays a visual effect at the screen point of each left mouse press, once Init has been called;
 * until then Update returns at once. The camera field must be assigned for the screen-to-world
 * conversion.
 */
using Common.Vfx;
using GameFramework.Data;
using GameFramework.Event;
using UnityEngine;
using DalveTec.Data;
using UnityGameFramework.Runtime;
using GarviRio;
using DalveTec.Network;
using DalveTec.UI.MenuCommon;
using DalveTec.UI.Login;
using DalveTec.Scene;


namespace DalveTec.InputVfx
{
    public class InputVfxComponent : GameFrameworkComponent
    {
        public Camera m_camera;
        private bool m_initialized;
        internal void Init()
        {
            m_initialized = true;
        }

        private void Update()
        {
            if (!m_initialized)
            {
                return;
            }
            if (Input.GetMouseButtonDown(0))
            {
                CreateVfx(Input.mousePosition);
            }
        }

        private void CreateVfx(Vector3 v3)
        {
            Vector3 position = m_camera.ScreenToWorldPoint(v3);
            // Input.mousePosition has a z of 0; only x and y of the converted point are kept, and
            // depth is set to 50.
            Vector3 pos = new Vector3(position.x, position.y, 50);
            VfxPlayer.PlayAtPosition(20, pos, Vector3.zero, 0, 0, 10000, null);
        }
    }
}
