/*
 * Extension that greys or restores each Image and RawImage on a transform, then recurses into each
 * child by index to reach the whole subtree.
 */
namespace UnityEngine.UI
{
    public static class TransformGrayExt
    {
        /// <summary>
        /// 节点及所有子孙节点（含未激活的）上的 Image、RawImage 置灰或恢复
        /// </summary>
        public static void SetGray(this Transform transform, bool gray = true)
        {
            if (transform == null)
            {
                return;
            }

            foreach (Image image in transform.GetComponents<Image>())
            {
                image.SetGray(gray);
            }
            foreach (RawImage rawImage in transform.GetComponents<RawImage>())
            {
                rawImage.SetGray(gray);
            }
            // Recursion nests as deep as the hierarchy itself.
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).SetGray(gray);
            }
        }
    }
}
