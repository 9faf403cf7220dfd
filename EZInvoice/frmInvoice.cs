using System;
using System.Windows.Forms;
using EZCommon;
using EZdb;
using EZMisc;
using EZResMgr;

namespace EZInvoice
{
    /// <summary>The invoice screen of an order (or of a service invoice, iServiceInvoiceBasedOn), for the lines and the bill that check-out gives it.</summary>
    public class frmInvoice : Form
    {
        public int iServiceInvoiceBasedOn;
        public int iReservationsLineId;
        public CLstReservationLines lstReservationLines = new CLstReservationLines();
        public eBill_Type_t eBillType;

        protected bool _bKeepInvoiceHdrBalCurrent;
        protected CInfoToken _Token;
        protected CMdb _mdb;
        protected short _iItemId;
        protected int _iOrderId;
        protected int _iClientId;
        protected decimal _cCommission;
        protected eAttribution_t _eAttribution;

        public frmInvoice(bool bKeepInvoiceHdrBalCurrent, CInfoToken a_Token, CMdb a_mdb, bool bDesk, short iItemId, eAttribution_t eAttribution)
            : this(bKeepInvoiceHdrBalCurrent, a_Token, a_mdb, iItemId, 0, eAttribution)
        {
        }

        public frmInvoice(bool bKeepInvoiceHdrBalCurrent, CInfoToken a_Token, CMdb a_mdb, short iItemId, int iOrderId, eAttribution_t eAttribution)
        {
            _bKeepInvoiceHdrBalCurrent = bKeepInvoiceHdrBalCurrent;
            _Token = a_Token;
            _mdb = a_mdb;
            _iItemId = iItemId;
            _iOrderId = iOrderId;
            _eAttribution = eAttribution;
            Text = a_Token.Dictionary.Translate("Invoice");
        }

        public frmInvoice(bool bKeepInvoiceHdrBalCurrent, CInfoToken a_Token, CMdb a_mdb, short iItemId, int iOrderId, short iCallCntrItemId, int iClientId, decimal cCommission, eAttribution_t eAttribution)
            : this(bKeepInvoiceHdrBalCurrent, a_Token, a_mdb, iItemId, iOrderId, eAttribution)
        {
            _iClientId = iClientId;
            _cCommission = cCommission;
        }

        public frmInvoice(bool bKeepInvoiceHdrBalCurrent, CInfoToken a_Token, CMdb a_mdb, short iItemId, int iOrderId, bool bDesk, eAttribution_t eAttribution)
            : this(bKeepInvoiceHdrBalCurrent, a_Token, a_mdb, iItemId, iOrderId, eAttribution)
        {
        }
    }
}
