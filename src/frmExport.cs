using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using EZdb;

namespace MidaLia
{
    /// <summary>
    /// The export to Excel (a CSV file) or XML: the user picks a table and the dates of its rows, and CExport writes them
    /// (ToTxt: a line a row, the fields separated by ';'; ToXML) to the folder that it asks for.
    /// </summary>
    public class frmExport : Form
    {
        // the tables that can be exported, and the date of their rows
        private static readonly string[,] _aTables = { { "Clients", "dtCreated" }, { "Orders", "dtStart" }, { "Reservations", "dtStart" }, { "InvoiceHeader", "dtDate" } };

        private CSettings _Settings;
        private ComboBox cbTable = new ComboBox();
        private DateTimePicker dtpStart = new DateTimePicker();
        private DateTimePicker dtpEnd = new DateTimePicker();
        private RadioButton rbExcel = new RadioButton();
        private RadioButton rbXml = new RadioButton();
        private Button btExport = new Button();

        public frmExport(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Text = _Settings.mdb.Translate("Export", _Settings.Token.eLang);
            ClientSize = new Size(300, 150);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            cbTable.Name = "cbTable";
            cbTable.DropDownStyle = ComboBoxStyle.DropDownList;
            for (int i = 0; i < _aTables.GetLength(0); i++)
                cbTable.Items.Add(_aTables[i, 0]);
            cbTable.SelectedIndex = 0;
            cbTable.SetBounds(10, 10, 280, 24);
            dtpStart.Format = dtpEnd.Format = DateTimePickerFormat.Short;
            dtpStart.Value = new DateTime(EZCommon.dt.Now().Year, 1, 1);
            dtpEnd.Value = EZCommon.dt.Now().Date;
            dtpStart.SetBounds(10, 45, 130, 24);
            dtpEnd.SetBounds(160, 45, 130, 24);
            rbExcel.Text = "Excel";
            rbExcel.Checked = true;
            rbExcel.SetBounds(10, 80, 130, 24);
            rbXml.Text = "XML";
            rbXml.SetBounds(160, 80, 130, 24);
            btExport.Name = "btExport";
            btExport.Text = _Settings.mdb.Translate("Export", _Settings.Token.eLang);
            btExport.SetBounds(10, 115, 130, 28);
            btExport.Click += delegate { Export(); };
            Controls.AddRange(new Control[] { cbTable, dtpStart, dtpEnd, rbExcel, rbXml, btExport });
        }

        /// <summary>The rows of the table picked whose date is in the range, of the station's property.</summary>
        public DataSet dsRows()
        {
            int i = cbTable.SelectedIndex;
            return _Settings.mdb.ds("SELECT * FROM " + _aTables[i, 0] + " WHERE iItemId = " + _Settings.Token.iItemId.ToString() +
                " AND " + _aTables[i, 1] + " >= '" + dtpStart.Value.ToString("yyyy-MM-dd") + "' AND " + _aTables[i, 1] + " < '" +
                dtpEnd.Value.AddDays(1).ToString("yyyy-MM-dd") + "'");
        }

        private void Export()
        {
            CExport Exp = new CExport(_Settings);
            string sRptName = cbTable.Text + "_" + dtpStart.Value.ToString("yyyyMMdd") + "_" + dtpEnd.Value.ToString("yyyyMMdd");
            if (rbXml.Checked)
                Exp.ToXML(sRptName, dsRows());
            else
                Exp.ToTxt(sRptName, dsRows());
            DialogResult = DialogResult.OK;
        }
    }
}
