/*
 * Reward state numbered from 1: waiting to be received, then finished.
 */
namespace DalveTec
{
    public enum RewardState
    {
        waitReceived = 1,
        finish = 2,
    }
}
