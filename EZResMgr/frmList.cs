/*
 * A search dialog driven by public fields that the caller sets before showing it. Loading puts
 * sFindWord in the box and runs a first search. Each Find runs sSQL with the word put in and binds
 * the first result table to the grid. OK copies the current row's first cell to sRetVal.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    /// <summary>
    /// Finds a line of a list: runs sSQL with the word typed (in place of @sName, as LIKE takes it) and shows
    /// its rows; OK gives the chosen row's first column in sRetVal. sXslPath names the list's style sheet.
    /// </summary>
    public class frmList : Form
    {
        public string sSQL = "";
        public string sFindWord = "";
        public string sRetVal = "";
        public string sXslPath = "";
        /// <summary>
        /// Lets an empty word search too, both on load and from the Find button.
        /// </summary>
        public bool bAllowZeroLengthFind = false;
        public bool bHidebtNewClient = false;
        public string Title { get { return Text; } set { Text = value; } }

        private CInfoToken _Token;
        private CMdb _mdb;
        private TextBox txtFind = new TextBox();
        private Button btFind = new Button();
        private DataGridView gvList = new DataGridView();
        private Button btOK = new Button();

        public frmList(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            ClientSize = new Size(420, 330);
            txtFind.Name = "txtFind";
            txtFind.SetBounds(5, 5, 300, 24);
            btFind.Name = "btFind";
            btFind.Text = _Token.Dictionary.Translate("Find");
            btFind.SetBounds(310, 4, 105, 26);
            btFind.Click += delegate { Find(txtFind.Text.Trim()); };
            gvList.Name = "gvList";
            gvList.ReadOnly = true;
            gvList.AllowUserToAddRows = false;
            gvList.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            gvList.MultiSelect = false;
            gvList.SetBounds(5, 35, 410, 255);
            btOK.Name = "btOK";
            btOK.Text = _Token.Dictionary.Translate("OK");
            btOK.SetBounds(5, 295, 100, 28);
            btOK.Click += delegate
            {
                // Without a current row, OK does nothing and sRetVal keeps its value.
                if (gvList.CurrentRow == null)
                    return;
                sRetVal = Convert.ToString(gvList.CurrentRow.Cells[0].Value);
                DialogResult = DialogResult.OK;
            };
            // Pressing Enter runs a search rather than confirming a row.
            AcceptButton = btFind;
            Controls.AddRange(new Control[] { txtFind, btFind, gvList, btOK });
        }

        protected override void OnLoad(EventArgs e)
        {
            txtFind.Text = sFindWord;
            base.OnLoad(e);
            if (sFindWord.Length > 0 || bAllowZeroLengthFind)
                Find(sFindWord);
        }

        /// <summary>Fills the list with the rows of sSQL whose name is like sWord.</summary>
        public void Find(string sWord)
        {
            if (sWord.Length == 0 && !bAllowZeroLengthFind)
                return;
            try
            {
                // Doubled quotes are first collapsed and then every quote is doubled, so both
                // O'Neil and O''Neil go into the SQL as O''Neil. Every @sName in sSQL is replaced.
                DataSet ds = _mdb.ds(sSQL.Replace("@sName", sWord.Replace("''", "'").Replace("'", "''")));
                // A query that returns no table clears the grid.
                gvList.DataSource = ds.Tables.Count > 0 ? ds.Tables[0] : null;
            }
            catch (Exception ex)
            {
                // On an error, the grid keeps its previous rows.
                CLogger.LogErr("frmList.Find", ex);
            }
        }
    }
}
