/*
 * Picks a start date and an end date, plus a drive or folder when bDrive is set. The caller sets
 * DlgHeader and sHeader, which the Load handler puts in the title and the label, and may preset
 * dtStart and dtEnd. When the form closes with OK, the drive box text is copied into sDriveLetter.
 * dtStart and dtEnd read the pickers directly and drop the time of day.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZMiscForms.Forms
{
    /// <summary>
    /// Picks a range of dates (dtStart, dtEnd) under a title (DlgHeader) and a header line (sHeader); with bDrive, also the
    /// drive or folder where files go (sDriveLetter). OK gives them back.
    /// </summary>
    public class frmChooseDatesRange : Form
    {
        public string DlgHeader = "";
        public string sHeader = "";
        public string sDriveLetter = "";

        private DateTimePicker dtpStart = new DateTimePicker();
        private DateTimePicker dtpEnd = new DateTimePicker();
        private TextBox tbDrive = new TextBox();
        private Label lbHeader = new Label();
        private Button btOK = new Button();
        private Button btCancel = new Button();

        public frmChooseDatesRange(CInfoToken a_Token, bool bDrive, CMdb a_mdb)
        {
            // The form is 170 high with the drive row and 140 without it. The buttons sit 40 above
            // the bottom either way, at y 130 or 100.
            ClientSize = new Size(300, bDrive ? 170 : 140);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            lbHeader.SetBounds(10, 10, 280, 20);
            dtpStart.Format = dtpEnd.Format = DateTimePickerFormat.Short;
            dtpStart.Name = "dtpStart";
            dtpStart.SetBounds(10, 40, 130, 24);
            dtpEnd.Name = "dtpEnd";
            dtpEnd.SetBounds(160, 40, 130, 24);
            tbDrive.Name = "tbDrive";
            tbDrive.SetBounds(10, 75, 280, 24);
            tbDrive.Visible = bDrive;
            // This is the default text. With bDrive false the box is hidden, but its text is still
            // copied to sDriveLetter on OK, so sDriveLetter becomes C:\.
            tbDrive.Text = "C:\\";
            // The caption is translated only when both the database and the token are given;
            // otherwise it is the English word.
            btOK.Text = a_mdb != null && a_Token != null ? a_mdb.Translate("OK", a_Token.eLang) : "OK";
            btOK.SetBounds(10, ClientSize.Height - 40, 100, 28);
            btOK.DialogResult = DialogResult.OK;
            btCancel.Text = a_mdb != null && a_Token != null ? a_mdb.Translate("Cancel", a_Token.eLang) : "Cancel";
            btCancel.SetBounds(190, ClientSize.Height - 40, 100, 28);
            btCancel.DialogResult = DialogResult.Cancel;
            AcceptButton = btOK;
            CancelButton = btCancel;
            Controls.AddRange(new Control[] { lbHeader, dtpStart, dtpEnd, tbDrive, btOK, btCancel });
            Load += delegate
            {
                Text = DlgHeader;
                lbHeader.Text = sHeader;
            };
            FormClosing += delegate
            {
                // Any result other than OK, including closing the window, leaves sDriveLetter
                // unchanged.
                if (DialogResult == DialogResult.OK)
                    sDriveLetter = tbDrive.Text;
            };
        }

        public DateTime dtStart
        {
            // .Date drops the time of day the picker holds.
            get { return dtpStart.Value.Date; }
            set { dtpStart.Value = value; }
        }

        public DateTime dtEnd
        {
            get { return dtpEnd.Value.Date; }
            set { dtpEnd.Value = value; }
        }
    }
}
