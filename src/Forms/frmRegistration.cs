/*
 * Collects a new property's name, city, phones and fax, a grid of room types with their
 * quantities, and an activities flag. OK rebuilds ItemInfo1 from the controls and closes with
 * DialogResult.OK. The caller then reads ItemInfo1, bRoomsInserted and
 * bNeedOpenActivitiesSettings. Cancel, by button or Esc, leaves ItemInfo1 as the empty object it
 * starts as.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EZResMgr.Windows;

namespace MidaLia.Forms
{
    /// <summary>
    /// The registration of a new property on its first run (Form1): its details and its kinds of room with their
    /// number (ItemInfo1), and whether it runs activities, read back on OK.
    /// </summary>
    public class frmRegistration : Form
    {
        private CSettings _Settings;
        private TextBox txtName = new TextBox();
        private TextBox txtCityName = new TextBox();
        private TextBox txtTel1 = new TextBox();
        private TextBox txtTel2 = new TextBox();
        private TextBox txtFax = new TextBox();
        private DataGridView gvSubItems = new DataGridView();
        private CheckBox chkActivities = new CheckBox();

        public frmRegistration(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "frmRegistration";
            Text = T("Registration");
            ClientSize = new Size(400, 380);
            StartPosition = FormStartPosition.CenterScreen;
            // Rows sit 28 pixels apart. AddRow itself adds each label and box to Controls, which
            // is why the later AddRange leaves the text boxes out.
            AddRow(T("Name"), txtName, 5);
            AddRow(T("City"), txtCityName, 33);
            AddRow(T("Tel1"), txtTel1, 61);
            AddRow(T("Tel2"), txtTel2, 89);
            AddRow(T("Fax"), txtFax, 117);
            gvSubItems.Name = "gvSubItems";
            // The grid's first column holds the room type's name and the second its quantity;
            // btOK_Click reads them by these positions.
            gvSubItems.SetBounds(5, 147, 390, 165);
            gvSubItems.Columns.Add("sName", T("RoomType"));
            gvSubItems.Columns.Add("iQty", T("Qty"));
            chkActivities.Name = "chkActivities";
            chkActivities.Text = T("Activities");
            chkActivities.SetBounds(5, 318, 300, 22);
            Button btOK = new Button(), btCancel = new Button();
            btOK.Text = T("OK"); btOK.SetBounds(240, 348, 75, 25);
            btOK.Click += btOK_Click;
            btCancel.Text = T("Cancel"); btCancel.DialogResult = DialogResult.Cancel; btCancel.SetBounds(320, 348, 75, 25);
            Controls.AddRange(new Control[] { gvSubItems, chkActivities, btOK, btCancel });
            // Esc acts as the Cancel button and closes the dialog with DialogResult.Cancel.
            CancelButton = btCancel;
        }

        /// <summary>
        /// Translates a key into the token's language through the database's dictionary.
        /// </summary>
        private string T(string sKey)
        {
            return _Settings.mdb.Translate(sKey, _Settings.Token.eLang);
        }

        /// <summary>
        /// The label sits 3 pixels lower than its box so their text lines up. Labels take x 5 to
        /// 105, and boxes start at 110.
        /// </summary>
        private void AddRow(string sLabel, TextBox txt, int iTop)
        {
            Label lbl = new Label();
            lbl.Text = sLabel;
            lbl.SetBounds(5, iTop + 3, 100, 20);
            txt.SetBounds(110, iTop, 285, 22);
            Controls.AddRange(new Control[] { lbl, txt });
        }

        public ItemInfo ItemInfo1 = new ItemInfo();
        /// <summary>
        /// True only after OK kept at least one valid room row.
        /// </summary>
        public bool bRoomsInserted { get { return ItemInfo1.SubItemsList.Count > 0; } }
        /// <summary>
        /// Read live from the checkbox, so it reflects its state when the caller asks.
        /// </summary>
        public bool bNeedOpenActivitiesSettings { get { return chkActivities.Checked; } }

        private void btOK_Click(object sender, EventArgs e)
        {
            // The name is required: if it is blank, focus moves to it and the dialog stays open.
            if (txtName.Text.Trim().Length == 0)
            {
                txtName.Focus();
                return;
            }
            // A new ItemInfo is built on each OK, so no room rows from an earlier pass stay in
            // SubItemsList.
            ItemInfo1 = new ItemInfo();
            ItemInfo1.sName = txtName.Text.Trim();
            ItemInfo1.sCityName = txtCityName.Text.Trim();
            ItemInfo1.sTel1 = txtTel1.Text.Trim();
            ItemInfo1.sTel2 = txtTel2.Text.Trim();
            ItemInfo1.sFax = txtFax.Text.Trim();
            foreach (DataGridViewRow row in gvSubItems.Rows)
            {
                string sName = Convert.ToString(row.Cells[0].Value).Trim();
                int iQty = 0;
                // Text that is not a whole number leaves iQty at 0.
                int.TryParse(Convert.ToString(row.Cells[1].Value), out iQty);
                // A row is skipped when it is the grid's empty new row, has a blank name, or has a
                // quantity of 0 or less. For example ("Double", "3") is kept, and ("Suite", "x")
                // is dropped because "x" gives 0.
                if (row.IsNewRow || sName.Length == 0 || iQty <= 0) continue;
                SubItemInfo oSubItem = new SubItemInfo();
                oSubItem.sName = sName;
                oSubItem.iQty = iQty;
                ItemInfo1.SubItemsList.Add(oSubItem);
            }
            // Setting DialogResult closes the modal dialog with OK.
            DialogResult = DialogResult.OK;
        }
    }
}
