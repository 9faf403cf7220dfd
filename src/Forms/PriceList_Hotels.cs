using EZMiscForms;

namespace MidaLia
{
    /// <summary>The price lists of the chain (ItemPrice of the parent property), which the replication sends with the property's own.</summary>
    public class PriceList_Hotels : BCTblGridForm
    {
        public PriceList_Hotels(CSettings a_Settings, EZMisc.CInfoToken a_Token, EZdb.CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iParentItemId, a_mdb.Translate("PriceList_Hotels", a_Token.eLang), "ItemPrice", "iLineId", "iSubItemId,iPriceLevel,dtStart,dtEnd,cMidWeek,cWeekEnd,bActive", "iSubItemId,cMidWeek")
        {
            Name = "PriceList_Hotels";
        }
    }
}
