// Stand-in for DOTween (DG.Tweening): the enums the game names, with DOTween's numbering.
namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear = 1,
        InCubic = 8
    }

    // Restart (0) is the default when SetLoops is given no type.
    public enum LoopType
    {
        Yoyo = 1
    }

    public enum PathMode
    {
        Full3D = 1
    }

    public enum PathType
    {
        Linear = 0,
        CatmullRom = 1
    }

    public enum RotateMode
    {
        Fast = 0,
        FastBeyond360 = 1
    }

    public enum ScrambleMode
    {
        None = 0,
        Numerals = 4
    }
}
