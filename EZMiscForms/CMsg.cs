using System.Windows.Forms;
using EZMisc;

namespace EZMiscForms
{
    /// <summary>The program's message box, right to left where the station's language is.</summary>
    public static class CMsg
    {
        public static DialogResult Show(CInfoToken Token, string sMsg, MessageBoxButtons eButtons, MessageBoxIcon eIcon)
        {
            MessageBoxOptions eOptions = Token.eLang == EZCommon.eLang_t.Heb ? MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading : 0;
            return MessageBox.Show(sMsg, "MidaLia", eButtons, eIcon, MessageBoxDefaultButton.Button1, eOptions);
        }
    }
}
