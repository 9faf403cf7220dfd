using System;
using System.Data;
using System.Windows.Forms;
using EZCommon;
using EZMisc;

namespace MidaLia
{
    /// <summary>
    /// The reception screen of the main window (an MDI child): the daily report's lists of dtDate, its arrivals (ReservationList [2]),
    /// its departures (dsDailyRpt_CheckOutList) and the guests in house (CheckOutList [1]); the line selected is checked in or out
    /// through the main window's own check-in and check-out (btCheckIn, btCheckOut; the departure lines selected of one order: btCheckOut_MultiLine);
    /// an arrival's card is coded (btKeyCoding), and the day's arrivals get their registration cards (btPrintAll_GuestRegCard) and labels (btCheckInLabels).
    /// The main window refreshes its lists when it comes back to it.
    /// </summary>
    public class Reception : Form
    {
        private CSettings _Settings;
        private DateTimePicker dtpDate = new DateTimePicker();
        private DataGridView gvCheckIn = new DataGridView();
        private DataGridView gvCheckOut = new DataGridView();
        private DataGridView gvOnStay = new DataGridView();
        private DataGridView gvLeaving;
        private Button btCheckIn = new Button();
        private Button btCheckOut = new Button();

        public Reception(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "Reception";
            Text = _Settings.mdb.Translate("Reception", _Settings.Token.eLang);
            dtpDate.Format = DateTimePickerFormat.Short;
            dtpDate.Value = DateTime.Today;
            btCheckIn.Name = "btCheckIn";
            btCheckIn.Text = _Settings.mdb.Translate("CheckIn", _Settings.Token.eLang);
            btCheckIn.Click += delegate { CheckIn(); };
            btCheckOut.Name = "btCheckOut";
            btCheckOut.Text = _Settings.mdb.Translate("CheckOut", _Settings.Token.eLang);
            btCheckOut.Click += delegate { CheckOut(); };
            FlowLayoutPanel pnlTop = new FlowLayoutPanel();
            pnlTop.AutoSize = true;
            pnlTop.Controls.AddRange(new Control[] { dtpDate, btCheckIn, NewButton("btKeyCoding", "KeyCoding", KeyCoding), NewButton("btPrintAll_GuestRegCard", "GuestRegCard", PrintAll_GuestRegCard),
                NewButton("btCheckInLabels", "CheckInLabels", CheckInLabels), btCheckOut, NewButton("btCheckOut_MultiLine", "CheckOutLines", CheckOut_MultiLine) });
            TableLayoutPanel pnl = new TableLayoutPanel();
            pnl.Dock = DockStyle.Fill;
            pnl.Controls.Add(pnlTop);
            gvCheckIn.Name = "gvCheckIn";
            gvCheckOut.Name = "gvCheckOut";
            gvOnStay.Name = "gvOnStay";
            string[] asTitles = { "Arrivals", "Departures", "On stay" };
            DataGridView[] agv = { gvCheckIn, gvCheckOut, gvOnStay };
            for (int i = 0; i < agv.Length; i++)
            {
                agv[i].ReadOnly = true;
                agv[i].AllowUserToAddRows = false;
                agv[i].SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                agv[i].Dock = DockStyle.Fill;
                GroupBox grp = new GroupBox();
                grp.Text = _Settings.mdb.Translate(asTitles[i], _Settings.Token.eLang);
                grp.Dock = DockStyle.Fill;
                grp.Controls.Add(agv[i]);
                pnl.RowStyles.Add(new RowStyle(SizeType.Percent, 33));
                pnl.Controls.Add(grp);
            }
            gvLeaving = gvCheckOut;
            gvCheckOut.Enter += delegate { gvLeaving = gvCheckOut; };
            gvOnStay.Enter += delegate { gvLeaving = gvOnStay; };
            Controls.Add(pnl);
            RefreshLists();
            dtpDate.ValueChanged += delegate { RefreshLists(); };
        }

        public bool bFalseAlarm;

        /// <summary>The day it shows (the main window: today, while the user isn't on it).</summary>
        public DateTime dtDate
        {
            get { return dtpDate.Value.Date; }
            set { dtpDate.Value = value.Date; }
        }

        /// <summary>Reads the day's arrivals, departures and guests in house again, as the daily report reads them.</summary>
        public void RefreshLists()
        {
            try
            {
                string sHeadOffice = _Settings.Token.bHeadOffice ? "1" : "0";
                string sQuery = _Settings.mdb.SQLQuery("ReservationList").Split(Convert.ToChar("~"))[2];
                sQuery = sQuery.Replace("@bHeadOffice", sHeadOffice).Replace("@iItemId", _Settings.Token.iItemId.ToString()).Replace("@dtDate", dtDate.ToString("yyyy-MM-dd"));
                gvCheckIn.DataSource = _Settings.mdb.ds(sQuery).Tables[0];

                gvCheckOut.DataSource = _Settings.mdb.dsDailyRpt_CheckOutList(_Settings.Token.bHeadOffice, _Settings.Token.iItemId, 0, dtDate).Tables[0];

                sQuery = _Settings.mdb.SQLQuery("CheckOutList").Split(Convert.ToChar("~"))[1];
                sQuery = sQuery.Replace("@bHeadOffice", sHeadOffice).Replace("@iItemId", _Settings.Token.iItemId.ToString()).Replace("@iItemBranchId", "0").Replace("@dtDate", dtDate.ToString("yyyy-MM-dd"));
                gvOnStay.DataSource = _Settings.mdb.ds(sQuery).Tables[0];
            }
            catch (Exception ex)
            {
                CLogger.LogErr("Reception.RefreshLists", ex);
            }
        }

        private Button NewButton(string sName, string sKey, Action fnClick)
        {
            Button bt = new Button();
            bt.Name = sName;
            bt.Text = _Settings.mdb.Translate(sKey, _Settings.Token.eLang);
            bt.Click += delegate { fnClick(); };
            return bt;
        }

        private static DataRow drCurrent(DataGridView gv)
        {
            return gv.CurrentRow == null ? null : ((DataRowView)gv.CurrentRow.DataBoundItem).Row;
        }

        /// <summary>The arrival selected is checked in by the main window (btCheckIn: iItemId;iOrderId;iLineType;iResLineId); one already checked in is refused.</summary>
        public void CheckIn()
        {
            DataRow dr = drCurrent(gvCheckIn);
            if (dr == null) return;
            if (dr["iCheckInOut"].ToString() == ((int)eRoomReceptionStatus_t.CHECKIN).ToString())
            {
                EZMiscForms.CMsg.Show(this, _Settings.Token, _Settings.mdb.Translate("Already checked in", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            _Settings.Token.GeneralEvent.RaiseEvent("btCheckIn", dr["iItemId"].ToString() + ";" + dr["iOrderId"].ToString() + ";" + dr["iLineType"].ToString() + ";" + dr["iResLineId"].ToString());
            RefreshLists();
        }

        /// <summary>The departure (or guest in house) selected is checked out by the main window (btCheckOut: iItemId;iOrderId;iLineType;iReservationsLineId;bSecWarning;bHasCoupons).</summary>
        public void CheckOut()
        {
            DataRow dr = drCurrent(gvLeaving);
            if (dr == null) return;
            _Settings.Token.GeneralEvent.RaiseEvent("btCheckOut", dr["iItemId"].ToString() + ";" + dr["iOrderId"].ToString() + ";" + ((int)eOrderLineType_t.eReservation).ToString() + ";" + dr["iReservationsLineId"].ToString() + ";0;0");
            RefreshLists();
        }

        /// <summary>The lines selected of the order of the departure (or guest in house) selected are checked out together by the main window
        /// (btCheckOut_MultiLine: iItemId;iOrderId;iLineType;iReservationsLineId,iReservationsLineId...).</summary>
        public void CheckOut_MultiLine()
        {
            DataRow dr = drCurrent(gvLeaving);
            if (dr == null) return;
            string sLines = "";
            foreach (DataGridViewRow gvr in gvLeaving.SelectedRows)
            {
                DataRow drLine = ((DataRowView)gvr.DataBoundItem).Row;
                if (drLine["iItemId"].Equals(dr["iItemId"]) && drLine["iOrderId"].Equals(dr["iOrderId"]))
                    sLines += (sLines.Length > 0 ? "," : "") + drLine["iReservationsLineId"].ToString();
            }
            _Settings.Token.GeneralEvent.RaiseEvent("btCheckOut_MultiLine", dr["iItemId"].ToString() + ";" + dr["iOrderId"].ToString() + ";" + ((int)eOrderLineType_t.eReservation).ToString() + ";" + sLines);
            RefreshLists();
        }

        /// <summary>The arrival selected gets its room's card coded (btKeyCoding: iItemId;iOrderId;iLineType;iResLineId;;iReservationsLineId).</summary>
        public void KeyCoding()
        {
            DataRow dr = drCurrent(gvCheckIn);
            if (dr == null) return;
            _Settings.Token.GeneralEvent.RaiseEvent("btKeyCoding", dr["iItemId"].ToString() + ";" + dr["iOrderId"].ToString() + ";" + dr["iLineType"].ToString() + ";" + dr["iResLineId"].ToString() + ";;" + dr["iLineId"].ToString());
        }

        /// <summary>The registration cards of all the day's arrivals (btPrintAll_GuestRegCard: iItemId^iOrderId^iResLineId^iReservationsLineId, one a line, split by ~).</summary>
        public void PrintAll_GuestRegCard()
        {
            string sLines = "";
            foreach (DataGridViewRow gvr in gvCheckIn.Rows)
            {
                DataRow dr = ((DataRowView)gvr.DataBoundItem).Row;
                sLines += (sLines.Length > 0 ? "~" : "") + dr["iItemId"].ToString() + "^" + dr["iOrderId"].ToString() + "^" + dr["iResLineId"].ToString() + "^" + dr["iLineId"].ToString();
            }
            if (sLines.Length > 0) _Settings.Token.GeneralEvent.RaiseEvent("btPrintAll_GuestRegCard", sLines);
        }

        /// <summary>The labels of the day's arrivals (btCheckInLabels: ;iMashov;dtDate).</summary>
        public void CheckInLabels()
        {
            _Settings.Token.GeneralEvent.RaiseEvent("btCheckInLabels", "0;0;" + dtDate.ToString("yyyy-MM-dd"));
        }
    }
}
