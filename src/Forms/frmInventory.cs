/*
 * Builds one of four inventory screens from its mode, over the property's extras kept in stock.
 * The report mode shows only a browser holding the report's HTML and never reaches the grid or
 * Save. Every other mode fills the stock grid, and stock in and stock out also get an extra picker
 * and a quantity. Save applies the mode's change to the database and then calls Fill, which
 * reloads both the grid and the picker, so they show the stock just written.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using EZCommon;
using EZdb;
using EZMisc;
using EZMiscForms;

namespace MidaLia
{
    /// <summary>
    /// The inventory screen, by its mode, over the extras kept in stock (ItemExtrasPriceList.bInventory, iStock):
    /// stock in (a stock document, InvoiceHeader type 20, as the stock-in report reads it, and the stock up), stock out (the stock down),
    /// stocktaking (the stock counted, kept from the grid) and the stock report (CLocalMdb.XmlRptInventory, its HTML in sHtml).
    /// </summary>
    public class frmInventory : Form
    {
        /// <summary>
        /// Invoice type stamped on the header of each stock-in document that Save writes.
        /// </summary>
        private const short iStockInDocType = 20;

        private CSettings _Settings;
        private eFormInventory_t _eFormInventory;
        private DataGridView gvStock = new DataGridView();
        private ComboBox cbExtra = new ComboBox();
        private NumericUpDown nudQty = new NumericUpDown();
        private Button btSave = new Button();
        private WebBrowser webBrowser1 = new WebBrowser();
        public string sHtml = "";

        public frmInventory(CSettings a_Settings, eFormInventory_t a_eFormInventory)
        {
            _Settings = a_Settings;
            _eFormInventory = a_eFormInventory;
            Name = "frmInventory";
            Text = _Settings.mdb.Translate("Inventory", _Settings.Token.eLang) + " - " + _Settings.Token.Dictionary.Translate(a_eFormInventory.ToString());
            // Fixed client size, because the controls below are placed with absolute SetBounds
            // coordinates inside 400 by 360.
            ClientSize = new Size(400, 360);
            // In report mode the constructor returns here, so the grid, picker and save button are
            // never set up and Fill never runs.
            if (_eFormInventory == eFormInventory_t.Inv_RptStock)
            {
                webBrowser1.Dock = DockStyle.Fill;
                Controls.Add(webBrowser1);
                LoadRpt();
                return;
            }
            gvStock.Name = "gvStock";
            gvStock.AllowUserToAddRows = gvStock.AllowUserToDeleteRows = false;
            gvStock.SetBounds(5, 5, 390, 280);
            cbExtra.Name = "cbExtra";
            cbExtra.DropDownStyle = ComboBoxStyle.DropDownList;
            cbExtra.DisplayMember = "sDesc";
            cbExtra.ValueMember = "iExtraId";
            cbExtra.SetBounds(5, 295, 250, 24);
            nudQty.Name = "nudQty";
            // A minimum of 1 means each stock in or stock out moves at least one unit.
            nudQty.Minimum = 1;
            nudQty.Maximum = 100000;
            nudQty.SetBounds(265, 295, 130, 24);
            btSave.Name = "btSave";
            // Stocktaking's button reads "Save"; the other modes show their own translated mode
            // name.
            btSave.Text = _Settings.Token.Dictionary.Translate(_eFormInventory == eFormInventory_t.Inv_Stocktaking ? "Save" : a_eFormInventory.ToString());
            btSave.SetBounds(5, 325, 130, 28);
            btSave.Click += delegate { Save(); };
            Controls.AddRange(new Control[] { gvStock, btSave });
            // Stocktaking edits the counts directly in the grid, so it needs no picker or
            // quantity.
            if (_eFormInventory != eFormInventory_t.Inv_Stocktaking)
                Controls.AddRange(new Control[] { cbExtra, nudQty });
            Fill();
        }

        /// <summary>The extras of the property kept in stock, with their stock now (only the stock is changed on the grid).</summary>
        private void Fill()
        {
            // isnull turns a missing stock into 0, so the grid always starts from a number.
            DataTable tbl = _Settings.mdb.ds("SELECT iExtraId, sDesc, isnull(iStock, 0) AS iStock FROM ItemExtrasPriceList WHERE iItemId = " + _Settings.Token.iItemId.ToString() + " AND bInventory = 1 ORDER BY sDesc").Tables[0];
            // With these two columns locked, only iStock can change, and only in stocktaking,
            // because the grid is read-only in the other modes.
            tbl.Columns["iExtraId"].ReadOnly = tbl.Columns["sDesc"].ReadOnly = true;
            gvStock.ReadOnly = (_eFormInventory != eFormInventory_t.Inv_Stocktaking);
            gvStock.DataSource = tbl;
            // The picker gets its own copy of the table, so choosing an extra in it does not move
            // the grid's current row.
            cbExtra.DataSource = tbl.Copy();
        }

        private void LoadRpt()
        {
            try
            {
                string sRptName = _Settings.Token.Dictionary.Translate("Inv_RptStock");
                string sXml = CLocalMdb.XmlRptInventory(_Settings.Token, _Settings.mdb, _Settings.Token.iItemId, "Inv_RptStock", sRptName);
                // sHtml keeps the same HTML the browser shows; a failure is only logged, and the
                // browser stays empty.
                sHtml = XslFactory.Transform(sXml, XslFactory.XmlXslPath(_Settings.Token, _Settings.mdb, _Settings.Token.eLang, "RptInventory.xsl"));
                webBrowser1.DocumentText = sHtml;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("frmInventory.LoadRpt", ex);
            }
        }

        private void Save()
        {
            CMdb mdb = _Settings.mdb;
            string sItemId = _Settings.Token.iItemId.ToString();
            if (_eFormInventory == eFormInventory_t.Inv_Stocktaking)
            {
                // Commits a cell still being edited, so its value is in the DataTable before the
                // rows are read.
                gvStock.EndEdit();
                // Every row is written back, changed or not, and an empty cell is saved as 0.
                foreach (DataRow dr in ((DataTable)gvStock.DataSource).Rows)
                    mdb.ExecuteSQL("UPDATE ItemExtrasPriceList SET iStock = " + (dr.IsNull("iStock") ? 0 : Convert.ToInt32(dr["iStock"])).ToString() + " WHERE iItemId = " + sItemId + " AND iExtraId = " + dr["iExtraId"].ToString());
            }
            else if (cbExtra.SelectedValue != null)
            {
                // Reached only when an extra is chosen; with an empty list, Save writes nothing
                // and only reloads.
                string sExtraId = cbExtra.SelectedValue.ToString();
                int iQty = Convert.ToInt32(nudQty.Value);
                if (_eFormInventory == eFormInventory_t.Inv_StockIn)
                {
                    // One timestamp serves both columns: its first 10 characters (yyyy-MM-dd)
                    // become dtDate.
                    string sNow = EZCommon.dt.Now().ToString("yyyy-MM-dd HH:mm:ss");
                    // The header total is the quantity times the extra's cost, with a missing cost
                    // counted as 0; for example, 5 units at 12.50 give 62.50.
                    mdb.ExecuteSQL("INSERT INTO InvoiceHeader (iItemId, iInvoiceType, iClientId, dtDate, dtCreated, cTotal) SELECT " + sItemId + ", " + iStockInDocType.ToString() + ", 0, '" + sNow.Substring(0, 10) + "', '" + sNow + "', " +
                        iQty.ToString() + " * isnull(cCost, 0) FROM ItemExtrasPriceList WHERE iItemId = " + sItemId + " AND iExtraId = " + sExtraId);
                    // The line is attached to the property's highest iInvoiceInternalKey, taken to
                    // be the header just inserted.
                    mdb.ExecuteSQL("INSERT INTO InvoiceLines (iItemId, iInvoiceInternalKey, iItemInternalKey, iQty, cUnitPrice, cPrice, sDesc) SELECT " + sItemId + ", (SELECT max(iInvoiceInternalKey) FROM InvoiceHeader WHERE iItemId = " + sItemId + "), iExtraId, " +
                        iQty.ToString() + ", isnull(cCost, 0), " + iQty.ToString() + " * isnull(cCost, 0), sDesc FROM ItemExtrasPriceList WHERE iItemId = " + sItemId + " AND iExtraId = " + sExtraId);
                }
                else
                    iQty = -iQty;
                // Stock out arrives here already negated: taking out 3 from a stock of 10 leaves
                // 7.
                mdb.ExecuteSQL("UPDATE ItemExtrasPriceList SET iStock = isnull(iStock, 0) + " + iQty.ToString() + " WHERE iItemId = " + sItemId + " AND iExtraId = " + sExtraId);
            }
            // Reloads the grid and the picker so they show the stock just written.
            Fill();
        }
    }
}
