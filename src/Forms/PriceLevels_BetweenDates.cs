/*
 * A grid form, run by BCTblGridForm, over the PriceLevels_BetweenDates rows of the token's
 * property, keyed by iLineId, showing level, dates and the active flag.
 */
using EZMiscForms;

namespace MidaLia
{
    /// <summary>The price levels in force between dates (PriceLevels_BetweenDates).</summary>
    public class PriceLevels_BetweenDates : BCTblGridForm
    {
        public PriceLevels_BetweenDates(CSettings a_Settings, EZMisc.CInfoToken a_Token, EZdb.CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iItemId, a_mdb.Translate("PriceLevels_BetweenDates", a_Token.eLang), "PriceLevels_BetweenDates", "iLineId", "iPriceLevel,dtStart,dtEnd,bActive", "iPriceLevel,dtStart,dtEnd")
        {
            Name = "PriceLevels_BetweenDates";
        }
    }
}
