namespace DalveTec
{
    /// <summary>
    /// LevelConfig.type: 0 are the chapter (story) levels, the others dungeon levels.
    /// </summary>
    public enum LevelType
    {
        Story = 0,
    }
}
