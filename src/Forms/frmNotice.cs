/*
 * Writes one row into Notices for the item and date given at construction when the user presses OK
 * with text that is not blank. The dialog's result becomes OK only when the insert reports
 * success. This lets the caller tell a saved notice from a window closed another way.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace MidaLia.Forms
{
    /// <summary>A new notice of the property (Notices) for the date given: the text that the user writes is saved with OK.</summary>
    public class frmNotice : Form
    {
        private bool _bHeadOffice;
        private short _iItemId;
        private CInfoToken _Token;
        private CMdb _mdb;
        private DateTime _dtDate;
        private TextBox txtNotice = new TextBox();
        private Button btOK = new Button();

        public frmNotice(bool a_bHeadOffice, short a_iItemId, CInfoToken a_Token, CMdb a_mdb, DateTime a_dtDate)
        {
            _bHeadOffice = a_bHeadOffice;
            _iItemId = a_iItemId;
            _Token = a_Token;
            _mdb = a_mdb;
            _dtDate = a_dtDate;
            Text = _Token.Dictionary.Translate("Notice");
            ClientSize = new Size(300, 150);
            txtNotice.Name = "txtNotice";
            txtNotice.Multiline = true;
            txtNotice.SetBounds(5, 5, 290, 105);
            btOK.Name = "btOK";
            btOK.Text = _Token.Dictionary.Translate("OK");
            btOK.SetBounds(5, 115, 100, 28);
            btOK.Click += delegate
            {
                // Blank or whitespace-only text is ignored: nothing is saved and the dialog stays
                // open.
                if (txtNotice.Text.Trim().Length == 0)
                    return;
                // The notice is saved trimmed, with iOrderId fixed at 0 and the values sent as SQL
                // parameters. If ExecuteNonQuery returns false, the result is not set and the
                // dialog stays open.
                if (_mdb.ExecuteNonQuery("INSERT INTO Notices (iItemId, iOrderId, sNotice, dtDate) VALUES (@iItemId, 0, @sNotice, @dtDate)",
                    new EzSqlParam(SqlDbType.SmallInt, _iItemId, "@iItemId"),
                    new EzSqlParam(SqlDbType.NText, txtNotice.Text.Trim(), "@sNotice"),
                    new EzSqlParam(SqlDbType.DateTime, _dtDate, "@dtDate")))
                    DialogResult = DialogResult.OK;
            };
            Controls.AddRange(new Control[] { txtNotice, btOK });
        }
    }
}
