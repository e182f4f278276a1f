/*
 * Card rarity tiers numbered 1 to 4, from N up to SSR.
 */
namespace Config
{
    public enum CardConfig_Rare
    {
        N = 1,
        R = 2,
        SR = 3,
        SSR = 4,
    }
}
