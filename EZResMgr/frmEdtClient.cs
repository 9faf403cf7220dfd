/*
 * Edits three fields of one client. The boxes are filled from the Clients row with the given
 * property and client id when the form loads. The Save button writes the trimmed box texts back to
 * that same row through parameters, and closes the form with OK only when the update reports
 * success.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    /// <summary>A client's card (Clients): shows the client's name, phone and mail and saves what the user changes.</summary>
    public class frmEdtClient : Form
    {
        private short _iItemId;
        private int _iClientId;
        private CInfoToken _Token;
        private CMdb _mdb;
        private TextBox txtFullName = new TextBox();
        private TextBox txtTel1 = new TextBox();
        private TextBox txtEmailAdd = new TextBox();
        private Button btSave = new Button();

        public frmEdtClient(short a_iItemId, int a_iClientId, CInfoToken a_Token, CMdb a_mdb)
        {
            _iItemId = a_iItemId;
            _iClientId = a_iClientId;
            _Token = a_Token;
            _mdb = a_mdb;
            Text = _Token.Dictionary.Translate("Client") + " " + _iClientId.ToString();
            ClientSize = new Size(300, 130);
            txtFullName.Name = "txtFullName";
            txtFullName.SetBounds(5, 5, 290, 24);
            txtTel1.Name = "txtTel1";
            txtTel1.SetBounds(5, 35, 290, 24);
            txtEmailAdd.Name = "txtEmailAdd";
            txtEmailAdd.SetBounds(5, 65, 290, 24);
            btSave.Name = "btSave";
            btSave.Text = _Token.Dictionary.Translate("Save");
            btSave.SetBounds(5, 95, 100, 28);
            // When the save fails, the form stays open with the user's edits.
            btSave.Click += delegate { if (Save()) DialogResult = DialogResult.OK; };
            Controls.AddRange(new Control[] { txtFullName, txtTel1, txtEmailAdd, btSave });
        }

        protected override void OnLoad(EventArgs e)
        {
            // When no row matches, the boxes stay empty. Convert.ToString turns a database null
            // into an empty string.
            DataSet ds = _mdb.ds("SELECT sFullName, sTel1, sEmailAdd FROM Clients WHERE iItemId = " + _iItemId.ToString() + " AND iClientId = " + _iClientId.ToString());
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                DataRow dr = ds.Tables[0].Rows[0];
                txtFullName.Text = Convert.ToString(dr["sFullName"]);
                txtTel1.Text = Convert.ToString(dr["sTel1"]);
                txtEmailAdd.Text = Convert.ToString(dr["sEmailAdd"]);
            }
            // The boxes are filled before base.OnLoad, so Load handlers already see the client's
            // values.
            base.OnLoad(e);
        }

        private bool Save()
        {
            // Surrounding spaces are trimmed off. The key is the same property and client id the
            // form was opened with.
            return _mdb.ExecuteNonQuery("UPDATE Clients SET sFullName = @sFullName, sTel1 = @sTel1, sEmailAdd = @sEmailAdd WHERE iItemId = @iItemId AND iClientId = @iClientId",
                new EzSqlParam(SqlDbType.NVarChar, txtFullName.Text.Trim(), "@sFullName"),
                new EzSqlParam(SqlDbType.NVarChar, txtTel1.Text.Trim(), "@sTel1"),
                new EzSqlParam(SqlDbType.NVarChar, txtEmailAdd.Text.Trim(), "@sEmailAdd"),
                new EzSqlParam(SqlDbType.SmallInt, _iItemId, "@iItemId"),
                new EzSqlParam(SqlDbType.Int, _iClientId, "@iClientId"));
        }
    }
}
