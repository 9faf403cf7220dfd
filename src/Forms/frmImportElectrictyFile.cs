using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace MidaLia.Forms
{
    /// <summary>The screen of the import of an electricity file; the caller opens it and reads nothing back.</summary>
    public class frmImportElectrictyFile : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;

        public frmImportElectrictyFile(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Text = _Token.Dictionary.Translate("ImportElectrictyFile");
        }
    }
}
