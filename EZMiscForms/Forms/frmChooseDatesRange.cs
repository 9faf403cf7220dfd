using System;
using System.Drawing;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZMiscForms.Forms
{
    /// <summary>
    /// Picks the dates of an export: OK gives dtStart, dtEnd and, where the form was asked for it (bDrive),
    /// sDriveLetter, the folder that the files go to. DlgHeader is the title, sHeader the line above the dates.
    /// </summary>
    public class frmChooseDatesRange : Form
    {
        public DateTime dtStart = DateTime.Today;
        public DateTime dtEnd = DateTime.Today;
        public string sDriveLetter = "";
        public string DlgHeader { get { return Text; } set { Text = value; } }
        public string sHeader { get { return lblHeader.Text; } set { lblHeader.Text = value; } }

        private CInfoToken _Token;
        private CMdb _mdb;
        private Label lblHeader = new Label();
        private DateTimePicker dtpStart = new DateTimePicker();
        private DateTimePicker dtpEnd = new DateTimePicker();
        private TextBox txtDrive = new TextBox();
        private Button btOK = new Button();

        public frmChooseDatesRange(CInfoToken a_Token, bool bDrive, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            ClientSize = new Size(260, 160);
            lblHeader.Name = "lblHeader";
            lblHeader.SetBounds(5, 5, 250, 20);
            dtpStart.Name = "dtpStart";
            dtpStart.Format = DateTimePickerFormat.Short;
            dtpStart.SetBounds(5, 30, 250, 24);
            dtpEnd.Name = "dtpEnd";
            dtpEnd.Format = DateTimePickerFormat.Short;
            dtpEnd.SetBounds(5, 60, 250, 24);
            txtDrive.Name = "txtDrive";
            txtDrive.Text = "C:\\";
            txtDrive.Visible = bDrive;
            txtDrive.SetBounds(5, 90, 250, 24);
            btOK.Name = "btOK";
            btOK.Text = _Token.Dictionary.Translate("OK");
            btOK.SetBounds(5, 125, 100, 28);
            btOK.Click += delegate
            {
                if (dtpEnd.Value.Date < dtpStart.Value.Date)
                    return;
                dtStart = dtpStart.Value.Date;
                dtEnd = dtpEnd.Value.Date;
                if (bDrive)
                {
                    sDriveLetter = txtDrive.Text.Trim();
                    if (sDriveLetter.Length > 0 && !sDriveLetter.EndsWith("\\"))
                        sDriveLetter += "\\";
                }
                DialogResult = DialogResult.OK;
            };
            Controls.AddRange(new Control[] { lblHeader, dtpStart, dtpEnd, txtDrive, btOK });
        }

        protected override void OnLoad(EventArgs e)
        {
            dtpStart.Value = dtStart;
            dtpEnd.Value = dtEnd;
            base.OnLoad(e);
        }
    }
}
