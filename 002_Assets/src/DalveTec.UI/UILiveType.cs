/*
 * Separates level from dungeon, numbered 0 and 1 in declared order.
 */
namespace DalveTec.UI
{
    public enum UILiveType
    {
        level,
        dungeon,
    }
}
