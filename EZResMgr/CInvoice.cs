using System;
using System.Data;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    /// <summary>A tax document of the station's database (InvoiceHeader).</summary>
    public class CInvoice : BCInvoice
    {
        protected CInfoToken _Token;
        protected CMdb _mdb;

        public CInvoice(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
        }

        /// <summary>Reads document iInvoiceInternalKey of Invoice's property into Invoice; false where there is none.</summary>
        public bool Fill(int a_iInvoiceInternalKey, ref BCInvoice Invoice)
        {
            DataSet ds = _mdb.ds("SELECT * FROM InvoiceHeader WHERE iItemId = " + Invoice.iItemId.ToString() + " AND iInvoiceInternalKey = " + a_iInvoiceInternalKey.ToString());
            if (ds == null || ds.Tables[0].Rows.Count == 0)
                return false;
            DataRow dr = ds.Tables[0].Rows[0];
            Invoice.iInvoiceInternalKey = a_iInvoiceInternalKey;
            Invoice.iInvoiceId = dr.IsNull("iInvoiceId") ? 0 : Convert.ToInt32(dr["iInvoiceId"]);
            Invoice.InvoiceType = dr.IsNull("iInvoiceType") ? eInvoiceType_t.Undefined : (eInvoiceType_t)Convert.ToInt32(dr["iInvoiceType"]);
            Invoice.iResItemId = dr.IsNull("iResItemId") ? Invoice.iItemId : Convert.ToInt16(dr["iResItemId"]);
            Invoice.iClientId = dr.IsNull("iClientId") ? 0 : Convert.ToInt32(dr["iClientId"]);
            Invoice.iOrderId = dr.IsNull("iOrderId") ? 0 : Convert.ToInt32(dr["iOrderId"]);
            Invoice.cAmount = EZMisc.CMisc.ToDecimal(dr["cAmount"]);
            Invoice.cVat = EZMisc.CMisc.ToDecimal(dr["cVat"]);
            Invoice.dtCreated = dr.IsNull("dtCreated") ? EZMisc.CMisc.dt20000101() : Convert.ToDateTime(dr["dtCreated"]);
            Invoice.sRemark = dr["sRemark"].ToString();
            return true;
        }

        public override DataSet DBInsert(CItem Item)
        {
            EzSqlParam[] aParams = new EzSqlParam[] {
                new EzSqlParam(SqlDbType.SmallInt, iItemId, "@iItemId"), new EzSqlParam(SqlDbType.Int, iInvoiceId, "@iInvoiceId"),
                new EzSqlParam(SqlDbType.SmallInt, (short)InvoiceType, "@iInvoiceType"), new EzSqlParam(SqlDbType.SmallInt, iResItemId, "@iResItemId"),
                new EzSqlParam(SqlDbType.Int, iClientId, "@iClientId"), new EzSqlParam(SqlDbType.Int, iOrderId, "@iOrderId"),
                new EzSqlParam(SqlDbType.Money, cAmount, "@cAmount"), new EzSqlParam(SqlDbType.Money, cVat, "@cVat"),
                new EzSqlParam(SqlDbType.DateTime, dtCreated, "@dtCreated"), new EzSqlParam(SqlDbType.NText, sRemark, "@sRemark") };
            if (!_mdb.ExecuteNonQuery("INSERT INTO InvoiceHeader (iItemId, iInvoiceId, iInvoiceType, iResItemId, iClientId, iOrderId, cAmount, cVat, dtCreated, sRemark) " +
                "VALUES (@iItemId, @iInvoiceId, @iInvoiceType, @iResItemId, @iClientId, @iOrderId, @cAmount, @cVat, @dtCreated, @sRemark)", aParams))
                return null;
            return _mdb.ds("SELECT max(iInvoiceInternalKey) AS iInvoiceInternalKey FROM InvoiceHeader WHERE iItemId = " + iItemId.ToString());
        }
    }
}
