namespace Config
{
    /// <summary>
    /// The name of each value is the class DalveTec.Conditions.{name} that ConditionComponent creates.
    /// </summary>
    public enum ConditionListConfig_Type
    {
        PlayerLevelUpCondition = 1,
        LevelFinishCondition = 2,
        LevelOpenCondition = 3,
        ChapterFinishCondition = 4,
        StoryLevelFinishCondition = 5,
        FunctionUnLockCondition = 6,
        LiveEndCondition = 7,
        FormOpenCondition = 8,
        RefreshUIFormCondition = 9,
        PersonalFlieCondition = 10,
        ObtainTimeTaskRewadsCondition = 11,
        ActiveValueCondition = 12,
    }
}
