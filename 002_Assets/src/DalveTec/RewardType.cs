namespace DalveTec
{
    /// <summary>
    /// RewardInfo.type; same numbering as Config.RewardConfig_Type.
    /// </summary>
    public enum RewardType
    {
        Item = 1,
        Card = 2,
        Exp = 6,

        道具 = Item,
        角色卡 = Card,
        角色头像 = 3,
        角色好感度 = 5,
        折扇 = Exp,
    }
}
