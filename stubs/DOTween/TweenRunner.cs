// Stand-in for DOTween's tween manager: a MonoBehaviour on a hidden GameObject, made on first use,
// that advances every live tween once a frame by Time.deltaTime.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal class TweenRunner : MonoBehaviour
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();
        private static TweenRunner s_Runner;

        internal static void Add(Tween tween)
        {
            if (s_Runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                s_Runner = go.AddComponent<TweenRunner>();
            }
            s_Tweens.Add(tween);
        }

        // Completes the live tweens of one target; returns how many.
        internal static int CompleteTarget(Object target, bool withCallbacks)
        {
            int count = 0;
            foreach (Tween tween in s_Tweens.ToArray())
            {
                if (!tween.m_IsKilled && !tween.m_IsComplete && ReferenceEquals(tween.m_Target, target))
                {
                    tween.Complete(withCallbacks);
                    count++;
                }
            }
            return count;
        }

        private void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween tween in s_Tweens.ToArray())
            {
                tween.Advance(dt);
            }
            s_Tweens.RemoveAll(t => t.m_IsKilled);
        }
    }
}
