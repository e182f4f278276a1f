/*
 * Returns the GameObject's component of type T, adding one only when none exists, so repeated
 * calls give the same component.
 */
namespace UnityEngine
{
    public static class GameObjectComponentExt
    {
        /// <summary>
        /// 取组件，没有则添加
        /// </summary>
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            if (component == null)
            {
                component = gameObject.AddComponent<T>();
            }
            return component;
        }
    }
}
