using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZMiscForms
{
    /// <summary>
    /// A list screen: a grid over the rows of one table of a property (sTable, iItemId), its key and its columns, with Save,
    /// in the manner of tblStatus. Add puts an empty row on the grid (Mono's grid loses what is typed into its own new line);
    /// a new row without a key takes the next one; a row with an empty required column is
    /// refused; a column left empty in a new row takes the table's default. Where the table has dtRepl, a saved row is marked
    /// for the replication.
    /// </summary>
    public class BCTblGridForm : Form
    {
        protected CInfoToken _Token;
        protected CMdb _mdb;
        protected short _iItemId;
        protected string _sTable, _sKey, _sItemCol = "iItemId";
        protected string[] _asCols, _asRequired;
        protected DataTable dtRows;
        protected DataGridView gvRows = new DataGridView();
        protected Button btSave = new Button();
        protected Button btAdd = new Button();
        private List<string> _lstFixCols = new List<string>();
        private List<object> _lstFixValues = new List<object>();

        public BCTblGridForm(CInfoToken a_Token, CMdb a_mdb, short a_iItemId, string sTitle, string a_sTable, string a_sKey, string sCols, string sRequired)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            _iItemId = a_iItemId;
            _sTable = a_sTable;
            _sKey = a_sKey;
            _asCols = sCols.Split(',');
            _asRequired = sRequired.Length > 0 ? sRequired.Split(',') : new string[0];
            Text = sTitle;
            ClientSize = new Size(640, 400);
            gvRows.Name = "gvRows";
            gvRows.SetBounds(5, 5, 630, 352);
            gvRows.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            gvRows.AllowUserToAddRows = false;
            btSave.Name = "btSave";
            btSave.Text = _Token == null ? "Save" : _Token.Dictionary.Translate("Save");
            btSave.SetBounds(5, 365, 100, 28);
            btSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btSave.Click += delegate { if (Save()) Fill(); gvRows.Focus(); };   // Mono's grid, bound anew, takes no keys until focused
            btAdd.Name = "btAdd";
            btAdd.Text = _Token == null ? "Add" : _Token.Dictionary.Translate("Add");
            btAdd.SetBounds(110, 365, 100, 28);
            btAdd.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btAdd.Click += delegate { AddRow(gvRows, dtRows); };
            Controls.AddRange(new Control[] { gvRows, btSave, btAdd });
        }

        /// <summary>Only the rows whose sCol is oValue; a new row gets that value.</summary>
        protected void Fix(string sCol, object oValue)
        {
            _lstFixCols.Add(sCol);
            _lstFixValues.Add(oValue);
        }

        /// <summary>Adds an empty row to dt, shown on gv, and puts gv's current cell on it, for the user to type there.</summary>
        public static void AddRow(DataGridView gv, DataTable dt)
        {
            DataRow dr = dt.NewRow();
            dt.Rows.Add(dr);
            DataGridViewRow gvr = gv.Rows.Cast<DataGridViewRow>().First(r => ((DataRowView)r.DataBoundItem).Row == dr);
            gv.CurrentCell = gvr.Cells.Cast<DataGridViewCell>().First(c => c.Visible);
            gv.Focus();
        }

        protected override void OnLoad(EventArgs e)
        {
            Fill();
            base.OnLoad(e);
        }

        private EzSqlParam[] KeyParams(object oKey)
        {
            List<EzSqlParam> lstParams = new List<EzSqlParam> { new EzSqlParam(SqlDbType.SmallInt, _iItemId, "@iItemId") };
            if (oKey != null)
                lstParams.Add(new EzSqlParam(SqlDbType.Variant, oKey, "@" + _sKey));
            for (int i = 0; i < _lstFixCols.Count; i++)
                lstParams.Add(new EzSqlParam(SqlDbType.Variant, _lstFixValues[i], "@" + _lstFixCols[i]));
            return lstParams.ToArray();
        }

        private string sWhere()
        {
            string s = " WHERE " + _sItemCol + " = @iItemId";
            foreach (string sCol in _lstFixCols)
                s += " AND " + sCol + " = @" + sCol;
            return s;
        }

        public virtual void Fill()
        {
            DataSet ds = _mdb.Fill("SELECT " + _sKey + ", " + string.Join(", ", _asCols) + " FROM " + _sTable + sWhere() + " ORDER BY " + _sKey, KeyParams(null));
            dtRows = ds == null ? new DataTable() : ds.Tables[0];
            Filled();
            gvRows.DataSource = dtRows;
        }

        /// <summary>What a screen shows of its rows beside their table, before they are shown.</summary>
        protected virtual void Filled()
        {
        }

        protected static bool IsEmpty(object o)
        {
            return o == null || o == DBNull.Value || o.ToString().Trim().Length == 0;
        }

        /// <summary>Writes the rows added, changed and deleted; none where a row lacks a required column.</summary>
        public virtual bool Save()
        {
            gvRows.EndEdit();
            BindingContext[dtRows].EndCurrentEdit();
            foreach (DataRow dr in dtRows.Select("", "", DataViewRowState.Added))
                if (dtRows.Columns.Cast<DataColumn>().All(dc => IsEmpty(dr[dc]) || dr[dc].Equals(dc.DefaultValue)))
                    dr.Delete();   // the grid's new row, left empty
            foreach (DataRow dr in dtRows.Rows)
                foreach (string sCol in _asRequired)
                    if (dr.RowState != DataRowState.Deleted && IsEmpty(dr[sCol]))
                    {
                        CMsg.Show(_Token, _Token.Dictionary.Translate("Required") + ": " + _Token.Dictionary.Translate(sCol), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return false;
                    }
            bool bRepl = _mdb.Fill("SELECT * FROM " + _sTable + " WHERE 1 = 0", null).Tables[0].Columns.Contains("dtRepl");
            bool bRes = true;
            try
            {
                foreach (DataRow dr in dtRows.Rows)
                {
                    if (dr.RowState == DataRowState.Deleted)
                        bRes &= _mdb.ExecuteNonQuery("DELETE FROM " + _sTable + sWhere() + " AND " + _sKey + " = @" + _sKey, KeyParams(dr[_sKey, DataRowVersion.Original]));
                    if (dr.RowState != DataRowState.Added && dr.RowState != DataRowState.Modified)
                        continue;
                    if (IsEmpty(dr[_sKey]))
                        dr[_sKey] = _mdb.ExecuteIntScalar("SELECT max(" + _sKey + ") FROM " + _sTable) + 1;
                    List<string> lstCols = new List<string> { _sItemCol, _sKey };
                    List<object> lstValues = new List<object> { _iItemId, dr[_sKey] };
                    lstCols.AddRange(_lstFixCols);
                    lstValues.AddRange(_lstFixValues);
                    foreach (string sCol in _asCols)
                    {
                        if (dr.RowState == DataRowState.Added && dr.IsNull(sCol))
                            continue;   // the table's default
                        lstCols.Add(sCol);
                        lstValues.Add(dr[sCol]);
                    }
                    if (bRepl)
                    {
                        lstCols.Add("dtRepl");
                        lstValues.Add(DateTime.Now);
                    }
                    bRes &= _mdb.InsUpdRow(_sTable, 2 + _lstFixCols.Count, string.Join(",", lstCols.ToArray()), lstValues.ToArray()) && RowSaved(dr);
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("BCTblGridForm.Save " + _sTable, ex);
                return false;
            }
            return bRes;
        }

        /// <summary>What a screen keeps of a saved row beside its table.</summary>
        protected virtual bool RowSaved(DataRow dr)
        {
            return true;
        }
    }
}
