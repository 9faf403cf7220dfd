using System;
using System.Collections;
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
        // a credit invoice of that document; a service invoice cancelled; an agent's settlement of several orders (COrderKey) to its client
        public int iInvoiceCreditBasedOn;
        public bool bCancelServiceInvoice;
        public int iClientId { get { return _iClientId; } set { _iClientId = value; } }
        public ArrayList lstOrderIds = new ArrayList();
        public short iInvoiceItemId;
        // what the invoice is made of: coupons sold, a property owner's monthly lines (eLoadingType, lstLoadingLines)
        public eFrmInvoice_LoadingType_t eLoadingType = eFrmInvoice_LoadingType_t.eNone;
        public IList lstLoadingLines;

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

        public frmInvoice(bool bKeepInvoiceHdrBalCurrent, CInfoToken a_Token, CMdb a_mdb, short a_iInvoiceItemId, eFrmInvoice_LoadingType_t a_eLoadingType, IList a_lstLines,
            int a_iClientId, eAttribution_t eAttribution)
            : this(bKeepInvoiceHdrBalCurrent, a_Token, a_mdb, a_iInvoiceItemId, 0, eAttribution)
        {
            iInvoiceItemId = a_iInvoiceItemId;
            eLoadingType = a_eLoadingType;
            lstLoadingLines = a_lstLines;
            _iClientId = a_iClientId;
        }

        public frmInvoice(bool bKeepInvoiceHdrBalCurrent, CInfoToken a_Token, CMdb a_mdb, short iItemId, int iOrderId, bool bDesk, eAttribution_t eAttribution)
            : this(bKeepInvoiceHdrBalCurrent, a_Token, a_mdb, iItemId, iOrderId, eAttribution)
        {
        }
    }
}
