using System;
using System.Drawing;
using System.Windows.Forms;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>
    /// The credit card charge screen: shows the amount and the card that OpenArgs gives. Charging goes through the card
    /// clearing service, which can't be had here: no charge is made (sAthorizedNumber stays empty).
    /// </summary>
    public class EZCredit : Form
    {
        public bool EzToken;
        public string sAthorizedNumber = "";
        public string sCardNumber = "";
        public decimal cAmount;
        // the order whose card is charged or credited (Form1's manual credit clears the card's authorisation there)
        public short iItemId;
        public int iOrderId;

        private Label lblCharge = new Label();
        private Button btRpt = new Button();

        public EZCredit(CInfoToken _Token, CMdb _mdb, int iMode)
        {
            ClientSize = new Size(300, 80);
            lblCharge.Name = "lblCharge";
            lblCharge.SetBounds(5, 5, 290, 40);
            // the report of the card payments, opened by the main window (RptEZCredit)
            btRpt.Name = "btRpt";
            btRpt.Text = _Token.Dictionary.Translate("Report");
            btRpt.SetBounds(5, 50, 100, 26);
            // The report is raised as an event with empty arguments; this form does not open it.
            btRpt.Click += delegate { _Token.GeneralEvent.RaiseEvent("RptEZCredit", ""); };
            Controls.AddRange(new Control[] { lblCharge, btRpt });
        }

        public void OpenArgs(string sCaller, decimal a_cAmount, short iCurrency, eCC_ActionType_t eAction, string sAuthorizationNo, string sCCardNumber, string sTrack2,
            int iExpMonth, int iExpYear, string sID, string sCVV, eCC_PaymentType_t ePaymentType, short iTotalPayments, string sRemark, bool bSilent)
        {
            cAmount = a_cAmount;
            // sCardNumber keeps the full number; only the label masks it.
            sCardNumber = sCCardNumber;
            // Only the last four digits show, e.g. "1234567890" shows "**** 7890"; four or fewer
            // digits show as given.
            lblCharge.Text = a_cAmount.ToString("0.00") + "  " + (sCCardNumber.Length > 4 ? "**** " + sCCardNumber.Substring(sCCardNumber.Length - 4) : sCCardNumber);
        }
    }
}
