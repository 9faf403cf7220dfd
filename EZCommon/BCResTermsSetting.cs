namespace EZCommon
{
    /// <summary>
    /// A part of the reservation form's terms (tblResTerms) for a property, a branch and a language: which order
    /// kinds (bit flags of eOrderLineType_t), order types, sales segments and room types (lstSIs) show it.
    /// Each kind keeps its own values in sValues.
    /// </summary>
    public abstract class BCResTermsSetting
    {
        public short iItemId;
        public short iItemBranchId;
        public int iLineId;
        public short iLang;
        public short iSort;
        public bool bActive;
        public int iFlag_eOrderLineType;
        public int iFlag_eOrderType2;
        public int iSalesSegment;
        public int iSelfCustField_0;
        public string lstSIs = "";

        /// <summary>The kind of the part (tblResTerms.iType).</summary>
        public abstract short iType { get; }

        /// <summary>The part's own values as tblResTerms.sValue holds them (split by '~').</summary>
        public abstract string sValues { get; }
    }
}
