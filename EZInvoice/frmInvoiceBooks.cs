/*
 * Lists invoices in the top grid and shows the selected invoice's lines and payments in the two
 * grids below. A row of buttons hands the selected invoice to handlers elsewhere through the
 * token's GeneralEvent. The constructor builds the controls and loads the last month's invoices.
 * Find chooses a search mode from the typed text and calls Fill, which rebinds the top grid and
 * then runs FillDetails. Selection changes also run FillDetails, which queries lines and tenders
 * by the current row's iItemId and iInvoiceInternalKey. Act reads that same current row to build a
 * semicolon-separated parameter for the event it raises.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using EZCommon;
using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZInvoice
{
    /// <summary>
    /// The screen of the invoice books: the invoices issued (the invoices' report, EZResMgr.CData.dsInvoiceRpt) of the last month, or those
    /// found by their number, their client's name or their date; the chosen one's lines and payments below, and the actions on it (Act).
    /// </summary>
    public class frmInvoiceBooks : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        private TextBox txtFind = new TextBox();
        private Button btFind = new Button();
        private DataGridView gvInvoices = new DataGridView();
        private DataGridView gvLines = new DataGridView();
        private DataGridView gvTenders = new DataGridView();

        public frmInvoiceBooks(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Text = _Token.Dictionary.Translate("InvoiceBooks");
            ClientSize = new Size(640, 545);
            txtFind.Name = "txtFind";
            txtFind.SetBounds(5, 5, 300, 24);
            btFind.Name = "btFind";
            btFind.Text = _Token.Dictionary.Translate("Find");
            btFind.SetBounds(310, 4, 105, 26);
            // The text is trimmed before Find sees it, so input of only spaces counts as an empty
            // search.
            btFind.Click += delegate { Find(txtFind.Text.Trim()); };
            // Pressing Enter in the text box runs the search.
            AcceptButton = btFind;
            // iTop is the next free vertical position. Grids go at 35, 260 and 370, since the
            // invoices grid is 220 high, the others 105, with a 5-pixel gap, so the buttons start
            // at 480.
            int iTop = 35;
            foreach (DataGridView gv in new DataGridView[] { gvInvoices, gvLines, gvTenders })
            {
                gv.ReadOnly = true;
                gv.AllowUserToAddRows = false;
                gv.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                gv.MultiSelect = false;
                gv.SetBounds(5, iTop, 630, gv == gvInvoices ? 220 : 105);
                iTop += gv.Height + 5;
            }
            gvInvoices.Name = "gvInvoices";
            gvLines.Name = "gvLines";
            gvTenders.Name = "gvTenders";
            // Keeps the lower grids in step with whichever invoice row is current.
            gvInvoices.SelectionChanged += delegate { FillDetails(); };
            Controls.AddRange(new Control[] { txtFind, btFind, gvInvoices, gvLines, gvTenders });
            // the actions on the chosen invoice (the button's name, the name raised, its caption)
            string[,] asActions = { { "btPrint", "btPrintInvoice", "Print" }, { "btPosPrint", "btPrintInvoice", "Slip" }, { "btPrintAll", "btPrintInvoice_All", "Print all" },
                { "btCredit", "MakeCreditInvoice", "Credit Invoice" }, { "btByServiceInvoice", "MakeInvoiceByServiceInvoice", "Invoice" }, { "btCancelServiceInvoice", "CancelServiceInvoice", "Cancel" },
                { "btOrderInvoices", "btInvoices_ByOrder", "Order's invoices" }, { "btOrderPayments", "btOrderInvoices", "Payments" }, { "btClientInvoices", "btClientInvoices", "Client's invoices" },
                { "btSend", "SendInvoice_DigitalSignature", "Send" }, { "btDelJoin", "btDelJoin", "Cancel join" } };
            // Six buttons fit in a row, 105 pixels apart, on rows 31 pixels apart. For example, i
            // = 7 is column 1 of row 1, at x = 110, y = 511; the eleven actions fill two rows.
            for (int i = 0; i < asActions.GetLength(0); i++)
            {
                Button bt = new Button();
                // The name and event are copied into per-iteration locals so each handler captures
                // its own values; capturing the shared loop counter i would give every handler the
                // value it has after the loop ends.
                string sName = asActions[i, 0], sDesc = asActions[i, 1];
                bt.Name = sName;
                bt.Text = _mdb.Translate(asActions[i, 2], _Token.eLang);
                bt.SetBounds(5 + (i % 6) * 105, iTop + (i / 6) * 31, 100, 28);
                // Slip and Print raise the same event; only Slip passes true, which appends
                // ";POSPRINT" to the parameter.
                bt.Click += delegate { Act(sDesc, sName == "btPosPrint"); };
                Controls.Add(bt);
            }
            // The form opens on invoices dated from one month ago through today.
            Fill(DateTime.Today.AddMonths(-1), DateTime.Today, 0, "");
        }

        /// <summary>The invoices of number sWord, else of the date sWord, else of the clients named like it; an empty search is refused.</summary>
        public void Find(string sWord)
        {
            int iInvoiceId;
            DateTime dtDate;
            // The order of tests matters. Text that parses as an integer is always taken as an
            // invoice number, never as a date or client. Otherwise a parsable date selects that
            // one day, and anything else is a client search over a wide range ending a year from
            // today.
            if (sWord.Length == 0)
                CMsg.Show(this, _Token, _mdb.Translate("Enter an invoice number, a client or a date", _Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Information);
            else if (int.TryParse(sWord, out iInvoiceId))
                Fill(DateTime.Today, DateTime.Today, iInvoiceId, "");
            else if (DateTime.TryParse(sWord, out dtDate))
                Fill(dtDate, dtDate, 0, "");
            else
                Fill(new DateTime(2000, 1, 1), DateTime.Today.AddYears(1), 0, sWord);
        }

        private void Fill(DateTime dtStart, DateTime dtEnd, int iInvoiceId, string sSearchText)
        {
            try
            {
                // The search flag is 1 only when client text is given. The form's title is passed
                // as well, and only the first table of the returned set is bound.
                gvInvoices.DataSource = EZResMgr.CData.dsInvoiceRpt(_Token, _mdb, _Token.bHeadOffice, _Token.iInvoiceItemId, _Token.iItemId, 0, "", Text, _Token.iCountryCurrency,
                    dtStart, dtEnd, false, 0, 0, iInvoiceId, eInvoiceStatus_t.All, sSearchText.Length > 0 ? 1 : 0, sSearchText).Tables[0];
                // The lower grids are refreshed straight after rebinding so they match the row
                // that is current in the new data.
                FillDetails();
            }
            catch (Exception ex)
            {
                // Failures are only logged, with no message to the user; if the report call
                // throws, the grid keeps its previous rows.
                CLogger.LogErr("frmInvoiceBooks.Fill", ex);
            }
        }

        /// <summary>Raises sDesc (Form1Ext) on the chosen invoice: with its property and key (bPosPrint: on the slip printer), its order, its client, or the keys of all shown.</summary>
        public void Act(string sDesc, bool bPosPrint)
        {
            DataGridViewRow row = gvInvoices.CurrentRow;
            // With no current row, for example an empty result, every button does nothing.
            if (row == null)
                return;
            // The report table must have these column names, or the cell lookup throws. The key is
            // "item;internal key", so item 3 with key 57 gives "3;57".
            string sItemId = row.Cells["iItemId"].Value.ToString(), sKey = sItemId + ";" + row.Cells["iInvoiceInternalKey"].Value;
            string sResItemId = row.Cells["iResItemId"].Value.ToString(), sOrderId = row.Cells["iOrderId"].Value.ToString(), sClientId = row.Cells["iClientId"].Value.ToString();
            // This is the default parameter, such as "3;57;POSPRINT" for Slip. The branches below
            // replace it: by-order gives "0;resItem;order", order payments "resItem;order", client
            // invoices "item;client", and send "key;email;", looking the e-mail up with client 0
            // when the cell is empty.
            string sParam = sKey + (bPosPrint ? ";POSPRINT" : "");
            if (sDesc == "btPrintInvoice_All")
            {
                // Item ids and keys are joined separately with "~" in row order, so positions pair
                // up. Rows (3,57) and (3,58) give "3~3;57~58".
                string sItemIds = "", sKeys = "";
                foreach (DataGridViewRow r in gvInvoices.Rows)
                {
                    sItemIds += (sItemIds.Length > 0 ? "~" : "") + r.Cells["iItemId"].Value;
                    sKeys += (sKeys.Length > 0 ? "~" : "") + r.Cells["iInvoiceInternalKey"].Value;
                }
                sParam = sItemIds + ";" + sKeys;
            }
            else if (sDesc == "btInvoices_ByOrder")
                sParam = "0;" + sResItemId + ";" + sOrderId;
            else if (sDesc == "btOrderInvoices")
                sParam = sResItemId + ";" + sOrderId;
            else if (sDesc == "btClientInvoices")
                sParam = sItemId + ";" + sClientId;
            else if (sDesc == "SendInvoice_DigitalSignature")
                sParam = sKey + ";" + _mdb.ExecuteScaler("SELECT sEmailAdd FROM Clients WHERE iClientId = " + (sClientId.Length > 0 ? sClientId : "0")) + ";";
            // Every action ends here; the subscribers to GeneralEvent interpret the event name and
            // its parameter.
            _Token.GeneralEvent.RaiseEvent(sDesc, sParam);
        }

        private void FillDetails()
        {
            DataGridViewRow row = gvInvoices.CurrentRow;
            // With no current row, the filter "WHERE 1 = 0" returns empty tables, which clears
            // both grids. Otherwise both queries use the same item and internal key and are
            // ordered by iIndex.
            string sKey = row == null ? " WHERE 1 = 0" : " WHERE iItemId = " + row.Cells["iItemId"].Value + " AND iInvoiceInternalKey = " + row.Cells["iInvoiceInternalKey"].Value + " ORDER BY iIndex";
            gvLines.DataSource = _mdb.ds("SELECT iIndex, sDesc, iQty, cPrice, cVat FROM InvoiceLines" + sKey).Tables[0];
            gvTenders.DataSource = _mdb.ds("SELECT iIndex, iTenderId, cAmount, sDetails FROM InvoiceTender" + sKey).Tables[0];
        }
    }
}
