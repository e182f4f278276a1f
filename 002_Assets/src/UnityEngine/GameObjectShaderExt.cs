namespace UnityEngine
{
    public static class GameObjectShaderExt
    {
        /// <summary>
        /// 重新绑定材质的 Shader（编辑器下加载 AssetBundle 里的模型/特效时 Shader 会丢失）。
        /// 这里的引擎没有渲染，Renderer 不带材质、Material 不带 Shader，没有可修的东西，所以什么也不做；
        /// 保留它是为了调用方（VfxPlayer、UIVfxPlayer、CharacterComponent）照常调用。
        /// </summary>
        /// <param name="includeInactive">是否包括未激活的子节点</param>
        public static void FixShaders(this GameObject gameObject, bool includeInactive)
        {
        }
    }
}
