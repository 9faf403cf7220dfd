/*
 * Lets the user pick one of three languages, preselecting the token's current language or English
 * when it is not listed. OK, Enter or a double-click on the list stores the chosen language's
 * numeric value as the param iLang and sets DialogResult to OK. The eLang property maps list
 * positions to _aLangs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EZCommon;

namespace MidaLia
{
    /// <summary>The choice of the program's language (the first run, Program.Main; Form1's logo): eLang, kept as the param iLang on OK.</summary>
    public class Language_Select : Form
    {
        private CSettings _Settings;
        private ListBox lstLang = new ListBox();
        private Button btOK = new Button();
        /// <summary>
        /// Kept in the same order as the list items, index for index, since positions translate
        /// directly.
        /// </summary>
        private static readonly eLang_t[] _aLangs = { eLang_t.Heb, eLang_t.English, eLang_t.Russian };

        public Language_Select(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "Language_Select";
            Text = "MidaLia";
            ClientSize = new Size(220, 130);
            StartPosition = FormStartPosition.CenterScreen;
            lstLang.Name = "lstLang";
            lstLang.SetBounds(5, 5, 210, 85);
            lstLang.Items.AddRange(new object[] { "עברית", "English", "Русский" });
            // Index 1 is English, the fallback for a language not in the list.
            lstLang.SelectedIndex = Array.IndexOf(_aLangs, _Settings.Token.eLang) < 0 ? 1 : Array.IndexOf(_aLangs, _Settings.Token.eLang);
            lstLang.DoubleClick += btOK_Click;
            btOK.Name = "btOK";
            btOK.Text = "OK";
            btOK.SetBounds(140, 98, 75, 25);
            btOK.Click += btOK_Click;
            Controls.AddRange(new Control[] { lstLang, btOK });
            AcceptButton = btOK;
        }

        public eLang_t eLang
        {
            get { return lstLang.SelectedIndex < 0 ? eLang_t.English : _aLangs[lstLang.SelectedIndex]; }
            // An unlisted value gives -1, clearing the selection, so the getter then reads
            // English.
            set { lstLang.SelectedIndex = Array.IndexOf(_aLangs, value); }
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            try
            {
                _Settings.mdb.SetParam("iLang", ((int)eLang).ToString());
            }
            catch (Exception ex)
            {
                EZMisc.CLogger.LogErr("Language_Select.btOK_Click", ex);
            }
            // Reached even when storing fails, after only logging it.
            DialogResult = DialogResult.OK;
        }
    }
}
