using System.Windows.Forms;
using EZCommon;
using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr
{
    /// <summary>What several screens' buttons do alike.</summary>
    public static class CGlobalClicks
    {
        /// <summary>Shows the reservation form (confirmation) of the order, with the mail address of its client to send it to.</summary>
        public static void btShowResConfirmation(Form Owner, CInfoToken _Token, CMdb _mdb, short iItemId, int iOrderId, eOrderLineType_t eLineType, int iResLineId, bool bShowPaid)
        {
            frmSimpleHtml frm = new frmSimpleHtml(_Token);
            frm.sTitle = _mdb.Translate("ReservationForm", _Token.eLang);
            frm.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "ReservationForm.xsl");
            frm.sXML = CData2.xmlReservationForm(_Token, _mdb, iItemId, iOrderId, eLineType, iResLineId, bShowPaid);
            frm.sEmailAdd = _mdb.sEmailAddByOrderId(iItemId, iOrderId, eLineType);
            frm.SetOrder(iOrderId, iItemId, _Token.Item.iRealParentItemId, eLineType, true);
            frm.LoadHtml(600, 700, _mdb);
            frm.bIsNotDialog = true;
            frm.Show(Owner);
        }
    }
}
