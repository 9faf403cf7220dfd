/*
 * Collects a new coupon series' settings and hands them to CCouponHeaderLine, whose InsUpd writes
 * it. Coupon types are read for the parent item (iParentItemId), while the series is saved under
 * the token's own iItemId. The dialog closes with OK only where InsUpd returns more than 0;
 * otherwise it shows the ActionFailed message and stays open for another try.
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
    /// The screen of a new series of coupons of the property: its coupon type, first number, quantity, value and validity;
    /// CCouponHeaderLine makes the series (CouponHeader) and its numbered coupons (CouponLines), free to be sold.
    /// </summary>
    public class Coupons_CreateSeries : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        private ComboBox cbCouponType = new ComboBox();
        private TextBox txtSerialNoStart = new TextBox();
        private NumericUpDown nudQty = new NumericUpDown();
        private NumericUpDown nudValue = new NumericUpDown();
        private DateTimePicker dtpValidStart = new DateTimePicker();
        private DateTimePicker dtpValidEnd = new DateTimePicker();
        private Button btCreate = new Button();

        public Coupons_CreateSeries(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Name = "Coupons_CreateSeries";
            Text = _Token.Dictionary.Translate("Coupons_CreateSeries");
            ClientSize = new Size(300, 185);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            cbCouponType.Name = "cbCouponType";
            cbCouponType.DropDownStyle = ComboBoxStyle.DropDownList;
            cbCouponType.DisplayMember = "sDesc";
            cbCouponType.ValueMember = "iCouponId";
            // The combo shows each type's sDesc and yields its iCouponId as the selected value,
            // sorted by description.
            cbCouponType.DataSource = _mdb.ds("SELECT iCouponId, sDesc FROM CouponTypes WHERE iItemId = " + _Token.iParentItemId.ToString() + " ORDER BY sDesc").Tables[0];
            cbCouponType.SetBounds(10, 10, 280, 24);
            txtSerialNoStart.Name = "txtSerialNoStart";
            txtSerialNoStart.SetBounds(10, 45, 130, 24);
            nudQty.Name = "nudQty";
            // Allows 0 to 10000 coupons in a series and starts at one.
            nudQty.Maximum = 10000;
            nudQty.Value = 1;
            nudQty.SetBounds(160, 45, 130, 24);
            nudValue.Name = "nudValue";
            // The coupon value can be up to 1000000, with two decimals.
            nudValue.Maximum = 1000000;
            nudValue.DecimalPlaces = 2;
            nudValue.SetBounds(10, 80, 130, 24);
            dtpValidStart.Format = dtpValidEnd.Format = DateTimePickerFormat.Short;
            // Validity defaults to one year starting today, as EZCommon.dt.Now gives it.
            dtpValidStart.Value = EZCommon.dt.Now().Date;
            dtpValidEnd.Value = dtpValidStart.Value.AddYears(1);
            dtpValidStart.SetBounds(10, 115, 130, 24);
            dtpValidEnd.SetBounds(160, 115, 130, 24);
            btCreate.Name = "btCreate";
            btCreate.Text = Text;
            btCreate.SetBounds(10, 150, 130, 28);
            btCreate.Click += delegate { Create(); };
            Controls.AddRange(new Control[] { cbCouponType, txtSerialNoStart, nudQty, nudValue, dtpValidStart, dtpValidEnd, btCreate });
        }

        private void Create()
        {
            // A new CCouponHeaderLine for each click, given the database before its fields are
            // set.
            CCouponHeaderLine Series = new CCouponHeaderLine();
            Series.mdb = _mdb;
            // With no type selected, the coupon id is 0.
            Series.iCouponId = Convert.ToInt16(cbCouponType.SelectedValue ?? 0);
            Series.sCouponSerialNoStart = txtSerialNoStart.Text.Trim();
            Series.iQty = Convert.ToInt32(nudQty.Value);
            Series.cValue = nudValue.Value;
            // Only the date parts of the validity are kept.
            Series.dtValidStart = dtpValidStart.Value.Date;
            Series.dtValidEnd = dtpValidEnd.Value.Date;
            // After the updater is set, InsUpd gets 0 as the client and 0 as its last argument,
            // where a sale in Coupons_SaleSeries passes the client and 1.
            Series.iUpdateBy = _Token.iCurrUserId;
            // a series is made only from its first number
            if (Series.InsUpd(_Token.iItemId, 0, 0) > 0)
                DialogResult = DialogResult.OK;
            else
                CMsg.Show(_Token, _Token.Dictionary.Translate("ActionFailed"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
