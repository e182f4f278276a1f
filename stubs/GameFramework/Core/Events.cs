// Stand-in for the Game Framework fork: event argument bases.
using System;

namespace GameFramework
{
    public abstract class GameFrameworkEventArgs : EventArgs
    {
        public abstract void Clear();
    }

    public abstract class BaseEventArgs : GameFrameworkEventArgs
    {
        public abstract int Id { get; }
    }
}

namespace GameFramework.Event
{
    public abstract class GameEventArgs : BaseEventArgs
    {
    }
}
