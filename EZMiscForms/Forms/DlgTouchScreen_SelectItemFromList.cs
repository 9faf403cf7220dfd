/*
 * Shows a list at a given screen point and lets the user pick one line, or several when
 * bMultiLineSelection is set. The caller fills sCaption, Lst, bMultiLineSelection and
 * bIsTouchScreen after construction and before showing the form, because the Load handler reads
 * them. Each CListItem of Lst is wrapped in a ListLine, so the list box shows its sText. On OK,
 * the key and text of each selected line are copied into new CListItemPlusDefValue objects in
 * aRetVal, and the form closes with DialogResult.OK. When nothing is selected, OK does nothing.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZMiscForms.Forms
{
    /// <summary>
    /// Picks one line (or several, bMultiLineSelection) of Lst (CListItem lines) at the screen point given.
    /// OK gives the lines taken in aRetVal (CListItemPlusDefValue).
    /// </summary>
    public class DlgTouchScreen_SelectItemFromList : Form
    {
        public string sCaption = "";
        public ArrayList Lst = new ArrayList();
        public bool bMultiLineSelection;
        /// <summary>Big lines for a finger (the default); false: the list as a mouse uses it.</summary>
        public bool bIsTouchScreen = true;
        /// <summary>
        /// Starts as an empty array, so RetVal gives null and Length is 0 when the dialog closes
        /// without OK.
        /// </summary>
        public Array aRetVal = new CListItemPlusDefValue[0];

        /// <summary>The (first) line taken; null where none was.</summary>
        public CListItemPlusDefValue RetVal
        {
            get { return aRetVal.Length > 0 ? (CListItemPlusDefValue)aRetVal.GetValue(0) : null; }
        }

        private CInfoToken _Token;
        private ListBox lstItems = new ListBox();
        private Button btOK = new Button();

        public DlgTouchScreen_SelectItemFromList(CInfoToken a_Token, CMdb a_mdb, int iX, int iY)
        {
            _Token = a_Token;
            StartPosition = FormStartPosition.Manual;
            // Negative coordinates are clamped to 0, so the window never starts left of or above
            // 0; for example, (-20, 300) becomes (0, 300).
            Location = new Point(Math.Max(0, iX), Math.Max(0, iY));
            ClientSize = new Size(260, 240);
            lstItems.Name = "lstItems";
            lstItems.SetBounds(5, 5, 250, 195);
            btOK.Name = "btOK";
            // Falls back to the plain word when there is no token or no dictionary.
            btOK.Text = a_Token != null && a_Token.Dictionary != null ? a_Token.Dictionary.Translate("OK") : "OK";
            btOK.SetBounds(5, 205, 100, 28);
            btOK.Click += btOK_Click;
            Controls.Add(lstItems);
            Controls.Add(btOK);
            Load += delegate
            {
                Text = sCaption;
                lstItems.SelectionMode = bMultiLineSelection ? SelectionMode.MultiExtended : SelectionMode.One;
                if (bIsTouchScreen)
                    lstItems.Font = new Font(lstItems.Font.FontFamily, 14F);
                lstItems.DisplayMember = "sText";
                // Each item of Lst is cast to CListItem, so an item of another type throws here
                // while the form loads.
                foreach (object o in Lst)
                    lstItems.Items.Add(new ListLine((EZCommon.CListItem)o));
            };
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            if (lstItems.SelectedItems.Count == 0)
                return;
            // With SelectionMode.One this array holds one line; with MultiExtended it holds one
            // entry for each selected line.
            CListItemPlusDefValue[] aTaken = new CListItemPlusDefValue[lstItems.SelectedItems.Count];
            for (int i = 0; i < aTaken.Length; i++)
            {
                EZCommon.CListItem oItem = ((ListLine)lstItems.SelectedItems[i]).oItem;
                aTaken[i] = new CListItemPlusDefValue();
                aTaken[i].sKey = oItem.sKey;
                aTaken[i].sText = oItem.sText;
            }
            aRetVal = aTaken;
            DialogResult = DialogResult.OK;
        }

        private class ListLine
        {
            public EZCommon.CListItem oItem;
            public ListLine(EZCommon.CListItem a_oItem) { oItem = a_oItem; }
            /// <summary>
            /// The list box shows this text for the line.
            /// </summary>
            public override string ToString() { return oItem.sText; }
        }
    }
}
