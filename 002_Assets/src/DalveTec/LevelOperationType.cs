namespace DalveTec
{
    /// <summary>
    /// opType of Level/start, Dungeon/result: 0 is a claim through an in-game mail, 1 a normal clear.
    /// </summary>
    public enum LevelOperationType
    {
        Noraml = 1,
        SweepOnce = 2,
    }
}
