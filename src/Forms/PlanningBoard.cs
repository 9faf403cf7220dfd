/*
 * A read-only grid, filling the window, of the token's property's reservation lines with iStatus 1
 * that end today or later, ordered by room and start date. A left join adds the client's name, so
 * a line with no matching client still shows with an empty name. The lines are read when the form
 * loads and again on each RefreshDisplay call.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace MidaLia.Forms
{
    /// <summary>The plan of the coming days: the property's active reservation lines from today on, by room and date.</summary>
    public class PlanningBoard : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        private DataGridView gvPlan = new DataGridView();

        public PlanningBoard(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Name = "PlanningBoard";
            Text = _Token.Dictionary.Translate("PlanningBoard");
            ClientSize = new Size(600, 400);
            gvPlan.Name = "gvPlan";
            gvPlan.ReadOnly = true;
            gvPlan.AllowUserToAddRows = false;
            gvPlan.Dock = DockStyle.Fill;
            Controls.Add(gvPlan);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            RefreshDisplay();
        }

        /// <summary>Reads the coming reservation lines again.</summary>
        public void RefreshDisplay()
        {
            // A line ending yesterday drops out and one ending today stays.
            DataSet ds = _mdb.ds("SELECT r.iRoomId, r.dtStart, r.dtEnd, r.iOrderId, c.sFullName, r.iAdults, r.iChilds FROM Reservations r LEFT JOIN Clients c ON c.iItemId = r.iItemId AND c.iClientId = r.iClientId"
                + " WHERE r.iItemId = " + _Token.iItemId.ToString() + " AND r.iStatus = 1 AND r.dtEnd >= '" + EZCommon.dt.Now().ToString("yyyy-MM-dd") + "' ORDER BY r.iRoomId, r.dtStart");
            // A result with no tables clears the grid.
            gvPlan.DataSource = ds.Tables.Count > 0 ? ds.Tables[0] : null;
        }
    }
}
