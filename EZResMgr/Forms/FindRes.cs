using System;
using System.Drawing;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>
    /// Finds a reservation (or an invoice): the user picks what to find by and types it. OK gives the text in sRetVal, its
    /// number in iRetVal (0 where it is not one) and what it is in iFindByEntity: 0 the number (sText), 1 the client, 7 the
    /// coupon (sText2), 8 the price, 9 the agent's order number. The b... fields offer the choices besides the number.
    /// </summary>
    public class FindRes : Form
    {
        public bool bShowByClient = false;
        public bool bShowByPrice = false;
        public bool bShowFindByCoupon = false;
        public bool bShowFindByForignOrder = false;
        public string sText = "";
        public string sText2 = "";
        public short iFindByEntity = 0;
        public string sRetVal = "";
        public int iRetVal = 0;

        private CInfoToken _Token;
        private CMdb _mdb;
        private ComboBox cmbFindBy = new ComboBox();
        private TextBox txtFind = new TextBox();
        private Button btOK = new Button();

        public FindRes(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Text = _Token.Dictionary.Translate("FindReservation");
            ClientSize = new Size(260, 100);
            cmbFindBy.Name = "cmbFindBy";
            cmbFindBy.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbFindBy.SetBounds(5, 5, 250, 24);
            txtFind.Name = "txtFind";
            txtFind.SetBounds(5, 35, 250, 24);
            btOK.Name = "btOK";
            btOK.Text = _Token.Dictionary.Translate("OK");
            btOK.SetBounds(5, 65, 100, 28);
            btOK.Click += delegate
            {
                sRetVal = txtFind.Text.Trim();
                // Empty text keeps the dialog open.
                if (sRetVal.Length == 0)
                    return;
                // A text that is not a whole number leaves iRetVal 0, while sRetVal still holds
                // it.
                int.TryParse(sRetVal, out iRetVal);
                iFindByEntity = ((CFindBy)cmbFindBy.SelectedItem).iKey;
                DialogResult = DialogResult.OK;
            };
            // Enter runs OK.
            AcceptButton = btOK;
            Controls.AddRange(new Control[] { cmbFindBy, txtFind, btOK });
        }

        /// <summary>
        /// Choices are built at load, so the flags and texts the caller sets after construction
        /// count.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // The number choice is always first, and sText, when given, renames it.
            cmbFindBy.Items.Add(new CFindBy(0, sText.Length > 0 ? sText : _Token.Dictionary.Translate("OrderId")));
            if (bShowByClient)
                cmbFindBy.Items.Add(new CFindBy(1, _Token.Dictionary.Translate("Client")));
            // Keys 2 to 6 are not used here. Callers read iFindByEntity by these numbers.
            if (bShowFindByCoupon)
                cmbFindBy.Items.Add(new CFindBy(7, sText2.Length > 0 ? sText2 : _Token.Dictionary.Translate("Coupon")));
            if (bShowByPrice)
                cmbFindBy.Items.Add(new CFindBy(8, _Token.Dictionary.Translate("Price")));
            if (bShowFindByForignOrder)
                cmbFindBy.Items.Add(new CFindBy(9, _Token.Dictionary.Translate("AgentOrderId")));
            // The number choice is the default, so SelectedItem is never null on OK.
            cmbFindBy.SelectedIndex = 0;
            base.OnLoad(e);
        }

        /// <summary>A choice of the list: what to find by, and its text.</summary>
        private class CFindBy
        {
            public short iKey;
            public string sText;

            public CFindBy(short a_iKey, string a_sText)
            {
                iKey = a_iKey;
                sText = a_sText;
            }

            /// <summary>
            /// The combo box shows an item by ToString.
            /// </summary>
            public override string ToString()
            {
                return sText;
            }
        }
    }
}
