namespace EZCommon
{
    /// <summary>What is to be done with a line sent to the online service (iChangeLevel).</summary>
    public enum EChangeLevel
    {
        None = 0,
        Insert = 1,
        Update = 2,
        Delete = 3
    }
}
