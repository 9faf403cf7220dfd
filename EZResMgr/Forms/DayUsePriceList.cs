using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr.Forms
{
    /// <summary>The day use prices of the room types (ItemPrice: cDailyRes, cDailyRes_Single).</summary>
    public class DayUsePriceList : BCTblGridForm
    {
        /// <summary>
        /// Each row holds a room type (iSubItemId) and a price level with its two day-use prices.
        /// </summary>
        public DayUsePriceList(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iItemId, a_Token.Dictionary.Translate("DayUsePriceList"), "ItemPrice", "iLineId", "iSubItemId,iPriceLevel,cDailyRes,cDailyRes_Single", "iSubItemId,cDailyRes")
        {
        }
    }
}
