/*
 * A window that lists every SysMessages row, newest id first, in a read-only grid with whole-row
 * selection. Its button marks each selected message read through the database layer and then
 * reloads the grid, so bRead shows the change. The list is read once in the constructor and again
 * after each marking.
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
    /// <summary>The system messages (table SysMessages) that Form1 shows one by one: the list, and marking the chosen one read.</summary>
    public class SysMsgs : Form
    {
        private CSettings _Settings;
        private CInfoToken _Token;
        private CMdb _mdb;
        private DataGridView gvMsgs = new DataGridView();
        private Button btRead = new Button();

        public SysMsgs(CSettings a_Settings, CInfoToken a_Token, CMdb a_mdb)
        {
            _Settings = a_Settings;
            _Token = a_Token;
            _mdb = a_mdb;
            Name = "SysMsgs";
            Text = _mdb.Translate("SysMsgs", _Token.eLang);
            ClientSize = new Size(600, 400);
            gvMsgs.Name = "gvMsgs";
            gvMsgs.SetBounds(5, 5, 590, 355);
            gvMsgs.ReadOnly = true;
            gvMsgs.AllowUserToAddRows = false;
            gvMsgs.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            btRead.Name = "btRead";
            btRead.Text = _mdb.Translate("MarkAsRead", _Token.eLang);
            btRead.SetBounds(470, 367, 125, 25);
            btRead.Click += btRead_Click;
            Controls.AddRange(new Control[] { gvMsgs, btRead });
            RefreshList();
        }

        private void RefreshList()
        {
            try
            {
                // A null or tableless result clears the grid. An exception is logged, and the grid
                // keeps its earlier rows.
                DataSet ds = _mdb.ds("SELECT iSysMsgId, sMsg, bRead, dtCreated, dtLastShow FROM SysMessages ORDER BY iSysMsgId DESC");
                gvMsgs.DataSource = ds != null && ds.Tables.Count > 0 ? ds.Tables[0] : null;
            }
            catch (Exception ex)
            {
                EZMisc.CLogger.LogErr("SysMsgs.RefreshList", ex);
            }
        }

        private void btRead_Click(object sender, EventArgs e)
        {
            // With no row selected, nothing is written, but the list is still read again.
            foreach (DataGridViewRow row in gvMsgs.SelectedRows)
            {
                // The "iSysMsgId" cell comes from the grid column generated from the query's
                // column of that name.
                _mdb.SetSysMsgRead(Convert.ToInt32(row.Cells["iSysMsgId"].Value));
            }
            RefreshList();
        }
    }
}
