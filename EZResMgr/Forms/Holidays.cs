using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr.Forms
{
    /// <summary>The holidays of the property (Holidays), as the boards and the replication read them.</summary>
    public class Holidays : BCTblGridForm
    {
        /// <summary>
        /// Each period has a start and end date, a holiday flag and a price level.
        /// </summary>
        public Holidays(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iItemId, a_Token.Dictionary.Translate("Holidays"), "Holidays", "iLineId", "sDesc,dtStart,dtEnd,bHoliday,iPriceLevel", "sDesc,dtStart,dtEnd")
        {
        }
    }
}
