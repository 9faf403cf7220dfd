/*
 * A dialog that chooses what the rooming list covers: every room, the occupied rooms, or one
 * reservation whose number is typed into the numeric box. The caller may set dtDate, iFilter and
 * iFilterOrderId before showing it and reads them back after OK. The title is built on Load, so a
 * dtDate assigned after construction still appears in it. Labels follow the token's language, and
 * Hebrew lays the dialog out right to left.
 */
using System;
using System.Windows.Forms;

namespace MidaLia.Forms
{
    /// <summary>
    /// What the rooms board prints as the day's rooming list (CalendarRooms, btPrint): every room (iFilter 0),
    /// the occupied rooms (1), or one reservation's rooms (2, iFilterOrderId).
    /// </summary>
    public class RoomingListPringDlg : Form
    {
        CSettings _Settings;
        public DateTime dtDate;
        RadioButton rbAll = new RadioButton();
        RadioButton rbOccupied = new RadioButton();
        RadioButton rbOrder = new RadioButton();
        NumericUpDown numOrderId = new NumericUpDown();
        Button btOK = new Button();
        Button btCancel = new Button();

        public RoomingListPringDlg(CSettings a_Settings)
        {
            _Settings = a_Settings;
            dtDate = DateTime.Now.Date;
            EZdb.CMdb mdb = _Settings.mdb;
            EZCommon.eLang_t eLang = _Settings.Token.eLang;
            rbAll.Text = mdb.Translate("All", eLang);
            rbAll.Checked = true;
            rbOccupied.Text = mdb.Translate("Occupied", eLang);
            rbOrder.Text = mdb.Translate("reservationNo", eLang);
            // With the maximum raised to int.MaxValue, any reservation number fits, and the int
            // cast in iFilterOrderId cannot overflow.
            numOrderId.Maximum = int.MaxValue;
            btOK.Text = mdb.Translate("OK", eLang);
            btOK.DialogResult = DialogResult.OK;
            btCancel.Text = mdb.Translate("Cancel", eLang);
            btCancel.DialogResult = DialogResult.Cancel;
            FlowLayoutPanel pnl = new FlowLayoutPanel();
            pnl.Dock = DockStyle.Fill;
            pnl.FlowDirection = FlowDirection.TopDown;
            pnl.Controls.AddRange(new Control[] { rbAll, rbOccupied, rbOrder, numOrderId, btOK, btCancel });
            Controls.Add(pnl);
            AcceptButton = btOK;
            CancelButton = btCancel;
            StartPosition = FormStartPosition.CenterParent;
            RightToLeft = eLang == EZCommon.eLang_t.hebrew ? RightToLeft.Yes : RightToLeft.No;
            Load += delegate { Text = mdb.Translate("RoomingList", eLang) + " " + dtDate.ToShortDateString(); };
        }

        public int iFilter
        {
            // The radio buttons share one panel, so at most one of them is checked at a time.
            get { return rbOrder.Checked ? 2 : rbOccupied.Checked ? 1 : 0; }
            // A value outside 0 to 2 unchecks all three buttons, and the getter then returns 0.
            set { rbAll.Checked = value == 0; rbOccupied.Checked = value == 1; rbOrder.Checked = value == 2; }
        }

        public int iFilterOrderId
        {
            get { return (int)numOrderId.Value; }
            // NumericUpDown throws ArgumentOutOfRangeException for a value below its Minimum of 0.
            set { numOrderId.Value = value; }
        }
    }
}
