/*
 * Builds the lines of one invoice, shows their total and, on Save, writes the document through an
 * online or an offline invoice class. The constructors only store keys and lay out the controls,
 * so the public fields must be set before the form loads. OnLoad calls FillLines, which takes its
 * lines from a base document first, then from lstLoadingLines, else from the orders. FillLines
 * leaves _tblLines and _cTotal, and may replace _iOrderId and _iClientId, for Save to read. Save
 * numbers the document, writes its header, lines, tender and join, takes back offline writes after
 * a failure, and updates each order's paid marks.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using EZCommon;
using EZdb;
using EZMisc;
using EZMiscForms;
using EZResMgr;

namespace EZInvoice
{
    /// <summary>
    /// The invoice screen of an order (or of several, lstOrderIds: an agent's settlement), for the lines and the bill that check-out gives it,
    /// or of the lines of another document (a credit invoice, a service invoice's invoice or its cancelling), of coupons or a property owner's month:
    /// shows the order's active room lines and extras (only iReservationsLineId's, or lstReservationLines', where given) and their total,
    /// takes the payment, and Save issues the invoice (InvoiceHeader, InvoiceLines, InvoiceTender) and answers DialogResult.OK.
    /// </summary>
    public class frmInvoice : Form
    {
        /// <summary>
        /// Internal key of a service invoice whose lines are copied; it is used only while
        /// iInvoiceCreditBasedOn is 0.
        /// </summary>
        public int iServiceInvoiceBasedOn;
        /// <summary>
        /// Above 0, this limits the order's lines to this one reservation line and its extras, and
        /// it wins over lstReservationLines.
        /// </summary>
        public int iReservationsLineId;
        public CLstReservationLines lstReservationLines = new CLstReservationLines();
        public eBill_Type_t eBillType;
        // a credit invoice of that document; a service invoice cancelled; an agent's settlement of several orders (COrderKey) to its client
        public int iInvoiceCreditBasedOn;
        /// <summary>
        /// With a service invoice base, this too negates the copied prices and picks the credit
        /// note type, through bCredit.
        /// </summary>
        public bool bCancelServiceInvoice;
        public int iClientId { get { return _iClientId; } set { _iClientId = value; } }
        /// <summary>
        /// Holds COrderKey entries. FillLines adds the form's own order when the list is empty, and
        /// Save updates the paid marks of each entry's order.
        /// </summary>
        public ArrayList lstOrderIds = new ArrayList();
        /// <summary>
        /// Above 0, this is the item the invoice is numbered and stored under, ahead of the item's
        /// own invoice item.
        /// </summary>
        public short iInvoiceItemId;
        // what the invoice is made of: coupons sold, a property owner's monthly lines (eLoadingType, lstLoadingLines)
        public eFrmInvoice_LoadingType_t eLoadingType = eFrmInvoice_LoadingType_t.eNone;
        /// <summary>
        /// Entries may be CCashRegItem, CPropertyOwner_ForInvoice_Line or a coupon DataRow; any
        /// other object is skipped, and null counts as an empty list.
        /// </summary>
        public IList lstLoadingLines;

        protected bool _bKeepInvoiceHdrBalCurrent;
        protected CInfoToken _Token;
        protected CMdb _mdb;
        protected short _iItemId;
        protected int _iOrderId;
        protected int _iClientId;
        protected decimal _cCommission;
        protected eAttribution_t _eAttribution;
        private DataGridView gvLines = new DataGridView();
        private Label lblTotal = new Label();
        private ComboBox cmbTender = new ComboBox();
        private TextBox txtPaid = new TextBox();
        private Button btSave = new Button();
        /// <summary>
        /// Has the columns sDesc, iQty, cPrice, iRefType, iRefId and iExtraId whatever the source.
        /// cPrice is already the line's total, not a unit price.
        /// </summary>
        private DataTable _tblLines;
        /// <summary>
        /// Sum of cPrice over _tblLines, negative for a credit note. Save takes the VAT out of it
        /// and checks the payment's sign against it.
        /// </summary>
        private decimal _cTotal;

        /// <summary>
        /// Opens with order 0, for use with loaded lines or with a base document set through the
        /// public fields.
        /// </summary>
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
            ClientSize = new Size(500, 330);
            gvLines.Name = "gvLines";
            gvLines.ReadOnly = true;
            gvLines.AllowUserToAddRows = false;
            gvLines.SetBounds(5, 5, 490, 230);
            lblTotal.Name = "lblTotal";
            lblTotal.SetBounds(5, 240, 490, 24);
            cmbTender.Name = "cmbTender";
            cmbTender.DropDownStyle = ComboBoxStyle.DropDownList;
            // Index 0 is selected at once, so Save's cast of SelectedItem always finds a tender
            // type.
            cmbTender.Items.AddRange(new object[] { eTenderType_t.Cash, eTenderType_t.Cheque, eTenderType_t.Card, eTenderType_t.Credit });
            cmbTender.SelectedIndex = 0;
            cmbTender.SetBounds(5, 268, 150, 24);
            txtPaid.Name = "txtPaid";
            txtPaid.SetBounds(160, 268, 120, 24);
            btSave.Name = "btSave";
            btSave.Text = a_Token.Dictionary.Translate("Save");
            btSave.SetBounds(5, 297, 100, 28);
            // The form closes with OK only when Save returns true; otherwise it stays open so the
            // amount can be corrected and saved again.
            btSave.Click += delegate { if (Save()) { DialogResult = DialogResult.OK; Close(); } };
            Controls.AddRange(new Control[] { gvLines, lblTotal, cmbTender, txtPaid, btSave });
        }

        protected override void OnLoad(EventArgs e)
        {
            // Runs before base.OnLoad, so Load handlers already see the filled grid and total.
            FillLines();
            base.OnLoad(e);
        }

        /// <summary>
        /// The lines to invoice: those of the invoice that a credit invoice or a service invoice's invoice is based on (a credit, or the service
        /// invoice cancelled, at minus their price); the coupons or the property owner's lines loaded; else the active room lines (iRefType 1) and
        /// extras (2) of the order (of each of lstOrderIds), each at its full price.
        /// </summary>
        private void FillLines()
        {
            // A credit base wins. With neither key above 0, the lines come from the loading list
            // or from the orders.
            int iBaseKey = iInvoiceCreditBasedOn > 0 ? iInvoiceCreditBasedOn : iServiceInvoiceBasedOn;
            if (iBaseKey > 0)
            {
                // The base document's order and client replace the form's, so Save bills the same
                // client and marks the same order.
                DataSet dsBase = _mdb.ds("SELECT iOrderId, iClientId FROM InvoiceHeader WHERE iItemId = " + _iItemId.ToString() + " AND iInvoiceInternalKey = " + iBaseKey.ToString());
                if (dsBase.Tables[0].Rows.Count > 0)
                {
                    _iOrderId = Convert.ToInt32(EZMisc.CMisc.ToDecimal(dsBase.Tables[0].Rows[0]["iOrderId"]));
                    _iClientId = Convert.ToInt32(EZMisc.CMisc.ToDecimal(dsBase.Tables[0].Rows[0]["iClientId"]));
                }
                // Prices are multiplied by -1 for a credit, so a base line of 200 becomes -200 and
                // the credit note's total is negative. The invoice of a service invoice keeps the
                // signs.
                _tblLines = _mdb.ds("SELECT sDesc, iQty, cPrice * " + (bCredit ? "-1" : "1") + " AS cPrice, iRefType, iRefId, isnull(iItemInternalKey, 0) AS iExtraId FROM InvoiceLines WHERE iItemId = " +
                    _iItemId.ToString() + " AND iInvoiceInternalKey = " + iBaseKey.ToString() + " ORDER BY iIndex").Tables[0];
            }
            else if (eLoadingType != eFrmInvoice_LoadingType_t.eNone)
            {
                // Built with the same columns as the queries, so the grid, the total and Save read
                // every source alike.
                _tblLines = new DataTable();
                foreach (string sCol in new string[] { "sDesc", "iQty", "cPrice", "iRefType", "iRefId", "iExtraId" })
                    _tblLines.Columns.Add(sCol, sCol == "sDesc" ? typeof(string) : sCol == "cPrice" ? typeof(decimal) : typeof(int));
                foreach (object oLine in lstLoadingLines ?? new ArrayList())
                {
                    CPropertyOwner_ForInvoice_Line oOwnerLine = oLine as CPropertyOwner_ForInvoice_Line;
                    DataRow drCoupon = oLine as DataRow;
                    EZResMgr.Forms.CCashRegItem oSale = oLine as EZResMgr.Forms.CCashRegItem;
                    // A sale's line price is unit price times quantity (3 at 15 gives 45), with
                    // iRefType 2 and the sale's extra id.
                    if (oSale != null)
                        _tblLines.Rows.Add(oSale.sDesc, oSale.iQty, oSale.cPrice * oSale.iQty, 2, 0, oSale.iExtraId);
                    else if (oOwnerLine != null)
                        _tblLines.Rows.Add(oOwnerLine.sDesc, 1, oOwnerLine.cAmount, 1, oOwnerLine.iLineId, 0);
                    else if (drCoupon != null)
                        _tblLines.Rows.Add(_mdb.Translate("Coupon", _Token.eLang) + " " + drCoupon["sCouponNo"], 1, EZMisc.CMisc.ToDecimal(drCoupon["cValue"]), 3, drCoupon["iCouponInternalKey"], 0);
                }
            }
            else
            {
                // With no order list, the form's own order becomes the only entry, so this loop
                // and Save's paid marks use the same list.
                if (lstOrderIds.Count == 0)
                    lstOrderIds.Add(new COrderKey { iItemId = _iItemId, iOrderId = _iOrderId });
                // The first order's id is the one that the header and Save's client lookup use.
                _iOrderId = ((COrderKey)lstOrderIds[0]).iOrderId;
                _tblLines = null;
                foreach (COrderKey Key in lstOrderIds)
                {
                    DataTable tbl = OrderLines(Key.iItemId, Key.iOrderId);
                    // Merge adds each later order's rows to the first order's table, so one grid
                    // shows all the orders.
                    if (_tblLines == null) _tblLines = tbl; else _tblLines.Merge(tbl);
                }
                // an agent's settlement is billed to the agent's client
                if (_eAttribution == eAttribution_t.eAgent && _iClientId == 0)
                    _iClientId = _mdb.ExecuteIntScalar("SELECT A.iClientId FROM Orders O INNER JOIN Agents A ON A.iAgentId = O.iAgentId WHERE O.iItemId = " + _iItemId.ToString() + " AND O.iOrderId = " + _iOrderId.ToString());
            }
            gvLines.DataSource = _tblLines;
            _cTotal = 0;
            // The total is recomputed from the rows whatever their source, and txtPaid is preset
            // to it, so a full payment needs no typing.
            foreach (DataRow dr in _tblLines.Rows)
                _cTotal += EZMisc.CMisc.ToDecimal(dr["cPrice"]);
            lblTotal.Text = _mdb.Translate("Total", _Token.eLang) + " " + _cTotal.ToString("N2");
            txtPaid.Text = _cTotal.ToString("0.00");
        }

        /// <summary>
        /// True for a credit of a document or for cancelling a service invoice. It both negates the
        /// copied prices and picks the credit note type.
        /// </summary>
        private bool bCredit { get { return iInvoiceCreditBasedOn > 0 || bCancelServiceInvoice; } }

        /// <summary>The active room lines (iRefType 1) and extras (2) of order iOrderId (only iReservationsLineId's, or lstReservationLines', where given).</summary>
        private DataTable OrderLines(short iItemId, int iOrderId)
        {
            // Only lines of type 0 with status 1 are taken, for rooms and extras alike.
            string sKey = " WHERE iItemId = " + iItemId.ToString() + " AND iOrderId = " + iOrderId.ToString() + " AND iLineType = 0 AND iLineStatus = 1";
            string sResLines = iReservationsLineId > 0 ? iReservationsLineId.ToString() : string.Join(",", lstReservationLines.lst.ConvertAll(i => i.ToString()).ToArray());
            // The room part names a line by its room id and prices it at cPrice once. The extras
            // part prices cPrice times quantity and names it by sAdds, else by the price list's
            // description. The Replace calls put the Adds alias on the shared conditions, and
            // extras are filtered by the reservation line they belong to.
            DataTable tbl = _mdb.ds("SELECT CAST(isnull(iRoomId, 0) AS nvarchar(10)) AS sDesc, 1 AS iQty, cPrice, 1 AS iRefType, iLineId AS iRefId, 0 AS iExtraId FROM Reservations" + sKey +
                (sResLines.Length > 0 ? " AND iLineId IN (" + sResLines + ")" : "") +
                " UNION ALL SELECT isnull(A.sAdds, P.sDesc), A.iQty, A.cPrice * A.iQty, 2, A.iLineId, A.iExtraId FROM Adds A LEFT JOIN ItemExtrasPriceList P ON P.iItemId = A.iItemId AND P.iExtraId = A.iExtraId" +
                sKey.Replace("iItemId", "A.iItemId").Replace("iOrderId", "A.iOrderId").Replace("iLineType", "A.iLineType").Replace("iLineStatus", "A.iLineStatus") +
                (sResLines.Length > 0 ? " AND A.iReservationLineId IN (" + sResLines + ")" : "")).Tables[0];
            // Room rows get the translated word put before the room id held in sDesc.
            foreach (DataRow dr in tbl.Rows)
                if (dr["iRefType"].ToString() == "1")
                    dr["sDesc"] = _mdb.Translate("Room", _Token.eLang) + " " + dr["sDesc"];
            return tbl;
        }

        /// <summary>Issues the invoice of the lines shown with its payment, through the station's invoice class; false (and why) where it can't.</summary>
        private bool Save()
        {
            decimal cPaid;
            // Nothing is written when there are no lines.
            if (_tblLines == null || _tblLines.Rows.Count == 0)
            {
                CMsg.Show(this, _Token, _mdb.Translate("There are no lines to invoice", _Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            // The payment must parse and must not have the opposite sign of the total. With a
            // total of -200, a payment of 200 gives a negative product and is refused; a payment
            // of 0 passes either way.
            if (!decimal.TryParse(txtPaid.Text, out cPaid) || cPaid * _cTotal < 0)
            {
                CMsg.Show(this, _Token, _mdb.Translate("Wrong amount", _Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            CInvoice oInvoice = null;
            int iKey = 0;
            try
            {
                CItem Item = _Token.GetItem(_iItemId) ?? _mdb.GetItem(_iItemId);
                // In client mode the invoice goes through the web service; otherwise it is written
                // to the local database, the only case that TakeBack undoes.
                if (_Token.eAppMode == AppMode.Client)
                    oInvoice = new CInvoiceOnLine(_Token, _mdb) { Service = new CWebService(_Token) };
                else
                    oInvoice = new CInvoiceOffLine(_Token, _mdb);
                // The document's item is iInvoiceItemId, else the item's invoice item, else the
                // reservation item itself.
                oInvoice.iItemId = iInvoiceItemId > 0 ? iInvoiceItemId : Item.iInvoiceItemId > 0 ? Item.iInvoiceItemId : _iItemId;
                oInvoice.iResItemId = _iItemId;
                oInvoice.iOrderId = _iOrderId;
                // The client is the form's, else the order's paying client where one is set, else
                // the order's client.
                oInvoice.iClientId = _iClientId > 0 ? _iClientId : _mdb.ExecuteIntScalar("SELECT CASE WHEN isnull(iPayClientId, 0) > 0 THEN iPayClientId ELSE isnull(iClientId, 0) END FROM Orders WHERE iItemId = " +
                    _iItemId.ToString() + " AND iOrderId = " + _iOrderId.ToString());
                oInvoice.InvoiceType = bCredit ? eInvoiceType_t.CreditNote : eInvoiceType_t.InvoiceFS;
                // The number follows the highest number of this type on this item, so 1041 gives
                // 1042. The first document of a type takes the item's FirstInvoiceType_ parameter,
                // else the general one.
                int iLastId = _mdb.ExecuteIntScalar("SELECT isnull(max(iInvoiceId), 0) FROM InvoiceHeader WHERE iItemId = " + oInvoice.iItemId.ToString() + " AND iInvoiceType = " + ((int)oInvoice.InvoiceType).ToString());
                oInvoice.iInvoiceId = iLastId > 0 ? iLastId + 1 : Convert.ToInt32(_mdb.GetParam(oInvoice.iItemId, "FirstInvoiceType_" + (int)oInvoice.InvoiceType) ?? _mdb.GetParam("FirstInvoiceType_" + (int)oInvoice.InvoiceType));
                bool bNoVat = _mdb.ExecuteScaler("SELECT bNoVat FROM Clients WHERE iClientId = " + oInvoice.iClientId.ToString()) == true.ToString();
                decimal cVatPercent = bNoVat ? 0 : EZMisc.CMisc.ToDecimal(_mdb.ExecuteScaler("SELECT max(cVatPercent) FROM TaxSettings WHERE iItemId = " + _iItemId.ToString()));
                // VAT is taken out of the gross total. A total of 117 at 17 percent gives 117 × 17
                // / 117 = 17.00, which leaves cAmount at 100.
                oInvoice.cVat = Math.Round(_cTotal * cVatPercent / (100 + cVatPercent), 2);
                oInvoice.cAmount = _cTotal - oInvoice.cVat;
                oInvoice.dtCreated = dt.Now();
                // The set returned carries the new iInvoiceInternalKey, which the lines, tender
                // and join refer to.
                DataSet ds = oInvoice.DBInsert(Item);
                iKey = Convert.ToInt32(ds.Tables[0].Rows[0]["iInvoiceInternalKey"]);
                short iIndex = 0;
                // bOk starts true, except for a cash register sale, where it is the result of
                // marking the header as such with the register number parameter.
                bool bOk = eLoadingType != eFrmInvoice_LoadingType_t.eCashRegister || _mdb.ExecuteSQL("UPDATE InvoiceHeader SET bCashReg = 1, iCashRegistrNo = " +
                    EZMisc.CMisc.ToDecimal(_mdb.GetParam("iCashRegistrNo")).ToString("0") + " WHERE iItemId = " + oInvoice.iItemId.ToString() + " AND iInvoiceInternalKey = " + iKey.ToString());
                foreach (DataRow dr in _tblLines.Rows)
                {
                    decimal cPrice = EZMisc.CMisc.ToDecimal(dr["cPrice"]);
                    // Lines are indexed from 1 in the table's order, each with its own VAT by the
                    // header's formula. After the first failure, the && skips every later insert.
                    bOk = bOk && oInvoice.DBInsertLine(iKey, ++iIndex, dr["sDesc"].ToString(), Convert.ToInt16(dr["iQty"]), cPrice, Math.Round(cPrice * cVatPercent / (100 + cVatPercent), 2),
                        Convert.ToInt16(dr["iRefType"]), Convert.ToInt32(dr["iRefId"]), Convert.ToInt32(dr["iExtraId"]));
                }
                // A zero payment writes no tender line.
                if (cPaid != 0)
                    bOk = bOk && oInvoice.DBInsertTender(iKey, 1, (short)(eTenderType_t)cmbTender.SelectedItem, cPaid, "");
                // the document that it is based on, joined to it
                int iBaseKey = iInvoiceCreditBasedOn > 0 ? iInvoiceCreditBasedOn : iServiceInvoiceBasedOn;
                // The join's line id is one above the highest in the whole InvoiceJoin table.
                // cInvAmount is the total written in the invariant culture, so its decimal
                // separator is a point.
                if (iBaseKey > 0)
                    bOk = bOk && _mdb.ExecuteSQL("INSERT INTO InvoiceJoin (iItemId, iInvInternalKey, iBaseInvInternalKey, iLineStatus, iLineId, cInvAmount) SELECT " + oInvoice.iItemId.ToString() + ", " +
                        iKey.ToString() + ", " + iBaseKey.ToString() + ", 1, isnull(max(iLineId), 0) + 1, " + _cTotal.ToString(System.Globalization.CultureInfo.InvariantCulture) + " FROM InvoiceJoin");
                // A failed step takes the document back, and Save then returns false after the
                // paid marks below.
                if (!bOk)
                    TakeBack(oInvoice, iKey);
                // Each order with an id above 0 gets its paid marks updated. The service is passed
                // only for an online invoice.
                foreach (COrderKey Key in lstOrderIds.Count > 0 ? lstOrderIds : new ArrayList { new COrderKey { iItemId = _iItemId, iOrderId = _iOrderId } })
                    if (Key.iOrderId > 0)
                        EZResMgr.CMisc.Upd_Paid_Marks(_mdb, oInvoice is CInvoiceOnLine ? ((CInvoiceOnLine)oInvoice).Service : null, oInvoice.iItemId, Key.iItemId, Key.iOrderId, EZBrain.eResPaidMark_WhatChanged_t.HasInvoices);
                return bOk;
            }
            catch (Exception ex)
            {
                // Any exception is logged, and whatever was already written offline is taken back.
                CLogger.LogErr("frmInvoice.Save", ex);
                TakeBack(oInvoice, iKey);
                return false;
            }
        }

        /// <summary>Takes back from the station's database a document whose lines or payment failed, so that saving again doesn't issue it twice.</summary>
        private void TakeBack(CInvoice oInvoice, int iKey)
        {
            // Nothing is deleted unless the header was written (iKey above 0) and the invoice is
            // offline. An online document is left as the service holds it.
            if (iKey > 0 && oInvoice is CInvoiceOffLine)
                foreach (string sTable in new[] { "InvoiceHeader", "InvoiceLines", "InvoiceTender" })
                    _mdb.ExecuteSQL("DELETE FROM " + sTable + " WHERE iItemId = " + oInvoice.iItemId.ToString() + " AND iInvoiceInternalKey = " + iKey.ToString());
        }

        /// <summary>
        /// Adds the client to bill and a commission to the main constructor's setup.
        /// </summary>
        public frmInvoice(bool bKeepInvoiceHdrBalCurrent, CInfoToken a_Token, CMdb a_mdb, short iItemId, int iOrderId, short iCallCntrItemId, int iClientId, decimal cCommission, eAttribution_t eAttribution)
            : this(bKeepInvoiceHdrBalCurrent, a_Token, a_mdb, iItemId, iOrderId, eAttribution)
        {
            _iClientId = iClientId;
            _cCommission = cCommission;
        }

        /// <summary>
        /// The item given is both the form's item and the invoice item, and no order is set.
        /// </summary>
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
