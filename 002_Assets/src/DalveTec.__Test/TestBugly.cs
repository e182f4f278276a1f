/*
 * Offers a Test method that always throws a plain Exception when called.
 */
using System;
using UnityEngine;

namespace DalveTec.__Test
{
    public class TestBugly : MonoBehaviour
    {
        public void Test()
        {
            throw new Exception("ahha");
        }
    }
}
