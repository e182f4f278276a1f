namespace DalveTec.UI
{
    /// <summary>
    /// Where the role function buttons open; the value is the rotation in degrees
    /// (around z) from the default layout, which opens downwards.
    /// </summary>
    public enum UILevelDirection
    {
        none = 0,
        downRight = 45,
        right = 90,
        upRight = 135,
        up = 180,
        upLeft = -135,
        left = -90,
        downLeft = -45,
    }

    public enum UILevelFuncBtnType
    {
        level,
        role,
    }

    public enum UILevelFunctionUnlockType
    {
        position,
        role,
    }
}
