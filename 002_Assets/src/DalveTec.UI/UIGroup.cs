namespace DalveTec.UI
{
    /// <summary>
    /// UI group: the name is the group name, the value its depth.
    /// </summary>
    public enum UIGroup
    {
        Default = 0,
        Popup = 100,
    }
}
