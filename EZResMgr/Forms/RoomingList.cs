/*
 * Read-only grid of one order's reservation lines of a single line type within one item, each with
 * room, dates, guest counts and client name. The query runs on Load, and lines are ordered by room
 * and then by start date.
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
    /// <summary>The rooming list of an order: its reservation lines, each with its room, dates, guests and client.</summary>
    public class RoomingList : Form
    {
        private CInfoToken _Token;
        private short _iItemId;
        private int _iOrderId;
        private eOrderLineType_t _eLineType;
        private CMdb _mdb;
        private DataGridView gvLines = new DataGridView();

        public RoomingList(CInfoToken a_Token, short a_iItemId, int a_iOrderId, eOrderLineType_t a_eLineType, CMdb a_mdb)
        {
            _Token = a_Token;
            _iItemId = a_iItemId;
            _iOrderId = a_iOrderId;
            _eLineType = a_eLineType;
            _mdb = a_mdb;
            // The caption adds the order id after the translated title.
            Text = _Token.Dictionary.Translate("RoomingList") + " " + _iOrderId.ToString();
            ClientSize = new Size(600, 300);
            gvLines.Name = "gvLines";
            gvLines.ReadOnly = true;
            gvLines.AllowUserToAddRows = false;
            gvLines.Dock = DockStyle.Fill;
            Controls.Add(gvLines);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The client must match on both item and client id; the LEFT JOIN keeps lines without
            // a client.
            DataSet ds = _mdb.ds("SELECT r.iLineId, r.iRoomId, r.dtStart, r.dtEnd, r.iAdults, r.iChilds, r.iInfants, c.sFullName FROM Reservations r LEFT JOIN Clients c ON c.iItemId = r.iItemId AND c.iClientId = r.iClientId"
                + " WHERE r.iItemId = " + _iItemId.ToString() + " AND r.iOrderId = " + _iOrderId.ToString() + " AND r.iLineType = " + ((int)_eLineType).ToString() + " ORDER BY r.iRoomId, r.dtStart");
            // When there is no table, the grid is unbound.
            gvLines.DataSource = ds.Tables.Count > 0 ? ds.Tables[0] : null;
        }
    }
}
