using System;
using EZCommon;

/// <summary>
/// Plain mutable record with no methods; callers fill each field directly.
/// </summary>
public class TMemberEntryLogLine {
    public short iItemId;
    public short iExtraId;
    public short iQty;
    public short iEntrySoFar;
    public int iPK;
    public int iClientId;
    public int iAddsLineId;
    public int iOrderId;
    public string sExtraDesc;
    public  string sClientName;
    public bool bActive;
    public DateTime dtEntry;
    /// <summary>
    /// Defaults to dtItemDebit, so a new line is an item debit unless changed.
    /// </summary>
    public eDebitType_t eExtraDebitType = eDebitType_t.dtItemDebit;
}
