namespace EZMisc
{
    /// <summary>What a text (tblTexts) or a remark (tblRemarks) belongs to (iRefType).</summary>
    public enum etblTextRefType_t
    {
        Day = 1,
        DatesTxts = 2,
        CancellationReason = 3,
        brnSysParams = 4
    }
}
