/*
 * Builds a window with the property's name in large bold type and a check box. The check box is
 * read from the bShowOpeningPage param and written back to it on every change, so there is no OK
 * step.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EZdb;

namespace MidaLia
{
    /// <summary>The opening page of the main window (Form1, when the param bShowOpeningPage is on): the property's name, and the choice to show it at start.</summary>
    public class frmOpeningPage : Form
    {
        private CSettings _Settings;
        private CMdb _mdb;
        private Label lblItemName = new Label();
        private CheckBox chkShowAtStart = new CheckBox();

        public frmOpeningPage(CSettings a_Settings, CMdb a_mdb)
        {
            _Settings = a_Settings;
            _mdb = a_mdb;
            Name = "frmOpeningPage";
            Text = "MidaLia";
            lblItemName.Name = "lblItemName";
            lblItemName.SetBounds(10, 10, 500, 40);
            lblItemName.Font = new Font(lblItemName.Font.FontFamily, 18f, FontStyle.Bold);
            // If the name cannot be read, the error is logged and the label stays empty, and the
            // window still opens.
            try
            {
                lblItemName.Text = _mdb.ItemName(_Settings.Token.iItemId);
            }
            catch (Exception ex)
            {
                EZMisc.CLogger.LogErr("frmOpeningPage", ex);
            }
            chkShowAtStart.Name = "chkShowAtStart";
            chkShowAtStart.Text = _mdb.Translate("ShowAtStart", _Settings.Token.eLang);
            chkShowAtStart.SetBounds(10, 60, 300, 22);
            string sShow = _mdb.GetParam("bShowOpeningPage");
            // The box is checked unless the param holds exactly "False", the text of
            // false.ToString(). A missing param, "True" or any other text leaves it checked.
            chkShowAtStart.Checked = sShow == null || sShow != false.ToString();
            // Saves "True" or "False", the form that the check above reads back.
            chkShowAtStart.CheckedChanged += delegate { _mdb.SetParam("bShowOpeningPage", chkShowAtStart.Checked.ToString()); };
            Controls.AddRange(new Control[] { lblItemName, chkShowAtStart });
        }
    }
}
