/*
 * Destroys every child of a Transform, unparenting each first so childCount drops before the
 * deferred Destroy runs. Also fetches the Transform's RectTransform, which is null when absent.
 */
namespace UnityEngine {
	public static class TransformExt
	{
		public static void RemoveAllChild(this Transform transform)
		{
			while (transform.childCount > 0)
			{
				var child = transform.GetChild(0);
				child.SetParent(null);
				Object.Destroy(child.gameObject);
			}
		}



		public static RectTransform RectTransform(this Transform transform)
		{
			return transform.GetComponent<RectTransform>();
		}
	}
}
