/*
 * Reward kinds numbered 1 to 6, from item through playerexp.
 */
namespace Config
{
    public enum RewardConfig_Type
    {
        item = 1,
        card = 2,
        dialogue = 3,
        guide = 4,
        favor = 5,
        playerexp = 6,
    }
}
