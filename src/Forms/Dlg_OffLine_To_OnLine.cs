using System;
using System.Drawing;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace MidaLia.Forms
{
    /// <summary>
    /// Going back on line: shows since when the station worked off line (the dtForceOffLine parameter) and lets
    /// the user correct it; OK gives it in dtForceOffLine, from which the local changes are sent.
    /// </summary>
    public class Dlg_OffLine_To_OnLine : Form
    {
        public DateTime dtForceOffLine;

        private CInfoToken _Token;
        private CMdb _mdb;
        private DateTimePicker dtpForceOffLine = new DateTimePicker();
        private Button btOK = new Button();

        public Dlg_OffLine_To_OnLine(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            dtForceOffLine = _mdb.GetdtParam("dtForceOffLine");
            Text = _Token.Dictionary.Translate("OnLine");
            ClientSize = new Size(260, 70);
            dtpForceOffLine.Name = "dtpForceOffLine";
            dtpForceOffLine.Format = DateTimePickerFormat.Custom;
            dtpForceOffLine.CustomFormat = "dd/MM/yyyy HH:mm";
            if (dtForceOffLine >= dtpForceOffLine.MinDate && dtForceOffLine <= dtpForceOffLine.MaxDate)
                dtpForceOffLine.Value = dtForceOffLine;
            dtpForceOffLine.SetBounds(5, 5, 250, 24);
            btOK.Name = "btOK";
            btOK.Text = _Token.Dictionary.Translate("OK");
            btOK.SetBounds(5, 35, 100, 28);
            btOK.Click += delegate
            {
                dtForceOffLine = dtpForceOffLine.Value;
                DialogResult = DialogResult.OK;
            };
            Controls.AddRange(new Control[] { dtpForceOffLine, btOK });
        }
    }
}
