using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using EZMiscForms;

namespace MidaLia
{
    /// <summary>
    /// The screen that merges two clients of the property: the client removed (cbFrom) passes its orders, reservations and
    /// invoices to the client kept (cbTo) and its card is deleted, as the replication merges a client (CReplByLocal2.UpdNewKey_ClientId).
    /// </summary>
    public class MergeClients : Form
    {
        private CSettings _Settings;
        private ComboBox cbFrom = new ComboBox();
        private ComboBox cbTo = new ComboBox();
        private Button btMerge = new Button();

        public MergeClients(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "MergeClients";
            Text = _Settings.mdb.Translate("MergeClients", _Settings.Token.eLang);
            ClientSize = new Size(300, 115);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            cbFrom.Name = "cbFrom";
            cbTo.Name = "cbTo";
            cbFrom.SetBounds(10, 10, 280, 24);
            cbTo.SetBounds(10, 45, 280, 24);
            foreach (ComboBox cb in new ComboBox[] { cbFrom, cbTo })
            {
                cb.DropDownStyle = ComboBoxStyle.DropDownList;
                cb.DisplayMember = "sDesc";
                cb.ValueMember = "iClientId";
                cb.DataSource = tblClients();
            }
            btMerge.Name = "btMerge";
            btMerge.Text = Text;
            btMerge.SetBounds(10, 80, 130, 28);
            btMerge.Click += delegate { Merge(); };
            Controls.AddRange(new Control[] { cbFrom, cbTo, btMerge });
        }

        /// <summary>The clients of the property (kept by its parent), each by its name, phone and number.</summary>
        private DataTable tblClients()
        {
            DataTable tbl = _Settings.mdb.ds("SELECT iClientId, sFullName, sTel1 FROM Clients WHERE iItemId = " + _Settings.Token.iParentItemId.ToString() + " ORDER BY sFullName, iClientId").Tables[0];
            tbl.Columns.Add("sDesc", typeof(string), "IsNull(sFullName, '') + '  ' + IsNull(sTel1, '') + '  (' + Convert(iClientId, 'System.String') + ')'");
            return tbl;
        }

        private void Merge()
        {
            if (cbFrom.SelectedValue == null || cbTo.SelectedValue == null)
                return;
            CReplByLocal2 Repl = new CReplByLocal2(_Settings.Token, _Settings.mdb, EZCommon.dt.Now());
            if (Repl.UpdNewKey_ClientId(_Settings.Token.iItemId, Convert.ToInt32(cbFrom.SelectedValue), Convert.ToInt32(cbTo.SelectedValue)))
                DialogResult = DialogResult.OK;
            else
                CMsg.Show(_Settings.Token, _Settings.mdb.Translate("ActionFailed", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
