/*
 * Dialog that lists the property's rooms, each marked where another line holds it, and gives back
 * the chosen one. The constructor fills the list with one query; btOK_Click copies the selected
 * CRoomLine into the public fields and closes with OK. The fields start with the caller's values,
 * so a caller reading them after a cancel gets the original room back.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>
    /// Picks the room (and so its room type) for a reservation line from dtStart to dtEnd: the rooms of the property, those held
    /// by another line in that time marked so, and "no room" (the room type of the line only). OK gives iSubItemId and iRoomId.
    /// </summary>
    public class CheckIn_SelectRoom : Form
    {
        public int iSubItemId;
        public short iRoomId;

        private ListBox lstRooms = new ListBox();
        private Button btOK = new Button();

        public CheckIn_SelectRoom(CInfoToken _Token, CMdb _mdb, DateTime dtStart, DateTime dtEnd, short iItemId, int iOrderId, short iResLineId, int a_iSubItemId, short a_iRoomId)
        {
            iSubItemId = a_iSubItemId;
            iRoomId = a_iRoomId;
            Text = _Token.Dictionary.Translate("Room");
            ClientSize = new Size(300, 330);
            lstRooms.Name = "lstRooms";
            lstRooms.SetBounds(5, 5, 290, 285);
            btOK.Name = "btOK";
            btOK.Text = _Token.Dictionary.Translate("OK");
            btOK.SetBounds(5, 295, 100, 28);
            btOK.Click += btOK_Click;
            Controls.Add(lstRooms);
            Controls.Add(btOK);

            // The first entry keeps the line's current room type with room 0.
            lstRooms.Items.Add(new CRoomLine(a_iSubItemId, 0, _Token.Dictionary.Translate("No room")));
            // sLast is the night before dtEnd, so a stay that ends on the day another starts is no
            // clash: a stay from the 1st to the 4th checks the nights of the 1st to the 3rd.
            string sFirst = dtStart.ToString("yyyy-MM-dd"), sLast = dtEnd.Date.AddDays(-1).ToString("yyyy-MM-dd");
            // iHeld counts lines with iLineType 0 and iLineStatus 1 on the same room that overlap
            // those nights, leaving out this very line; where a line's dtEnd is before its
            // dtStart, its start stands for its end.
            DataSet ds = _mdb.ds("SELECT R.iSubItemId, R.iRoomId, R.sRoomName, S.sDesc, (SELECT count(*) FROM Reservations AS L WHERE L.iItemId = R.iItemId AND L.iRoomId = R.iRoomId " +
                "AND L.iLineType = 0 AND L.iLineStatus = 1 AND NOT (L.iOrderId = " + iOrderId.ToString() + " AND L.iResLineId = " + iResLineId.ToString() + ") " +
                "AND L.dtStart <= '" + sLast + "' AND (CASE WHEN L.dtEnd < L.dtStart THEN L.dtStart ELSE L.dtEnd END) >= '" + sFirst + "') AS iHeld " +
                "FROM tblSIRoomsNames AS R LEFT JOIN SubItems AS S ON S.iItemId = R.iItemId AND S.iSubItemId = R.iSubItemId WHERE R.iItemId = " + iItemId.ToString() + " ORDER BY R.iRoomId");
            // A null DataSet leaves only the no-room entry.
            for (int i = 0; ds != null && i < ds.Tables[0].Rows.Count; i++)
            {
                DataRow dr = ds.Tables[0].Rows[i];
                CRoomLine oLine = new CRoomLine(Convert.ToInt32(dr["iSubItemId"]), Convert.ToInt16(dr["iRoomId"]),
                    dr["sRoomName"].ToString() + " - " + dr["sDesc"].ToString() + (Convert.ToInt32(dr["iHeld"]) > 0 ? " (" + _Token.Dictionary.Translate("Occupied") + ")" : ""));
                lstRooms.Items.Add(oLine);
                // Only room rows are compared, so the no-room entry is never preselected.
                if (oLine.iRoomId == a_iRoomId)
                    lstRooms.SelectedItem = oLine;
            }
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            CRoomLine oLine = lstRooms.SelectedItem as CRoomLine;
            // With nothing selected the dialog stays open.
            if (oLine == null)
                return;
            iSubItemId = oLine.iSubItemId;
            iRoomId = oLine.iRoomId;
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// A list item holding the sub-item and room; ToString gives the text the ListBox shows.
        /// </summary>
        public class CRoomLine
        {
            public int iSubItemId;
            public short iRoomId;
            public string sText;
            public CRoomLine(int a_iSubItemId, short a_iRoomId, string a_sText) { iSubItemId = a_iSubItemId; iRoomId = a_iRoomId; sText = a_sText; }
            public override string ToString() { return sText; }
        }
    }
}
