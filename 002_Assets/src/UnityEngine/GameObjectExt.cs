/*
 * Sets a layer on a GameObject and all its descendants breadth-first using a queue, and destroys
 * every child.
 */
using System.Collections.Generic;

namespace UnityEngine {
	public static class GameObjectExt
	{
		public static void SetLayerRecursively(this GameObject go, int layer)
		{
			var nodeQueue = new Queue<Transform>();
			nodeQueue.Enqueue(go.transform);
			while (nodeQueue.Count > 0)
			{
				var trans = nodeQueue.Dequeue();
				trans.gameObject.layer = layer;

				for (int i = 0; i < trans.childCount; i++)
				{
					nodeQueue.Enqueue(trans.GetChild(i));
				}
			}
		}

		public static void RemoveAllChild(this GameObject go)
		{
			while (go.transform.childCount > 0)
			{
				var child = go.transform.GetChild(0);
				// Destroy is deferred to frame end, so unparenting first is what lowers
				// childCount; without it the loop never ends.
				child.SetParent(null);
				Object.Destroy(child.gameObject);
			}
		}
	}
}
