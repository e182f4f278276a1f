namespace DalveTec
{
    /// <summary>
    /// Same numbering as SocialConfig.type (1 newsfeed, 2 message, 3 telephone).
    /// </summary>
    public enum SocialType
    {
        All = 0,
        newsfeed = 1,
        message = 2,
        phone = 3,
    }
}
