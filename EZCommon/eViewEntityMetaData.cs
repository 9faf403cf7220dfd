namespace EZCommon
{
    /// <summary>The metadata views of the program's entities, imported with <c>using static</c> (nothing of it is called here).</summary>
    public static class eViewEntityMetaData
    {
    }
}
