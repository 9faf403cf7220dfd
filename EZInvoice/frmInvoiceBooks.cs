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
    /// found by their number, their client's name or their date; the chosen one's lines and payments below. The chosen one is printed
    /// (btPrintInvoice; on the slip printer where the station has one) or credited (MakeCreditInvoice) by the main window.
    /// </summary>
    public class frmInvoiceBooks : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        private TextBox txtFind = new TextBox();
        private Button btFind = new Button();
        private Button btPrint = new Button();
        private Button btCredit = new Button();
        private DataGridView gvInvoices = new DataGridView();
        private DataGridView gvLines = new DataGridView();
        private DataGridView gvTenders = new DataGridView();

        public frmInvoiceBooks(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Text = _Token.Dictionary.Translate("InvoiceBooks");
            ClientSize = new Size(640, 480);
            txtFind.Name = "txtFind";
            txtFind.SetBounds(5, 5, 300, 24);
            btFind.Name = "btFind";
            btFind.Text = _Token.Dictionary.Translate("Find");
            btFind.SetBounds(310, 4, 105, 26);
            btFind.Click += delegate { Find(txtFind.Text.Trim()); };
            AcceptButton = btFind;
            btPrint.Name = "btPrint";
            btPrint.Text = _Token.Dictionary.Translate("Print");
            btPrint.SetBounds(420, 4, 105, 26);
            btPrint.Click += delegate { Print(); };
            btCredit.Name = "btCredit";
            btCredit.Text = _Token.Dictionary.Translate("CreditInvoice");
            btCredit.SetBounds(530, 4, 105, 26);
            btCredit.Click += delegate { CreditInvoice(); };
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
            gvInvoices.SelectionChanged += delegate { FillDetails(); };
            Controls.AddRange(new Control[] { txtFind, btFind, btPrint, btCredit, gvInvoices, gvLines, gvTenders });
            Fill(DateTime.Today.AddMonths(-1), DateTime.Today, 0, "");
        }

        /// <summary>The invoices of number sWord, else of the date sWord, else of the clients named like it; an empty search is refused.</summary>
        public void Find(string sWord)
        {
            int iInvoiceId;
            DateTime dtDate;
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
                gvInvoices.DataSource = EZResMgr.CData.dsInvoiceRpt(_Token, _mdb, _Token.bHeadOffice, _Token.iInvoiceItemId, _Token.iItemId, 0, "", Text, _Token.iCountryCurrency,
                    dtStart, dtEnd, false, 0, 0, iInvoiceId, eInvoiceStatus_t.All, sSearchText.Length > 0 ? 1 : 0, sSearchText).Tables[0];
                FillDetails();
            }
            catch (Exception ex)
            {
                CLogger.LogErr("frmInvoiceBooks.Fill", ex);
            }
        }

        /// <summary>The invoice chosen is printed by the main window (btPrintInvoice: iItemId;iInvoiceInternalKey[;POSPRINT]).</summary>
        public void Print()
        {
            RaiseOnInvoice("btPrintInvoice", _Token.PrintSettings.bPosPrinter ? ";POSPRINT" : "");
        }

        /// <summary>A credit invoice of the invoice chosen is made by the main window (MakeCreditInvoice: iItemId;iInvoiceInternalKey).</summary>
        public void CreditInvoice()
        {
            RaiseOnInvoice("MakeCreditInvoice", "");
        }

        private void RaiseOnInvoice(string sDesc, string sMore)
        {
            DataGridViewRow row = gvInvoices.CurrentRow;
            if (row != null)
                _Token.GeneralEvent.RaiseEvent(sDesc, row.Cells["iItemId"].Value + ";" + row.Cells["iInvoiceInternalKey"].Value + sMore);
        }

        private void FillDetails()
        {
            DataGridViewRow row = gvInvoices.CurrentRow;
            string sKey = row == null ? " WHERE 1 = 0" : " WHERE iItemId = " + row.Cells["iItemId"].Value + " AND iInvoiceInternalKey = " + row.Cells["iInvoiceInternalKey"].Value + " ORDER BY iIndex";
            gvLines.DataSource = _mdb.ds("SELECT iIndex, sDesc, iQty, cPrice, cVat FROM InvoiceLines" + sKey).Tables[0];
            gvTenders.DataSource = _mdb.ds("SELECT iIndex, iTenderId, cAmount, sDetails FROM InvoiceTender" + sKey).Tables[0];
        }
    }
}
