/*
 * Edits an item's restaurant tables, each row holding an iTableId and its sValue string. The
 * constructor loads the list right away, Add appends a row through BCTblGridForm.AddRow, and Save
 * writes changes. Save first commits any pending edit, then sends only added or modified rows
 * through CRestTable, parsing sValue into Table_Info. After that it reloads from the database, so
 * the grid shows what was actually stored.
 */
using System;
using System.Data;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>The restaurant of a property: its tables and their status (RestaurantTblsStatus, as CRestTable keeps them); RefreshLists shows again what replication brought.</summary>
    public class Restaurant : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        private short _iItemId;
        private DataGridView gvTables = new DataGridView();
        private Button btSave = new Button();
        private Button btAdd = new Button();

        public Restaurant(CInfoToken a_Token, CMdb a_mdb, short a_iItemId)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            _iItemId = a_iItemId;
            Name = "Restaurant";
            Text = _Token.Dictionary.Translate("Restaurant");
            gvTables.Name = "gvTables";
            gvTables.Dock = DockStyle.Fill;
            gvTables.AllowUserToAddRows = false;
            btSave.Name = "btSave";
            btSave.Text = _Token.Dictionary.Translate("Save");
            btSave.Dock = DockStyle.Bottom;
            // Focus goes back to the grid after saving.
            btSave.Click += delegate { Save(); gvTables.Focus(); };
            btAdd.Name = "btAdd";
            btAdd.Text = _Token.Dictionary.Translate("Add");
            btAdd.Dock = DockStyle.Bottom;
            btAdd.Click += delegate { EZMiscForms.BCTblGridForm.AddRow(gvTables, (DataTable)gvTables.DataSource); };
            Controls.Add(gvTables);
            Controls.Add(btSave);
            Controls.Add(btAdd);
            // Loading in the constructor means the list is ready before the form is shown.
            RefreshLists();
        }

        /// <summary>Reads the tables and their status again.</summary>
        public void RefreshLists()
        {
            DataSet ds = _mdb.ds("SELECT iTableId, sValue FROM RestaurantTblsStatus WHERE iItemId = " + _iItemId.ToString() + " ORDER BY iTableId");
            // With no result or no table, the grid is left unbound and Save then does nothing.
            gvTables.DataSource = ds != null && ds.Tables.Count > 0 ? ds.Tables[0] : null;
        }

        /// <summary>Keeps each table added or changed through CRestTable (to the online service on a client station).</summary>
        public void Save()
        {
            // Both calls push a value still being edited into the DataTable, so GetChanges sees
            // it.
            gvTables.EndEdit();
            DataTable tbl = gvTables.DataSource as DataTable;
            if (tbl != null)
                BindingContext[tbl].EndCurrentEdit();
            // Only added and modified rows are taken, so deleted rows are never sent.
            DataTable tblChanged = tbl == null ? null : tbl.GetChanges(DataRowState.Added | DataRowState.Modified);
            for (int i = 0; tblChanged != null && i < tblChanged.Rows.Count; i++)
            {
                DataRow dr = tblChanged.Rows[i];
                // Rows without a table id are skipped silently.
                if (dr["iTableId"] == DBNull.Value) continue;
                // On a client station each table is written through a web service; otherwise the
                // service argument is null.
                CRestTable oTable = new CRestTable(_Token, _mdb, _Token.eAppMode == EZCommon.AppMode.Client ? new CWebService(_Token) : null);
                oTable.iItemId = _iItemId;
                oTable.iTableId = Convert.ToInt16(dr["iTableId"]);
                oTable.Table_Info.FromString(dr["sValue"].ToString());
                // A failed row is logged and the loop goes on with the rest.
                if (!oTable.InsUpd())
                    CLogger.LogErr("Restaurant.Save: table " + oTable.iTableId.ToString() + " not kept");
            }
            // Reloading replaces the table, so edits to rows that failed or were skipped disappear
            // from the grid.
            RefreshLists();
        }
    }
}
