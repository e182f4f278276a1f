/*
 * Applies the inspector sortingOrder to this object's Renderer once, at Start.
 */
using UnityEngine;

namespace DalveTec.__Test
{
    public class TestSortingOrder : MonoBehaviour
    {
        public int sortingOrder;

        void Start()
        {
            GetComponent<Renderer>().sortingOrder = sortingOrder;
        }
    }
}
