using System;
using System.Collections;
using System.Data;
using EZdb;
using EZMisc;

namespace EZInvoice
{
    /// <summary>
    /// The coupons that an invoice bills (the coupons' report's selection): FromString takes their keys as "iItemId^iCouponInternalKey"
    /// parts split by '~' and puts each coupon's line (CouponLines) in lst, in that order.
    /// </summary>
    public class CCouponInvoiceList
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        private CWebService _Service;
        public ArrayList lst = new ArrayList();

        public CCouponInvoiceList(CInfoToken a_Token, CMdb a_mdb, CWebService a_Service)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            _Service = a_Service;
        }

        public void FromString(string sKeys)
        {
            lst.Clear();
            foreach (string sKey in (sKeys ?? "").Split(new char[] { '~' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] asKey = sKey.Split('^');
                short iItemId;
                int iCouponInternalKey;
                if (asKey.Length < 2 || !short.TryParse(asKey[0], out iItemId) || !int.TryParse(asKey[1], out iCouponInternalKey))
                    continue;
                try
                {
                    DataSet ds = _mdb.ds("SELECT * FROM CouponLines WHERE iItemId = " + iItemId + " AND iCouponInternalKey = " + iCouponInternalKey);
                    if (ds.Tables[0].Rows.Count > 0)
                        lst.Add(ds.Tables[0].Rows[0]);
                }
                catch (Exception ex)
                {
                    CLogger.LogErr("CCouponInvoiceList.FromString", ex);
                }
            }
        }
    }
}
