/*
 * Loads a stored query's coupon lines for an order into a checked list and writes each tick back.
 * The rows of _dtLines and the items of lstLines share their indexes, and btOK_Click relies on
 * that to pair each row with its checkbox.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>
    /// The lines of the order paid by coupon (line iReservationsLineId only, where it is one): those whose coupon has come
    /// in are ticked; OK marks them received (bCouponRecieved).
    /// </summary>
    public class CouponRecieving : Form
    {
        private CMdb _mdb;
        private short _iItemId;
        private DataTable _dtLines;
        private CheckedListBox lstLines = new CheckedListBox();
        private Button btOK = new Button();

        public CouponRecieving(CInfoToken _Token, CMdb a_mdb, short iItemId, int iOrderId, int iReservationsLineId)
        {
            _mdb = a_mdb;
            _iItemId = iItemId;
            ClientSize = new Size(300, 240);
            Text = _Token.Dictionary.Translate("Coupon");
            lstLines.Name = "lstLines";
            lstLines.SetBounds(5, 5, 290, 195);
            btOK.Name = "btOK";
            btOK.Text = _Token.Dictionary.Translate("OK");
            btOK.SetBounds(5, 205, 100, 28);
            btOK.Click += btOK_Click;
            Controls.Add(lstLines);
            Controls.Add(btOK);

            // The stored query text is split on '~' and its second part is used; its @ parameters
            // are then replaced as plain text.
            string sCmd = _mdb.SQLQuery("CouponRecieving").Split('~')[1];
            sCmd = sCmd.Replace("@iItemId", iItemId.ToString()).Replace("@iOrderId", iOrderId.ToString()).Replace("@iReservationsLineId", (iReservationsLineId > 0 ? iReservationsLineId : -1).ToString());
            DataSet ds = _mdb.ds(sCmd);
            // A failed query gives an empty table, so OK then updates nothing and simply closes.
            _dtLines = ds == null ? new DataTable() : ds.Tables[0];
            foreach (DataRow dr in _dtLines.Rows)
                lstLines.Items.Add(dr["sTbl"].ToString() + " " + dr["iLineId"].ToString(), Convert.ToBoolean(dr["bCouponRecieved"]));
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            bool bOk = true;
            // Each row updates its own table (sTbl) by iLineId; the loop stops at the first failed
            // update, the earlier updates stay written, and the dialog stays open.
            for (int i = 0; bOk && i < _dtLines.Rows.Count; i++)
                bOk = _mdb.ExecuteSQL("UPDATE " + _dtLines.Rows[i]["sTbl"].ToString() + " SET bCouponRecieved = " + (lstLines.GetItemChecked(i) ? "1" : "0") +
                    " WHERE iItemId = " + _iItemId.ToString() + " AND iLineId = " + _dtLines.Rows[i]["iLineId"].ToString());
            if (bOk)
                DialogResult = DialogResult.OK;
        }
    }
}
