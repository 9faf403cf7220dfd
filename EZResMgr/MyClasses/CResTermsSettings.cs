using System;
using System.Data;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr.MyClasses
{
    /// <summary>The parts of the reservation form's terms (tblResTerms) of the station's properties.</summary>
    public class CResTermsSettings
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        private CWebService _Service;

        public CResTermsSettings(CInfoToken a_Token, CMdb a_mdb, CWebService a_Service)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            _Service = a_Service;
        }

        /// <summary>
        /// Keeps the part: a new one (iLineId 0) takes the line of the same property, branch, language and kind
        /// with the same values where there is one, else a new line; its iLineId is set.
        /// </summary>
        public bool Upsert(CInfoToken a_Token, CMdb a_mdb, CWebService a_Service, BCResTermsSetting oR)
        {
            try
            {
                EzSqlParam[] aParams = new EzSqlParam[] {
                    new EzSqlParam(SqlDbType.SmallInt, oR.iItemId, "@iItemId"),
                    new EzSqlParam(SqlDbType.SmallInt, oR.iItemBranchId, "@iItemBranchId"),
                    new EzSqlParam(SqlDbType.SmallInt, oR.iType, "@iType"),
                    new EzSqlParam(SqlDbType.SmallInt, oR.iLang, "@iLang"),
                    new EzSqlParam(SqlDbType.SmallInt, oR.iSort, "@iSort"),
                    new EzSqlParam(SqlDbType.Bit, oR.bActive, "@bActive"),
                    new EzSqlParam(SqlDbType.Int, oR.iFlag_eOrderLineType, "@iFlag_eOrderLineType"),
                    new EzSqlParam(SqlDbType.Int, oR.iFlag_eOrderType2, "@iFlag_eOrderType2"),
                    new EzSqlParam(SqlDbType.Int, oR.iSalesSegment, "@iSalesSegment"),
                    new EzSqlParam(SqlDbType.Int, oR.iSelfCustField_0, "@iSelfCustField_0"),
                    new EzSqlParam(SqlDbType.NText, oR.lstSIs ?? "", "@lstSIs"),
                    new EzSqlParam(SqlDbType.NText, oR.sValues, "@sValue") };
                if (oR.iLineId == 0)
                {
                    DataSet ds = a_mdb.Fill("SELECT iLineId FROM tblResTerms WHERE iItemId = @iItemId AND iItemBranchId = @iItemBranchId AND iType = @iType AND iLang = @iLang AND sValue = @sValue", aParams);
                    if (ds != null && ds.Tables[0].Rows.Count > 0)
                        oR.iLineId = Convert.ToInt32(ds.Tables[0].Rows[0]["iLineId"]);
                }
                if (oR.iLineId > 0)
                    return a_mdb.ExecuteNonQuery("UPDATE tblResTerms SET iSort = @iSort, bActive = @bActive, iFlag_eOrderLineType = @iFlag_eOrderLineType, iFlag_eOrderType2 = @iFlag_eOrderType2, " +
                        "iSalesSegment = @iSalesSegment, iSelfCustField_0 = @iSelfCustField_0, lstSIs = @lstSIs, sValue = @sValue, dtUpdate = getdate() WHERE iLineId = " + oR.iLineId.ToString(), aParams);
                if (!a_mdb.ExecuteNonQuery("INSERT INTO tblResTerms (iItemId, iItemBranchId, iType, iLang, iSort, bActive, iFlag_eOrderLineType, iFlag_eOrderType2, iSalesSegment, iSelfCustField_0, lstSIs, sValue, dtUpdate) " +
                    "VALUES (@iItemId, @iItemBranchId, @iType, @iLang, @iSort, @bActive, @iFlag_eOrderLineType, @iFlag_eOrderType2, @iSalesSegment, @iSelfCustField_0, @lstSIs, @sValue, getdate())", aParams))
                    return false;
                oR.iLineId = a_mdb.ExecuteIntScalar("SELECT max(iLineId) FROM tblResTerms");
                return oR.iLineId > 0;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CResTermsSettings.Upsert", ex);
                return false;
            }
        }
    }
}
