/*
 * Renders one character model into a RawImage through a private orthographic camera. Start creates
 * the camera, disabled and limited to the Character layer. ShowCharacter loads the model for a
 * RoleModel id from the pool, moves it onto that layer under this component, and points the camera
 * at a temporary RenderTexture that the image displays. Asking again for the same model only
 * replays the animations. HideCharacter releases the model and texture and turns the camera off.
 */
using Config;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using DalveTec.Story.Actions;

namespace DalveTec.Character
{
    public class CharacterComponent : GameFrameworkComponent
    {

        private Camera m_characterCamera = null;//角色相机

        private string m_lastAvatar;
        private GameObject m_characterModel;
        private void Start()
        {
            m_characterCamera = new GameObject("Character Camera").AddComponent<Camera>();
            m_characterCamera.transform.SetParent(transform);
            // Placed 2 units up and 10 back in local space. With orthographic size 3 the camera
            // shows 6 units of height around models set at this component's origin.
            m_characterCamera.transform.localPosition = new Vector3(0, 2f, -10f);
            m_characterCamera.transform.localScale = Vector3.one;
            m_characterCamera.orthographic = true;
            m_characterCamera.orthographicSize = 3f;
            m_characterCamera.clearFlags = CameraClearFlags.SolidColor;
            m_characterCamera.cullingMask = 1 << LayerMask.NameToLayer("Character");
            m_characterCamera.enabled = false;
        }

        public void ShowCharacter(RawImage image, int npcModel, ActionData body, ActionData face, ActionData mouth)
        {
            RoleModelConfig.Record roleModel = RoleModelConfig.FindConfigByid(npcModel);
            if (roleModel == null)
            {
                Debug.LogError($"找不到RoleModel,id:{npcModel}");
                return;
            }

            var avatar = roleModel.model;

            // Same model as last time: loading is skipped and only the new body, face and mouth
            // actions are applied.
            if (m_lastAvatar == avatar)
            {
                OnCharacterLoadFinish(body, face, mouth);
                return;
            }

            // Releases the previous model, its texture and the camera before another model loads.
            if (!string.IsNullOrEmpty(m_lastAvatar))
                HideCharacter();

            string assetName = $"Assets/{avatar}.prefab";
            GameEntry.GOPool.GetGameObjectFromAsset(assetName, (GameObject obj) =>
            {
                // Recorded only when loading completes, so a repeat request made before then loads
                // the model again.
                m_lastAvatar = avatar;

                m_characterModel = obj;
                m_characterModel.FixShaders(true);
                m_characterModel.gameObject.SetActive(true);
                m_characterModel.transform.SetParent(transform);
                m_characterModel.transform.localPosition = Vector3.zero;
                m_characterModel.transform.localScale = Vector3.one * roleModel.scale;

                // Needed because the camera's culling mask renders only the Character layer.
                m_characterModel.SetLayerRecursively(LayerMask.NameToLayer("Character"));

                //开启相机
                m_characterCamera.enabled = true;
                // Texture size follows the image rect, truncated to whole pixels. HideCharacter
                // returns the texture to the temporary pool.
                m_characterCamera.targetTexture = RenderTexture.GetTemporary((int)image.rectTransform.rect.width, (int)image.rectTransform.rect.height, 0, RenderTextureFormat.Default);
                image.texture = m_characterCamera.targetTexture;
                image.SetActive(true);

                OnCharacterLoadFinish(body, face, mouth);
            });

        }

        /// <summary>
        /// Also called from ShowCharacter when switching models. Clearing m_lastAvatar makes the
        /// next ShowCharacter load the model fresh.
        /// </summary>
        public void HideCharacter()
        {
            m_lastAvatar = null;
            GameEntry.GOPool.ReleaseObject(m_characterModel);
            m_characterModel = null;
            if (m_characterCamera.targetTexture != null)
            {
                RenderTexture.ReleaseTemporary(m_characterCamera.targetTexture);
                m_characterCamera.targetTexture = null;
            }
            m_characterCamera.enabled = false;
        }

        private void OnCharacterLoadFinish(ActionData body, ActionData face, ActionData mouth)
        {
            // With no model loaded, the animator is null and each PlayAnimation call returns at
            // once.
            Animator animator = m_characterModel == null ? null : m_characterModel.GetComponentInChildren<Animator>();
            PlayAnimation(animator, body);
            PlayAnimation(animator, face);
            PlayAnimation(animator, mouth);
        }

        private void PlayAnimation(Animator animator, ActionData data)
        {
            if (animator == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(data.name))
                return;

            // The action name serves both as the config key and as the Animator parameter name.
            RoleActionConfig.Record actionConfig = RoleActionConfig.FindConfigByname(data.name);
            switch (actionConfig.type)
            {
                case RoleActionConfig_Type.isBool://true false
                    // arg must parse as a bool, such as "true" or "False"; any other text makes
                    // bool.Parse throw.
                    animator.SetBool(data.name, bool.Parse(data.arg));
                    break;
                case RoleActionConfig_Type.isTrigger:
                    animator.SetTrigger(data.name);
                    break;
                default:
                    break;
            }
        }
    }
}
