/*
 * Vector extensions that drop Y to project onto the XZ plane, and that smooth a Vector2 toward a
 * target one axis at a time.
 */
namespace UnityEngine
{
    public static class VectorExt
    {
        /// <summary>
        /// For example, (1, 2, 3) becomes (1, 3).
        /// </summary>
        public static Vector2 ToXZVector2(this Vector3 vec3)
        {
            return new Vector2(vec3.x, vec3.z);
        }

        /// <summary>
        /// The caller must keep velocity between calls, because SmoothDamp updates each axis's
        /// speed through the ref.
        /// </summary>
        public static Vector2 SmoothTo(this Vector2 self, Vector2 dest, ref Vector2 velocity ,float smooth)
        {
            self.x = Mathf.SmoothDamp(self.x, dest.x, ref velocity.x, smooth);
            self.y = Mathf.SmoothDamp(self.y, dest.y, ref velocity.y, smooth);
            return self;
        }
    }
}
