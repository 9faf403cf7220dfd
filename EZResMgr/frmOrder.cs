using System;
using System.Data;
using System.Windows.Forms;
using EZCommon;
using EZdb;
using EZMisc;
using EZResMgr.MyClasses;

namespace EZResMgr
{
    /// <summary>The order screen; here, the credit cards kept with an order (OrderCreditCards) beside the one on the order itself (Orders.sCCard).</summary>
    public class frmOrder : Form
    {
        public static CreditCards QueryCreditCards(CMdb _mdb, int iLicenseType, short iItemId, int iOrderId, int iLineType)
        {
            CreditCards lstCards = new CreditCards();
            DataSet ds = _mdb.ds("SELECT sCCard FROM OrderCreditCards WHERE iItemId = " + iItemId.ToString() + " AND iOrderId = " + iOrderId.ToString() + " AND iLineType = " + iLineType.ToString());
            for (int i = 0; ds != null && i < ds.Tables[0].Rows.Count; i++)
            {
                CCard oCard = new CCard();
                oCard.FromString(ds.Tables[0].Rows[i]["sCCard"].ToString());
                lstCards.Add(oCard);
            }
            return lstCards;
        }

        /// <summary>Moves the order's own card (Orders.sCCard) to the cards kept with the order.</summary>
        public static bool RelocateCreditCard(CInfoToken _Token, CMdb _mdb, CWebService WS, string sCCard, int iOrderId, short iItemId, eOrderLineType_t eLineType)
        {
            string sKey = " WHERE iItemId = " + iItemId.ToString() + " AND iOrderId = " + iOrderId.ToString() + " AND iLineType = " + ((int)eLineType).ToString();
            EzSqlParam[] aParams = new EzSqlParam[] { new EzSqlParam(SqlDbType.NVarChar, sCCard, "@sCCard") };
            if (_mdb.ExecuteIntScalar("SELECT count(*) FROM OrderCreditCards" + sKey + " AND sCCard = '" + sCCard.Replace("'", "''") + "'") == 0
                && !_mdb.ExecuteNonQuery("INSERT INTO OrderCreditCards (iItemId, iOrderId, iLineType, sCCard) VALUES (" + iItemId.ToString() + ", " + iOrderId.ToString() + ", " +
                    ((int)eLineType).ToString() + ", @sCCard)", aParams))
                return false;
            return _mdb.ExecuteSQL("UPDATE Orders SET sCCard = ''" + sKey);
        }
    }
}
