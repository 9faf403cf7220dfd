/*
 * Lists the given cards as the last four digits plus expiry month and year, in the list's own
 * order. OK stores the chosen list index in Selected and closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EZCommon;
using EZdb;
using EZMisc;
using EZResMgr.MyClasses;

namespace EZResMgr.Forms
{
    /// <summary>Picks one of the order's credit cards; Selected is its index, -1 where none is taken.</summary>
    public class SelectionForm : Form
    {
        /// <summary>
        /// Stays -1 unless OK is pressed; OK with no row selected also stores -1.
        /// </summary>
        public int Selected = -1;

        private ListBox lstCards = new ListBox();
        private Button btOK = new Button();

        public SelectionForm(CInfoToken _Token, CMdb _mdb, CreditCards lstCreditCards)
        {
            ClientSize = new Size(300, 240);
            lstCards.Name = "lstCards";
            lstCards.SetBounds(5, 5, 290, 195);
            foreach (CCard oCard in lstCreditCards)
                lstCards.Items.Add("**** " + (oCard.sCardNo.Length > 4 ? oCard.sCardNo.Substring(oCard.sCardNo.Length - 4) : oCard.sCardNo) + "  " + oCard.iExpMonth.ToString() + "/" + oCard.iExpYear.ToString());
            btOK.Name = "btOK";
            btOK.Text = _Token.Dictionary.Translate("OK");
            btOK.SetBounds(5, 205, 100, 28);
            btOK.Click += delegate { Selected = lstCards.SelectedIndex; DialogResult = DialogResult.OK; };
            Controls.Add(lstCards);
            Controls.Add(btOK);
        }
    }
}
