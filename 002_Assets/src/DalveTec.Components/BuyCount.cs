namespace DalveTec.Components
{
    public static class BuyCount
    {
        /// <summary>
        /// Store ids passed to BuyComponent.InquireBuy (StoreConfig.id).
        /// </summary>
        public static class BuyCountType
        {
            public const int DungeonVit = 3;
            public const int Level = 4;
        }
    }
}
