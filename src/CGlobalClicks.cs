using EZCommon;
using EZMisc;
using EZdb;

namespace MidaLia
{
    /// <summary>Clicks that several screens share.</summary>
    public static class CGlobalClicks
    {
        /// <summary>
        /// The reservation's confirmation (Form1Ext: ReservationConfirmation, btShowReservationForm...): handed on to the
        /// main window's former form of it (btShowReservationForm000, ..._WithShowPaid000), through the token's event bus.
        /// </summary>
        public static void btShowResConfirmation(Form1 a_Form1, CInfoToken a_Token, CMdb a_mdb, short iItemId, int iOrderId, eOrderLineType_t eLineType, int iResLineId, bool bShowPaid)
        {
            a_Token.GeneralEvent.RaiseEvent(bShowPaid ? "btShowReservationForm_WithShowPaid000" : "btShowReservationForm000",
                iItemId.ToString() + ";" + iOrderId.ToString() + ";" + ((int)eLineType).ToString());
        }
    }
}
