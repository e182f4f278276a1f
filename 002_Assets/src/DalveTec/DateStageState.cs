/*
 * Stage progress state: 0 while still in progress, 1 when finished.
 */
namespace DalveTec
{
    public enum DateStageState
    {
        doing = 0,
        finished = 1,
    }
}
