/*
 * Two enums, four item kinds and three directions, each numbered from 0.
 */
namespace DalveTec.UI
{
    public enum UIDiamondItem
    {
        Gold,
        Diamond,
        Vit,
        DungeonVit,
    }

    public enum UIDiamondDirection
    {
        Down,
        Left,
        TopRight,
    }
}
