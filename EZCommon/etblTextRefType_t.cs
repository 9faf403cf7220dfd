namespace EZCommon
{
    /// <summary>What a free text of tblText refers to (tblText.iRefType).</summary>
    public enum etblTextRefType_t
    {
        CancellationReason = 1,
        brnSysParams = 2
    }
}
