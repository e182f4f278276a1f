/*
 * On Q, instantiates the prefab under this object and lays out all children in one vertical
 * column, downward from the anchored origin.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DalveTec.__Test
{
    public class TestGrid : MonoBehaviour
    {
        public GameObject prefab;
        public Vector2 spacing;
        public Vector2 childSize;

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Q))
            {
                AddChild(Object.Instantiate(prefab));
            }
        }

        void AddChild(GameObject child)
        {
            child.transform.SetParent(transform);
            child.transform.RectTransform().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, prefab.transform.RectTransform().rect.width);
            child.transform.RectTransform().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, prefab.transform.RectTransform().rect.height);
            // Making the new child the last sibling puts it at the bottom of the column.
            child.transform.SetAsLastSibling();
            Vector3 pos = Vector3.zero;
            // All children are repositioned, not just the new one, stepping down by childSize.y
            // plus spacing.y each; with 100 and 10, they sit at y 0, -110, -220.
            foreach (Transform childTransform in transform)
            {
                RectTransform rtf = childTransform.RectTransform();
                rtf.anchoredPosition3D = pos;
                pos += new Vector3(0, -childSize.y - spacing.y, 0);
            }
        }
    }
}
