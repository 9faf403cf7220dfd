namespace EZCommon
{
    /// <summary>The kind of credit card.</summary>
    public enum eCCardType
    {
        Unknown = 0
    }
}
