/*
 * Lists the status lines of one property and one kind, and adds new ones. Every query is limited
 * by _iItemId and _sTblName, set once in the constructor. OnLoad and each Add click refill the
 * list in iStatusId order, showing each line as "id - description". Add writes one row whose
 * iStatusId is one more than the highest for that pair, and an error is only logged.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZMiscForms
{
    /// <summary>
    /// The statuses of one kind (tblStatus lines of sTblName, e.g. SalesSegment, ProfitCenter, RoomsGroup) of a
    /// property: lists them, and adds one with the next iStatusId.
    /// </summary>
    public class tblStatus : Form
    {
        private short _iItemId;
        private CInfoToken _Token;
        private CMdb _mdb;
        private string _sTblName;
        private ListBox lstStatus = new ListBox();
        private TextBox txtDesc = new TextBox();
        private Button btAdd = new Button();

        public tblStatus(short a_iItemId, CInfoToken a_Token, CMdb a_mdb, string a_sTblName, string sTitle)
        {
            _iItemId = a_iItemId;
            _Token = a_Token;
            _mdb = a_mdb;
            _sTblName = a_sTblName;
            Text = sTitle;
            ClientSize = new Size(300, 260);
            lstStatus.Name = "lstStatus";
            lstStatus.SetBounds(5, 5, 290, 185);
            txtDesc.Name = "txtDesc";
            txtDesc.SetBounds(5, 195, 290, 24);
            btAdd.Name = "btAdd";
            // The token must be set; its dictionary translates the caption.
            btAdd.Text = _Token.Dictionary.Translate("Add");
            btAdd.SetBounds(5, 225, 100, 28);
            // The box is cleared and the list is refilled even when the text was empty and nothing
            // was added.
            btAdd.Click += delegate { Add(txtDesc.Text.Trim()); txtDesc.Text = ""; Fill(); };
            Controls.AddRange(new Control[] { lstStatus, txtDesc, btAdd });
        }

        protected override void OnLoad(EventArgs e)
        {
            Fill();
            base.OnLoad(e);
        }

        private void Fill()
        {
            lstStatus.Items.Clear();
            // Parameters keep the values out of the SQL text; the property id is sent as smallint.
            DataSet ds = _mdb.Fill("SELECT iStatusId, sDesc FROM tblStatus WHERE iItemId = @iItemId AND sTblName = @sTblName ORDER BY iStatusId",
                new EzSqlParam[] { new EzSqlParam(SqlDbType.SmallInt, _iItemId, "@iItemId"), new EzSqlParam(SqlDbType.NVarChar, _sTblName, "@sTblName") });
            foreach (DataRow dr in ds.Tables[0].Rows)
                lstStatus.Items.Add(dr["iStatusId"].ToString() + " - " + dr["sDesc"].ToString());
        }

        private void Add(string sDesc)
        {
            // Empty text, or text of only spaces since the caller trims it, adds nothing.
            if (sDesc.Length == 0)
                return;
            try
            {
                // The new id is computed in the same statement. With ids 1, 2 and 5 the new one is
                // 6; with no rows, max is null, isnull turns it into 0, and the first id is 1. An
                // aggregate without GROUP BY still gives one row, so the insert happens.
                _mdb.ExecuteNonQuery("INSERT INTO tblStatus (iItemId, sTblName, iStatusId, sDesc) SELECT @iItemId, @sTblName, isnull(max(iStatusId), 0) + 1, @sDesc FROM tblStatus WHERE iItemId = @iItemId AND sTblName = @sTblName",
                    new EzSqlParam(SqlDbType.SmallInt, _iItemId, "@iItemId"), new EzSqlParam(SqlDbType.NVarChar, _sTblName, "@sTblName"), new EzSqlParam(SqlDbType.NVarChar, sDesc, "@sDesc"));
            }
            catch (Exception ex)
            {
                // A failure is only logged; the list is refilled afterwards without the new line.
                CLogger.LogErr("tblStatus.Add", ex);
            }
        }
    }
}
