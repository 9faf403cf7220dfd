/*
 * Loads the Dictionary rows of the user's language into an editable grid and writes back only the
 * values the user changed. Keys are read only and rows cannot be added, so saving needs only
 * UPDATE statements matched on sKey and the language.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using EZCommon;
using EZMisc;
using EZdb;

namespace MidaLia.Forms
{
    /// <summary>The program's dictionary (table Dictionary) in the user's language: its words, changed and saved.</summary>
    public class Dictionary : Form
    {
        private CSettings _Settings;
        private CInfoToken _Token;
        private CMdb _mdb;
        private DataGridView gvWords = new DataGridView();
        private Button btSave = new Button();
        private DataTable _tbl;

        public Dictionary(CSettings a_Settings, CInfoToken a_Token, CMdb a_mdb)
        {
            _Settings = a_Settings;
            _Token = a_Token;
            _mdb = a_mdb;
            Name = "Dictionary";
            Text = _mdb.Translate("Dictionary", _Token.eLang);
            ClientSize = new Size(600, 400);
            gvWords.Name = "gvWords";
            gvWords.SetBounds(5, 5, 590, 355);
            gvWords.AllowUserToAddRows = false;
            btSave.Name = "btSave";
            btSave.Text = _mdb.Translate("Save", _Token.eLang);
            btSave.SetBounds(520, 367, 75, 25);
            btSave.Click += btSave_Click;
            Controls.AddRange(new Control[] { gvWords, btSave });
            try
            {
                DataSet ds = _mdb.ds("SELECT sKey, sValue FROM Dictionary WHERE iLang = " + ((int)_Token.eLang).ToString() + " ORDER BY sKey");
                _tbl = ds.Tables[0];
                gvWords.DataSource = _tbl;
                // sKey identifies the row in the UPDATE, so it must not be edited.
                gvWords.Columns["sKey"].ReadOnly = true;
            }
            catch (Exception ex)
            {
                EZMisc.CLogger.LogErr("Dictionary", ex);
            }
        }

        private void btSave_Click(object sender, EventArgs e)
        {
            // If loading failed, _tbl stays null and Save does nothing.
            if (_tbl == null) return;
            // Commits the cell still being edited, so its value reaches the table before the row
            // states are read.
            gvWords.EndEdit();
            foreach (DataRow row in _tbl.Rows)
            {
                if (row.RowState != DataRowState.Modified) continue;
                // The value and the key go as parameters; the language number is built into the
                // text.
                _mdb.ExecuteNonQuery("UPDATE Dictionary SET sValue = @val WHERE sKey = @key AND iLang = " + ((int)_Token.eLang).ToString(),
                    new EzSqlParam(SqlDbType.NText, Convert.ToString(row["sValue"]), "@val"),
                    new EzSqlParam(SqlDbType.NVarChar, Convert.ToString(row["sKey"]), "@key"));
            }
            // Marks every row unchanged, so the next Save sends only later edits.
            _tbl.AcceptChanges();
        }
    }
}
