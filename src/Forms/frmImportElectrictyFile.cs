/*
 * Builds a fixed-size dialog in which the user picks an XML file and a kind of import, then hands
 * the path to CImport. Browse only fills txtFile. Import reads txtFile and the position chosen in
 * cbKind, calls the matching CImport method, and closes the dialog when that method returns true.
 * An exception is logged and, like a false return, ends in a translated warning while the dialog
 * stays open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EZdb;
using EZMisc;
using EZMiscForms;

namespace MidaLia.Forms
{
    /// <summary>
    /// The screen of the import of a file (a sheet saved as XML beside its schema, .xsd): the user picks the file and its kind,
    /// and CImport brings its rows into the database.
    /// </summary>
    public class frmImportElectrictyFile : Form
    {
        // the kinds of file that CImport reads, in the order of cbKind
        private static readonly string[] _asKinds = { "ImportXls", "ImportReservations", "Optima", "MiniHotel", "OrdersReservationsClients", "Agents" };

        private CInfoToken _Token;
        private CMdb _mdb;
        private TextBox txtFile = new TextBox();
        private Button btBrowse = new Button();
        private ComboBox cbKind = new ComboBox();
        private Button btImport = new Button();

        public frmImportElectrictyFile(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Name = "frmImportElectrictyFile";
            Text = _Token.Dictionary.Translate("ImportElectrictyFile");
            ClientSize = new Size(300, 115);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            txtFile.Name = "txtFile";
            txtFile.SetBounds(10, 10, 240, 24);
            btBrowse.Name = "btBrowse";
            btBrowse.Text = "...";
            btBrowse.SetBounds(260, 10, 30, 24);
            btBrowse.Click += delegate { Browse(); };
            cbKind.Name = "cbKind";
            cbKind.DropDownStyle = ComboBoxStyle.DropDownList;
            // Items are added in _asKinds order, so an item's index is the case number Import
            // switches on. Changing the order of one without the other would send a file to the
            // wrong importer.
            foreach (string sKind in _asKinds)
                cbKind.Items.Add(_Token.Dictionary.Translate(sKind));
            // Selecting index 0 at start means the drop-down list, which cannot be cleared by
            // typing, always holds a case of the switch.
            cbKind.SelectedIndex = 0;
            cbKind.SetBounds(10, 45, 280, 24);
            btImport.Name = "btImport";
            btImport.Text = _Token.Dictionary.Translate("Import");
            btImport.SetBounds(10, 80, 130, 28);
            btImport.Click += delegate { Import(); };
            Controls.AddRange(new Control[] { txtFile, btBrowse, cbKind, btImport });
        }

        private void Browse()
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                // Only .xml files are offered; picking one copies its full path into txtFile.
                dlg.Filter = "XML|*.xml";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    txtFile.Text = dlg.FileName;
            }
        }

        private void Import()
        {
            CImport Imp = new CImport(_Token, _mdb);
            // The path is trimmed but not checked here, so an empty text is passed on as it is.
            string sFile = txtFile.Text.Trim();
            // bOk stays false when the call throws, so an exception ends in the same warning as a
            // failed import.
            bool bOk = false;
            try
            {
                // Each case is the position of its kind in _asKinds; for example index 2 (Optima)
                // calls ImportReservations_Optima.
                switch (cbKind.SelectedIndex)
                {
                    case 0: bOk = Imp.ImportReservations_FromXls(sFile); break;
                    case 1: bOk = Imp.ImportReservations(sFile); break;
                    case 2: bOk = Imp.ImportReservations_Optima(sFile); break;
                    case 3: bOk = Imp.ImportReservations_From_MiniHotel(sFile); break;
                    case 4: bOk = Imp.ImportReservations_From_Orders_Reservations_Clients_Files(sFile); break;
                    case 5: bOk = Imp.InportAgents(sFile); break;
                }
            }
            catch (Exception ex)
            {
                // The file's path goes into the log text with the exception.
                CLogger.LogErr("frmImportElectrictyFile.Import " + sFile, ex);
            }
            // On success the dialog closes; otherwise it stays open with the path and kind kept
            // for another try.
            if (bOk)
                Close();
            else
                CMsg.Show(_Token, _Token.Dictionary.Translate("ActionFailed"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
