/*
 * Sells extras at a till. FillExtras loads the price list into lstExtras, net of VAT when a flag
 * asks for it, and Add copies the chosen extra with numQty into RetVal_ItemsList and lstTaken. OK
 * either closes the dialog for the caller to read RetVal_ItemsList or, in the single-operation
 * mode, runs Sell through the invoice screen and keeps the window open. In that mode six action
 * buttons share btAction_Click, which writes CashRegHistory rows and raises bus events, while
 * FillHistory keeps cmbHistory and _lstHistoryKeys in step for btReprint_Click.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using EZCommon;
using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr.Forms
{
    /// <summary>
    /// The cash register: the extras of the property's price list (ItemExtrasPriceList, price level iPriceLevel) are taken with
    /// a quantity; OK gives the lines in RetVal_ItemsList. A client who pays no VAT, or an order priced without VAT, is charged
    /// the price less the VAT of the property (TaxSettings).
    /// Opened by the main window (eSingleOpInitial) it also offers its register's actions (param iCashRegistrNo of the station):
    /// the paid-out and the opening of the day (BOD) kept in CashRegHistory, the X and Z reports and the drawer, each raised on the
    /// program's bus for the main window to print; its OK sells the lines taken through the invoice screen and prints the invoice's slip
    /// (PosPrint) where the station has a slip printer; an action of its history (cmbHistory) is printed again (..._SpecificLine).
    /// </summary>
    public class CashRegister : Form
    {
        /// <summary>
        /// With either flag set, FillExtras divides each price by one plus the property's latest
        /// VAT percent; with neither set, prices stay as listed.
        /// </summary>
        public bool bAddNewExtrasToExistingReservation_ClientNoVat;
        public bool bAddNewExtrasToExistingReservation_PriceWithNoVat;
        public eItemsType_t eItemsType;
        /// <summary>
        /// Matched against isnull(iPriceLevel, 0), so level 0 also takes price list rows that have
        /// no level.
        /// </summary>
        public short iPriceLevel;
        // the main window: the department whose extras it sells (param iCashRegistr_TopLevelDept; -1: all), and its own showing (no refresh)
        public short iTopLevelDept = -1;
        public bool bFalseAlarm;
        /// <summary>
        /// Filled by btAdd_Click with one entry per Add, even for the same extra; a caller reads it
        /// after DialogResult.OK, and Sell empties it after a completed sale.
        /// </summary>
        public List<CCashRegItem> RetVal_ItemsList = new List<CCashRegItem>();

        private CMdb _mdb;
        private CInfoToken _Token;
        private short _iItemId;
        private ListBox lstExtras = new ListBox();
        private NumericUpDown numQty = new NumericUpDown();
        private Button btAdd = new Button();
        private ListBox lstTaken = new ListBox();
        private Button btOK = new Button();
        /// <summary>
        /// Created only in the single-operation mode; when it is null, FillHistory does nothing.
        /// </summary>
        private ComboBox cmbHistory;
        /// <summary>
        /// Parallel to cmbHistory.Items: entry i holds iActionType;iLineId;iCashRegNo for combo
        /// line i, so both are cleared and filled together.
        /// </summary>
        private List<string> _lstHistoryKeys = new List<string>();

        public CashRegister(CInfoToken _Token, short iItemId, CMdb a_mdb, eCashRegisterForm_t eForm)
        {
            _mdb = a_mdb;
            this._Token = _Token;
            _iItemId = iItemId;
            Name = "CashRegister";
            Text = _Token.Dictionary.Translate("Extras");
            ClientSize = new Size(520, 330);
            lstExtras.Name = "lstExtras";
            lstExtras.SetBounds(5, 5, 250, 285);
            numQty.Name = "numQty";
            numQty.SetBounds(260, 5, 60, 24);
            numQty.Minimum = 1;
            numQty.Maximum = 999;
            btAdd.Name = "btAdd";
            btAdd.Text = _Token.Dictionary.Translate("Add");
            btAdd.SetBounds(325, 5, 80, 26);
            btAdd.Click += btAdd_Click;
            lstTaken.Name = "lstTaken";
            lstTaken.SetBounds(260, 35, 255, 255);
            btOK.Name = "btOK";
            btOK.Text = _Token.Dictionary.Translate("OK");
            btOK.SetBounds(5, 295, 100, 28);
            // In the single-operation mode OK sells and the window stays open for the next sale;
            // otherwise OK closes the dialog with DialogResult.OK.
            btOK.Click += delegate { if (eForm == eCashRegisterForm_t.eSingleOpInitial) Sell(); else DialogResult = DialogResult.OK; };
            Controls.AddRange(new Control[] { lstExtras, numQty, btAdd, lstTaken, btOK });
            if (eForm == eCashRegisterForm_t.eSingleOpInitial)
            {
                // Each button is named "bt" plus its action, which btAction_Click strips off again
                // to pick its case; the sixth button sits at x = 110 + 5 * 82 = 520.
                string[] asActions = { "PaidOut", "BOD", "RptX", "RptZ", "OpenDrawer", "RptZReset" };
                for (int i = 0; i < asActions.Length; i++)
                {
                    Button bt = new Button();
                    bt.Name = "bt" + asActions[i];
                    bt.Text = _Token.Dictionary.Translate(asActions[i]);
                    bt.SetBounds(110 + i * 82, 295, 80, 28);
                    bt.Click += btAction_Click;
                    Controls.Add(bt);
                }
                cmbHistory = new ComboBox();
                cmbHistory.Name = "cmbHistory";
                cmbHistory.DropDownStyle = ComboBoxStyle.DropDownList;
                cmbHistory.SetBounds(5, 330, 428, 24);
                Button btReprint = new Button();
                btReprint.Name = "btReprint";
                btReprint.Text = _Token.Dictionary.Translate("Print");
                btReprint.SetBounds(438, 328, 80, 28);
                btReprint.Click += btReprint_Click;
                Controls.AddRange(new Control[] { cmbHistory, btReprint });
                ClientSize = new Size(602, 360);
                // Load handlers run in the order they are attached: history first, then the open
                // flag below, then FillExtras from the end of the constructor.
                Load += delegate { FillHistory(); };
                // while it is open the station doesn't replicate (CScheduler), as the main window's label shows (SuspendRepl_Changed)
                Load += delegate { _Token.bCashRegOpen = true; _Token.GeneralEvent.RaiseEvent("SuspendRepl_Changed", ""); };
                FormClosed += delegate { _Token.bCashRegOpen = false; _Token.GeneralEvent.RaiseEvent("SuspendRepl_Changed", ""); };
            }
            Load += delegate { FillExtras(); };
        }

        /// <summary>The main window shows the register again: its price list afresh.</summary>
        public void MyActivate()
        {
            // FillExtras only appends, so the list is emptied first to avoid showing each extra
            // twice.
            lstExtras.Items.Clear();
            FillExtras();
            FillHistory();
            Activate();
        }

        private void FillExtras()
        {
            // Takes the first TaxSettings row by descending iLineId, i.e. the newest; e.g. at 17
            // percent, a listed 117.00 becomes 117 * 100 / 117 = 100.00.
            decimal cVatPercent = (bAddNewExtrasToExistingReservation_ClientNoVat || bAddNewExtrasToExistingReservation_PriceWithNoVat)
                ? EZMisc.CMisc.ToDecimal(_mdb.ExecuteScaler("SELECT cVatPercent FROM TaxSettings WHERE iItemId = " + _iItemId.ToString() + " ORDER BY iLineId DESC")) : 0;
            // A top-level department above 0 narrows the list to that department; the default -1,
            // or 0, lists every department.
            DataSet ds = _mdb.ds("SELECT iExtraId, sDesc, cPrice FROM ItemExtrasPriceList WHERE iItemId = " + _iItemId.ToString() +
                " AND isnull(iPriceLevel, 0) = " + iPriceLevel.ToString() + (iTopLevelDept > 0 ? " AND iDeptId = " + iTopLevelDept.ToString() : "") + " ORDER BY iExtraId");
            for (int i = 0; ds != null && i < ds.Tables[0].Rows.Count; i++)
            {
                DataRow dr = ds.Tables[0].Rows[i];
                CCashRegItem oItem = new CCashRegItem();
                oItem.iExtraId = Convert.ToInt16(dr["iExtraId"]);
                oItem.sDesc = dr["sDesc"].ToString();
                oItem.cPrice = Math.Round(EZMisc.CMisc.ToDecimal(dr["cPrice"]) * 100 / (100 + cVatPercent), 2);
                lstExtras.Items.Add(oItem);
            }
        }

        private void btAction_Click(object sender, EventArgs e)
        {
            try
            {
                // The station's register number; a missing or non-numeric param leaves 0, and
                // every row and event then uses register 0.
                short iCashRegNo = 0;
                short.TryParse(_mdb.GetParam("iCashRegistrNo"), out iCashRegNo);
                string sCashRegNo = iCashRegNo.ToString();
                // Strips the "bt" prefix set in the constructor, e.g. btRptZ gives RptZ.
                string sAction = ((Button)sender).Name.Substring(2);
                // Common start of the history insert; its rows are keyed by the invoice item
                // (_Token.iInvoiceItemId), not by _iItemId.
                string sSQL = "INSERT INTO CashRegHistory (iItemId, iCashRegNo, iActionType, dtCreated, cAmount, sData, iInvoiceInternalKey_Start, iInvoiceInternalKey_End) VALUES (" +
                    _Token.iInvoiceItemId + ", " + sCashRegNo + ", ";
                switch (sAction)
                {
                    case "PaidOut":
                    case "BOD":
                        DlgCalculator frmCalc = new DlgCalculator(eDlgDigits_t.Digits);
                        frmCalc.Name = _Token.Dictionary.Translate(sAction);
                        // A cancelled dialog or an amount of zero or less records nothing, and the
                        // return also skips the history refresh at the end.
                        if (frmCalc.ShowDialog(this) != DialogResult.OK || frmCalc.iResult <= 0)
                            return;
                        eCashRegHistory_ActionType_t eAction = sAction == "BOD" ? eCashRegHistory_ActionType_t.BOD : eCashRegHistory_ActionType_t.PaidOut;
                        // The amount goes into cAmount and, after the "0^" prefix, into sData; the
                        // invoice key range is 0 to 0 for these two kinds.
                        _mdb.ExecuteNonQuery(sSQL + (int)eAction + ", getdate(), " + frmCalc.iResult + ", '0^" + frmCalc.iResult + "', 0, 0)");
                        _Token.GeneralEvent.RaiseEvent(sAction == "BOD" ? "CashRegBOD" : "CashRegPaidOut", sCashRegNo);
                        break;
                    case "RptZ":
                        // the register's invoices since its last Z report; none: no sales to close
                        CCashRegHistory_sValue2Ints_1Decimal oLastZ = new CCashRegHistory_sValue2Ints_1Decimal();
                        // The last Z row of this register gives the end key of the invoices it has
                        // already closed.
                        oLastZ.FillLastAction(_mdb, _Token.iInvoiceItemId, iCashRegNo, eCashRegHistory_ActionType_t.RptZ);
                        string sWhere = " FROM InvoiceHeader WHERE iItemId = " + _Token.iInvoiceItemId + " AND isnull(iCashRegistrNo, 0) = " + sCashRegNo +
                            " AND iInvoiceInternalKey > " + oLastZ.iInvoiceInternalKey_End;
                        // E.g. the last Z ended at key 120 and invoices 121 to 135 exist: the
                        // count is 15, and the new Z row records keys 121 to 135, its start being
                        // one past the previous end rather than the smallest key found.
                        if (_mdb.ExecuteIntScalar("SELECT count(*)" + sWhere) == 0)
                        {
                            CMsg.Show(this, _Token, _Token.Dictionary.Translate("No sales since the last Z report"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return;
                        }
                        _mdb.ExecuteNonQuery(sSQL + (int)eCashRegHistory_ActionType_t.RptZ + ", getdate(), 0, '', " + (oLastZ.iInvoiceInternalKey_End + 1) + ", " +
                            _mdb.ExecuteIntScalar("SELECT max(iInvoiceInternalKey)" + sWhere) + ")");
                        _Token.GeneralEvent.RaiseEvent("CashRegRptZ", sCashRegNo);
                        break;
                    case "RptZReset":
                        // the invoices' numbering restarts at the number given, above the keys issued (btRptZReset_Reset: ..;iHPIndex;iInvoiceItemId;iStartInvoice;iResetLimit)
                        short iHPIndex = 0;
                        short.TryParse(_mdb.GetParam(_Token.iInvoiceItemId, "iHPIndex"), out iHPIndex);
                        DlgCalculator frmReset = new DlgCalculator(eDlgDigits_t.Digits);
                        frmReset.Name = _Token.Dictionary.Translate(sAction);
                        // Only a cancelled dialog stops here; the number entered is passed on as
                        // it is.
                        if (frmReset.ShowDialog(this) != DialogResult.OK)
                            return;
                        // Payload order: item, register, iHPIndex, invoice item, highest invoice
                        // key issued, number entered; the reset itself is left to the event's
                        // handler.
                        _Token.GeneralEvent.RaiseEvent("btRptZReset_Reset", _iItemId + ";" + sCashRegNo + ";" + iHPIndex + ";" + _Token.iInvoiceItemId + ";" +
                            new EZInvoice.CRptZResetList(_mdb, iHPIndex, _Token.iInvoiceItemId).getiMaxInvoiceInternalKey() + ";" + frmReset.iResult);
                        break;
                    case "RptX":
                        _Token.GeneralEvent.RaiseEvent("CashRegRptX", sCashRegNo);
                        break;
                    // Reached by the OpenDrawer button, the only action without its own case; the
                    // drawer event carries no register number.
                    default:
                        _Token.GeneralEvent.RaiseEvent("OpenDrawer", "");
                        break;
                }
            }
            catch (Exception ex) { CLogger.LogErr("CashRegister.btAction_Click", ex); }
            // Runs after every action that didn't return early, including one that threw and was
            // logged.
            FillHistory();
        }

        /// <summary>The register's actions (CashRegHistory), the last first: their time, kind and amount; each line's keys in _lstHistoryKeys.</summary>
        private void FillHistory()
        {
            if (cmbHistory == null)
                return;
            cmbHistory.Items.Clear();
            _lstHistoryKeys.Clear();
            short iCashRegNo = 0;
            short.TryParse(_mdb.GetParam("iCashRegistrNo"), out iCashRegNo);
            DataSet ds = _mdb.ds("SELECT iLineId, iActionType, dtCreated, cAmount FROM CashRegHistory WHERE iItemId = " + _Token.iInvoiceItemId + " AND iCashRegNo = " + iCashRegNo + " ORDER BY iLineId DESC");
            for (int i = 0; ds != null && i < ds.Tables[0].Rows.Count; i++)
            {
                DataRow dr = ds.Tables[0].Rows[i];
                _lstHistoryKeys.Add(dr["iActionType"] + ";" + dr["iLineId"] + ";" + iCashRegNo);
                cmbHistory.Items.Add(dr["dtCreated"] + " " + _Token.Dictionary.Translate(((eCashRegHistory_ActionType_t)Convert.ToInt32(dr["iActionType"])).ToString()) + " " + EZMisc.CMisc.ToDecimal(dr["cAmount"]).ToString("N2"));
            }
        }

        /// <summary>The action of the history chosen printed again by the main window (its name's _SpecificLine: iInvoiceItemId;iActionType;iLineId;iCashRegNo).</summary>
        private void btReprint_Click(object sender, EventArgs e)
        {
            if (cmbHistory.SelectedIndex < 0)
                return;
            string sKey = _lstHistoryKeys[cmbHistory.SelectedIndex];
            eCashRegHistory_ActionType_t eAction = (eCashRegHistory_ActionType_t)Convert.ToInt32(sKey.Split(';')[0]);
            // Every kind other than BOD and RptZ is sent as a paid-out reprint.
            string sDesc = eAction == eCashRegHistory_ActionType_t.BOD ? "CashRegBOD_SpecificLine" : eAction == eCashRegHistory_ActionType_t.RptZ ? "CashRegRptZ_SpecificLine" : "CashRegPaidOut_SpecificLine";
            _Token.GeneralEvent.RaiseEvent(sDesc, _Token.iInvoiceItemId + ";" + sKey);
        }

        private void Sell()
        {
            if (RetVal_ItemsList.Count == 0)
                return;
            // The taken lines are handed over as an ArrayList copy of RetVal_ItemsList, with the
            // cash-register loading type.
            EZInvoice.frmInvoice frmSale = new EZInvoice.frmInvoice(false, _Token, _mdb, _iItemId, EZInvoice.eFrmInvoice_LoadingType_t.eCashRegister,
                new System.Collections.ArrayList(RetVal_ItemsList), 0, eAttribution_t.eNone);
            // On cancel the taken lines stay, so the sale can be retried or extended.
            if (frmSale.ShowDialog(this) != DialogResult.OK)
                return;
            RetVal_ItemsList.Clear();
            lstTaken.Items.Clear();
            // The slip uses the highest key among the cash-register invoices of the invoice item,
            // taken as the invoice just issued.
            if (_Token.PrintSettings.bPosPrinter)
                _Token.GeneralEvent.RaiseEvent("PosPrint", "Invoice~" + _iItemId + "~" +
                    _mdb.ExecuteIntScalar("SELECT max(iInvoiceInternalKey) FROM InvoiceHeader WHERE iItemId = " + _Token.iInvoiceItemId + " AND bCashReg = 1"));
        }

        private void btAdd_Click(object sender, EventArgs e)
        {
            // as yields null when nothing is selected, so Add without a selection does nothing.
            CCashRegItem oExtra = lstExtras.SelectedItem as CCashRegItem;
            if (oExtra == null)
                return;
            // A new object per Add, so each line keeps its own quantity while sharing the listed
            // extra's id, text and price.
            CCashRegItem oItem = new CCashRegItem();
            oItem.iExtraId = oExtra.iExtraId;
            oItem.sDesc = oExtra.sDesc;
            oItem.cPrice = oExtra.cPrice;
            oItem.iQty = (short)numQty.Value;
            RetVal_ItemsList.Add(oItem);
            lstTaken.Items.Add(oItem);
        }
    }
}
