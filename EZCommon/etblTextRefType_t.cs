namespace EZCommon
{
    /// <summary>What a free text of tblText (or a remark of tblRemarks) refers to (iRefType).</summary>
    public enum etblTextRefType_t
    {
        CancellationReason = 1,
        brnSysParams = 2,
        Day = 3,
        DatesTxts = 4,
        ePosTerminalLocation = 5
    }
}
