/*
 * Depth-first, preorder name search over a transform's descendants that can skip earlier matches;
 * the starting transform itself is never tested. FindChild rejects null, empty names and negative
 * indexes, then passes the number of matches to skip into the recursive Find by reference, so the
 * countdown carries across branches.
 */
namespace UnityEngine
{
    public static class TransformFindExt
    {
        /// <summary>
        /// 在所有子孙节点（含未激活的，深度优先）中找第 index 个（从 0 开始）名为 name 的节点，找不到返回 null
        /// </summary>
        public static Transform FindChild(this Transform transform, string name, int index = 0)
        {
            if (transform == null || string.IsNullOrEmpty(name) || index < 0)
            {
                return null;
            }

            int remain = index;
            return Find(transform, name, ref remain);
        }

        /// <summary>
        /// 找第一个名为 name 的子孙节点上的组件 T
        /// </summary>
        public static T FindChild<T>(this Transform transform, string name) where T : Component
        {
            Transform child = transform.FindChild(name);
            return child == null ? null : child.GetComponent<T>();
        }

        private static Transform Find(Transform parent, string name, ref int remain)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == name)
                {
                    if (remain == 0)
                    {
                        return child;
                    }
                    // Example: with index 1 the first match lowers remain to 0 and the next match
                    // in preorder is returned.
                    remain--;
                }

                Transform found = Find(child, name, ref remain);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
