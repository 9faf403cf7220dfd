/*
 * Edits the single tblRemarks row identified by item, reference kind and reference id. The
 * constructor builds the WHERE key and the INSERT text once, then loads any existing text into the
 * box. OK updates the row when one exists and inserts it otherwise, passing the text as the
 * @sRemark parameter. The dialog closes with OK only when the command succeeds.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>The free remark of a thing (tblRemarks: its kind iRefType and its id iRefId): OK keeps what is written.</summary>
    public class Remark : Form
    {
        private CMdb _mdb;
        private string _sKey;
        private string _sInsert;
        private TextBox txtRemark = new TextBox();
        private Button btOK = new Button();

        public Remark(CInfoToken _Token, CMdb a_mdb, short iItemId, etblTextRefType_t eRefType, int iRefId)
        {
            _mdb = a_mdb;
            _sKey = " WHERE iItemId = " + iItemId.ToString() + " AND iRefType = " + ((int)eRefType).ToString() + " AND iRefId = " + iRefId.ToString();
            ClientSize = new Size(360, 200);
            txtRemark.Name = "txtRemark";
            txtRemark.Multiline = true;
            txtRemark.SetBounds(5, 5, 350, 155);
            // With no stored row, the box starts empty.
            txtRemark.Text = _mdb.ExecuteScaler("SELECT sRemark FROM tblRemarks" + _sKey) ?? "";
            btOK.Name = "btOK";
            btOK.Text = _Token.Dictionary.Translate("OK");
            btOK.SetBounds(5, 165, 100, 28);
            btOK.Click += btOK_Click;
            Controls.Add(txtRemark);
            Controls.Add(btOK);
            // The caption is copied from the form's Name when the form loads.
            Load += delegate { Text = Name; };
            // The ids are built into the text, while the remark itself goes in as a parameter;
            // dtRepl comes from the server clock.
            _sInsert = "INSERT INTO tblRemarks (iItemId, iRefType, iRefId, sRemark, dtRepl) VALUES (" + iItemId.ToString() + ", " + ((int)eRefType).ToString() + ", " + iRefId.ToString() + ", @sRemark, getdate())";
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            EzSqlParam[] aParams = new EzSqlParam[] { new EzSqlParam(SqlDbType.NText, txtRemark.Text, "@sRemark") };
            // The row count decides between UPDATE and INSERT, and both use the same parameter
            // array.
            bool bOk = _mdb.ExecuteIntScalar("SELECT count(*) FROM tblRemarks" + _sKey) > 0
                ? _mdb.ExecuteNonQuery("UPDATE tblRemarks SET sRemark = @sRemark, dtRepl = getdate()" + _sKey, aParams)
                : _mdb.ExecuteNonQuery(_sInsert, aParams);
            // On failure the dialog stays open with the text kept.
            if (bOk)
                DialogResult = DialogResult.OK;
        }
    }
}
