using System;
using System.Data;
using System.Windows.Forms;
using EZCommon;
using EZMisc;

namespace MidaLia
{
    /// <summary>
    /// The reservations screen of the main window (an MDI child): the property's reservation lines that stay between two dates
    /// (ReservationList [0]); opening one opens its order (the main window's btEdtReservation). The main window marks its activation as a false alarm.
    /// The order of the line selected is cancelled (btCancelReservation) or, among the cancelled ones (chkCancelled), revived (btRevivedReservation).
    /// </summary>
    public class frmReservations : Form
    {
        private CSettings _Settings;
        private DateTimePicker dtpStart = new DateTimePicker();
        private DateTimePicker dtpEnd = new DateTimePicker();
        private DataGridView gvReservations = new DataGridView();
        private Button btOpen = new Button();
        private Button btCancel = new Button();
        private Button btRevive = new Button();
        private CheckBox chkCancelled = new CheckBox();

        public frmReservations(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "frmReservations";
            Text = _Settings.mdb.Translate("Calendar", _Settings.Token.eLang);
            dtpStart.Format = dtpEnd.Format = DateTimePickerFormat.Short;
            dtpStart.Value = dt.Now().Date;
            dtpEnd.Value = dtpStart.Value.AddMonths(1);
            btOpen.Name = "btOpen";
            btOpen.Text = _Settings.mdb.Translate("Open", _Settings.Token.eLang);
            btOpen.Click += delegate { OpenOrder(); };
            btCancel.Name = "btCancel";
            btCancel.Text = _Settings.mdb.Translate("Cancel", _Settings.Token.eLang);
            btCancel.Click += delegate { OpenOrder("btCancelReservation"); RefreshDisplay(); };
            btRevive.Name = "btRevive";
            btRevive.Text = _Settings.mdb.Translate("Revive", _Settings.Token.eLang);
            btRevive.Click += delegate { OpenOrder("btRevivedReservation"); RefreshDisplay(); };
            chkCancelled.Name = "chkCancelled";
            chkCancelled.Text = _Settings.mdb.Translate("Cancelled", _Settings.Token.eLang);
            chkCancelled.CheckedChanged += delegate { RefreshDisplay(); };
            gvReservations.Name = "gvReservations";
            gvReservations.ReadOnly = true;
            gvReservations.AllowUserToAddRows = false;
            gvReservations.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            gvReservations.Dock = DockStyle.Fill;
            gvReservations.CellDoubleClick += delegate { OpenOrder(); };
            FlowLayoutPanel pnlTop = new FlowLayoutPanel();
            pnlTop.Dock = DockStyle.Top;
            pnlTop.AutoSize = true;
            pnlTop.Controls.AddRange(new Control[] { dtpStart, dtpEnd, btOpen, btCancel, chkCancelled, btRevive });
            Controls.Add(gvReservations);
            Controls.Add(pnlTop);
            RefreshDisplay();
            dtpStart.ValueChanged += delegate { RefreshDisplay(); };
            dtpEnd.ValueChanged += delegate { RefreshDisplay(); };
        }

        public bool bFalseAlarm;

        /// <summary>Reads the reservation lines between the two dates again (a replication brought data).</summary>
        public void RefreshDisplay()
        {
            try
            {
                string sQuery = _Settings.mdb.SQLQuery("ReservationList").Split(Convert.ToChar("~"))[0];
                sQuery = sQuery.Replace("@bHeadOffice", _Settings.Token.bHeadOffice ? "1" : "0");
                sQuery = sQuery.Replace("@iItemId", _Settings.Token.iItemId.ToString());
                sQuery = sQuery.Replace("@dtStart", dtpStart.Value.ToString("yyyy-MM-dd"));
                sQuery = sQuery.Replace("@dtEnd", dtpEnd.Value.ToString("yyyy-MM-dd"));
                if (chkCancelled.Checked) sQuery = sQuery.Replace("R.iStatus = 1 AND O.iStatus = 1", "O.iStatus = 0");
                gvReservations.DataSource = _Settings.mdb.ds(sQuery).Tables[0];
            }
            catch (Exception ex)
            {
                CLogger.LogErr("frmReservations.RefreshDisplay", ex);
            }
        }

        /// <summary>The order of the line selected opens on the main window (btEdtReservation: iItemId;iOrderId;iLineType), or is cancelled or revived there (sDesc).</summary>
        public void OpenOrder(string sDesc = "btEdtReservation")
        {
            if (gvReservations.CurrentRow == null) return;
            DataRow dr = ((DataRowView)gvReservations.CurrentRow.DataBoundItem).Row;
            _Settings.Token.GeneralEvent.RaiseEvent(sDesc, dr["iItemId"].ToString() + ";" + dr["iOrderId"].ToString() + ";" + dr["iLineType"].ToString());
        }
    }
}
