/*
 * Two-state flag: 0 is invalid and 1 is active.
 */
namespace DalveTec
{
    public enum GameBoolenState
    {
        invalid = 0,
        active = 1,
    }
}
