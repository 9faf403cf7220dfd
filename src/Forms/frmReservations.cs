using System;
using System.Data;
using System.Windows.Forms;
using EZCommon;
using EZMisc;

namespace MidaLia
{
    /// <summary>
    /// The reservations screen of the main window (an MDI child): the property's reservation lines that stay between two dates
    /// (ReservationList [0]; the cancelled ones where chkCancelled is checked); opening one opens its order (the main window's btEdtReservation), and its order
    /// is cancelled, revived or its reservation form shown (with what is paid) through the main window's own paths. The main window marks its activation as a false alarm.
    /// </summary>
    public class frmReservations : Form
    {
        private CSettings _Settings;
        private DateTimePicker dtpStart = new DateTimePicker();
        private DateTimePicker dtpEnd = new DateTimePicker();
        private DataGridView gvReservations = new DataGridView();
        private Button btOpen = new Button();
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
            chkCancelled.Name = "chkCancelled";
            chkCancelled.Text = _Settings.mdb.Translate("Cancelled", _Settings.Token.eLang);
            gvReservations.Name = "gvReservations";
            gvReservations.ReadOnly = true;
            gvReservations.AllowUserToAddRows = false;
            gvReservations.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            gvReservations.Dock = DockStyle.Fill;
            gvReservations.CellDoubleClick += delegate { OpenOrder(); };
            FlowLayoutPanel pnlTop = new FlowLayoutPanel();
            pnlTop.Dock = DockStyle.Top;
            pnlTop.AutoSize = true;
            pnlTop.Controls.AddRange(new Control[] { dtpStart, dtpEnd, chkCancelled, btOpen });
            string[,] asActions = { { "btCancelReservation", "Cancel" }, { "btRevivedReservation", "Revive" }, { "btShowReservationForm_WithShowPaid", "ReservationForm" } };
            for (int i = 0; i < asActions.GetLength(0); i++)
            {
                Button bt = new Button();
                bt.Name = asActions[i, 0];
                bt.Text = _Settings.mdb.Translate(asActions[i, 1], _Settings.Token.eLang);
                bt.Click += delegate { OnOrder(bt.Name); };
                pnlTop.Controls.Add(bt);
            }
            Controls.Add(gvReservations);
            Controls.Add(pnlTop);
            RefreshDisplay();
            dtpStart.ValueChanged += delegate { RefreshDisplay(); };
            dtpEnd.ValueChanged += delegate { RefreshDisplay(); };
            chkCancelled.CheckedChanged += delegate { RefreshDisplay(); };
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
                sQuery = sQuery.Replace("@iStatus", chkCancelled.Checked ? "0" : "1");
                gvReservations.DataSource = _Settings.mdb.ds(sQuery).Tables[0];
            }
            catch (Exception ex)
            {
                CLogger.LogErr("frmReservations.RefreshDisplay", ex);
            }
        }

        /// <summary>The order of the line selected opens on the main window (btEdtReservation: iItemId;iOrderId;iLineType).</summary>
        public void OpenOrder()
        {
            OnOrder("btEdtReservation");
        }

        /// <summary>The main window does sDesc (btEdtReservation, btCancelReservation, ...: iItemId;iOrderId;iLineType) to the order of the line selected; the lines are read again.</summary>
        public void OnOrder(string sDesc)
        {
            if (gvReservations.CurrentRow == null) return;
            DataRow dr = ((DataRowView)gvReservations.CurrentRow.DataBoundItem).Row;
            _Settings.Token.GeneralEvent.RaiseEvent(sDesc, dr["iItemId"].ToString() + ";" + dr["iOrderId"].ToString() + ";" + dr["iLineType"].ToString());
            RefreshDisplay();
        }
    }
}
