/*
 * Three actions on the property's coupons share this dialog: selling from a series, deleting a
 * sold coupon, and changing a sold coupon's number or end date. Selling builds a CCouponHeaderLine
 * and calls InsUpd with the chosen client and 1. Deleting and changing look up the sold coupon by
 * txtCouponNo and raise a named GeneralEvent with semicolon-separated text, so the work is done by
 * whatever handles those events. SetQty keeps the quantity box capped by the selected series' free
 * count.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using EZdb;
using EZMisc;
using EZMiscForms;
using MidaLia;

namespace EZResMgr.Forms
{
    /// <summary>
    /// The screen of the sale of coupons of a series to a client: CCouponHeaderLine marks the series' first free coupons
    /// (CouponLines, iStatus 0) sold (1) to the client; no more can be sold than the series has free.
    /// </summary>
    public class Coupons_SaleSeries : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        private ComboBox cbSeries = new ComboBox();
        private ComboBox cbClient = new ComboBox();
        private NumericUpDown nudQty = new NumericUpDown();
        private Button btSale = new Button();
        private TextBox txtCouponNo = new TextBox();
        private Button btDelCoupon = new Button();
        private TextBox txtNewCouponNo = new TextBox();
        private DateTimePicker dtpValidEnd = new DateTimePicker();
        private Button btUpdCoupon = new Button();

        public Coupons_SaleSeries(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Name = "Coupons_SaleSeries";
            Text = _Token.Dictionary.Translate("Coupons_SaleSeries");
            ClientSize = new Size(300, 255);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            cbSeries.Name = "cbSeries";
            cbSeries.DropDownStyle = cbClient.DropDownStyle = ComboBoxStyle.DropDownList;
            cbSeries.DisplayMember = "sDesc";
            cbSeries.ValueMember = "iSeriesId";
            // Hooked before DataSource is set, so binding the series can already call SetQty; the
            // constructor calls SetQty again once all controls are added.
            cbSeries.SelectedIndexChanged += delegate { SetQty(); };
            cbSeries.DataSource = tblSeries();
            cbSeries.SetBounds(10, 10, 280, 24);
            cbClient.Name = "cbClient";
            cbClient.DisplayMember = "sFullName";
            cbClient.ValueMember = "iClientId";
            // Clients are read for the parent item, while the series come from the token's own
            // item in tblSeries.
            cbClient.DataSource = _mdb.ds("SELECT iClientId, sFullName FROM Clients WHERE iItemId = " + _Token.iParentItemId.ToString() + " ORDER BY sFullName").Tables[0];
            cbClient.SetBounds(10, 45, 280, 24);
            nudQty.Name = "nudQty";
            nudQty.SetBounds(10, 80, 130, 24);
            btSale.Name = "btSale";
            btSale.Text = Text;
            btSale.SetBounds(10, 115, 130, 28);
            btSale.Click += delegate { Sale(); };
            // a coupon sold, by its number, deleted (DelCouponLine: iItemId;iCouponInternalKey)
            txtCouponNo.Name = "txtCouponNo";
            txtCouponNo.SetBounds(10, 152, 130, 24);
            btDelCoupon.Name = "btDelCoupon";
            btDelCoupon.Text = _Token.Dictionary.Translate("Delete");
            btDelCoupon.SetBounds(160, 150, 130, 28);
            btDelCoupon.Click += delegate
            {
                // Nothing is raised where no sold coupon has that number and the key is 0.
                int iCouponInternalKey = iSoldCouponKey();
                if (iCouponInternalKey > 0)
                    _Token.GeneralEvent.RaiseEvent("DelCouponLine", _Token.iItemId.ToString() + ";" + iCouponInternalKey.ToString());
            };
            // its number (none: kept) and its end date (unchecked: kept) changed (UpdDelCouponLine: iItemId;iCouponInternalKey;sCouponNo;dtValidEnd)
            txtNewCouponNo.Name = "txtNewCouponNo";
            txtNewCouponNo.SetBounds(10, 187, 130, 24);
            dtpValidEnd.Name = "dtpValidEnd";
            dtpValidEnd.Format = DateTimePickerFormat.Short;
            dtpValidEnd.ShowCheckBox = true;
            dtpValidEnd.Checked = false;
            dtpValidEnd.SetBounds(160, 187, 130, 24);
            btUpdCoupon.Name = "btUpdCoupon";
            btUpdCoupon.Text = _Token.Dictionary.Translate("Update");
            btUpdCoupon.SetBounds(160, 220, 130, 28);
            btUpdCoupon.Click += delegate
            {
                int iCouponInternalKey = iSoldCouponKey();
                // Sends the new number where one is typed, else the current number from
                // txtCouponNo.
                string sCouponNo = txtNewCouponNo.Text.Trim().Length > 0 ? txtNewCouponNo.Text.Trim() : txtCouponNo.Text.Trim();
                // For item 5, key 1234, number A100 and an unchecked date, the text sent is
                // "5;1234;A100;", with an empty last field.
                if (iCouponInternalKey > 0)
                    _Token.GeneralEvent.RaiseEvent("UpdDelCouponLine", _Token.iItemId.ToString() + ";" + iCouponInternalKey.ToString() + ";" + sCouponNo + ";" +
                        (dtpValidEnd.Checked ? dtpValidEnd.Value.ToString("yyyy-MM-dd") : ""));
            };
            Controls.AddRange(new Control[] { cbSeries, cbClient, nudQty, btSale, txtCouponNo, btDelCoupon, txtNewCouponNo, dtpValidEnd, btUpdCoupon });
            // Sets the cap for whichever series is selected once binding is done.
            SetQty();
        }

        /// <summary>The sold coupon (CouponLines, iStatus 1) whose number is in txtCouponNo: its key, 0 where none.</summary>
        private int iSoldCouponKey()
        {
            // The typed number is trimmed and its single quotes doubled before it goes into the
            // SQL text.
            return _mdb.ExecuteIntScalar("SELECT iCouponInternalKey FROM CouponLines WHERE iItemId = " + _Token.iItemId.ToString() + " AND iStatus = 1 AND sCouponNo = '" +
                txtCouponNo.Text.Trim().Replace("'", "''") + "'");
        }

        /// <summary>The series of the property, each by its number, first coupon and the coupons it has free.</summary>
        private DataTable tblSeries()
        {
            // iFree counts each series' lines with iStatus 0.
            DataTable tbl = _mdb.ds("SELECT H.iSeriesId, H.iCouponId, H.sCouponSerialNoStart, (SELECT count(*) FROM CouponLines L WHERE L.iItemId = H.iItemId AND L.iSeriesId = H.iSeriesId AND L.iStatus = 0) AS iFree" +
                " FROM CouponHeader H WHERE H.iItemId = " + _Token.iItemId.ToString() + " ORDER BY H.iSeriesId").Tables[0];
            // sDesc is an expression column of the series id, the first number (empty where null)
            // and the free count in brackets: series 3 starting at A100 with 20 free shows "3
            // A100  (20)".
            tbl.Columns.Add("sDesc", typeof(string), "Convert(iSeriesId, 'System.String') + '  ' + IsNull(sCouponSerialNoStart, '') + '  (' + Convert(iFree, 'System.String') + ')'");
            return tbl;
        }

        private void SetQty()
        {
            DataRowView dr = cbSeries.SelectedItem as DataRowView;
            // The cap follows the selected series' free count, and is 0 where none is selected.
            nudQty.Maximum = dr == null ? 0 : Convert.ToDecimal(dr["iFree"]);
            // Set after Maximum so it never exceeds it: 1 where coupons are free, 0 where none
            // are, and with 0 Sale does nothing.
            nudQty.Value = Math.Min(1, nudQty.Maximum);
        }

        private void Sale()
        {
            DataRowView dr = cbSeries.SelectedItem as DataRowView;
            // With no series or a zero quantity, nothing is sold and the dialog stays open.
            if (dr == null || nudQty.Value == 0)
                return;
            CCouponHeaderLine Series = new CCouponHeaderLine();
            Series.mdb = _mdb;
            // Only the series, its coupon type, the quantity and the updater are set; InsUpd picks
            // the series' free coupons from these.
            Series.iSeriesId = Convert.ToInt16(dr["iSeriesId"]);
            Series.iCouponId = Convert.ToInt16(dr["iCouponId"]);
            Series.iQty = Convert.ToInt32(nudQty.Value);
            Series.iUpdateBy = _Token.iCurrUserId;
            // With no client selected, 0 is passed as the client; the last argument is 1 here and
            // 0 in Coupons_CreateSeries.
            Series.InsUpd(_Token.iItemId, Convert.ToInt32(cbClient.SelectedValue ?? 0), 1);
            // The dialog closes with OK after the InsUpd call whatever that call returns.
            DialogResult = DialogResult.OK;
        }
    }
}
