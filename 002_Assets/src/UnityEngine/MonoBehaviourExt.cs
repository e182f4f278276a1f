/*
 * Shows or hides a component's GameObject, and does nothing if the component is null or destroyed.
 */
using UnityEngine;

namespace UnityEngine {
	public static class MonoBehaviourExt
	{
		public static void SetActive(this Component component, bool active)
		{
			if (component)
				component.gameObject.SetActive(active);
		}
	}
}
