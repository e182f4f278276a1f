/*
 * Contract for an object that exposes bind-point transforms and reports visibility.
 */
using UnityEngine;

namespace Common.Vfx
{
    public interface IVfxHolder
    {
        Transform GetBindPoint(int bindPointId);

        bool IsVisible();
    }
}
