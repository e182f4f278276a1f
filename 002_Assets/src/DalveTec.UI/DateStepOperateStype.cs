/*
 * Names the step operations Buy (0) and Play (1).
 */
namespace DalveTec.UI
{
    public enum DateStepOperateStype
    {
        Buy,
        Play,
    }
}
