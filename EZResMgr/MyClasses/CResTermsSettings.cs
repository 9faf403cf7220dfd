using System;
using System.Collections.Generic;
using System.Data;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr.MyClasses
{
    /// <summary>
    /// A property's reservation terms (ResTerms): its lines of text by language; each line may be a part of the
    /// reservation form's terms (BCResTermsSetting: its kind, branch, order kinds, segments and room types).
    /// </summary>
    public class CResTermsSettings
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        private CWebService _Service;
        private short _iItemId;
        private DataTable _tblTerms;

        public CResTermsSettings(CInfoToken a_Token, CMdb a_mdb, CWebService a_Service)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            _Service = a_Service;
        }

        public bool Fill(short iItemId)
        {
            _iItemId = iItemId;
            DataSet ds = _mdb.ds("SELECT iItemId, iLang, iLineId, sText FROM ResTerms WHERE iItemId = " + iItemId.ToString() + " ORDER BY iLang, iLineId");
            _tblTerms = ds == null ? null : ds.Tables[0];
            return _tblTerms != null;
        }

        /// <summary>
        /// The parts of the form's terms of one kind (tblResTerms.iType) for a property (else its parent's): active ones of the branch
        /// (or all branches), the language, the sales segment and the order kind (All_MinusOne: any), unless the flags widen them.
        /// </summary>
        public List<BCResTermsSetting> GetValues(short iItemId, short iItemBranchId, short iParentItemId, short iLang, eResTermsSettings_LineType_t eLineType,
            int iSalesSegment, eOrderLineType_t eOrderLineType, bool bWithInactive, bool bAllBranches, bool bAllSegments, bool bAllLangs)
        {
            List<BCResTermsSetting> lst = new List<BCResTermsSetting>();
            foreach (short iItem in new short[] { iItemId, iParentItemId })
            {
                string sSql = "SELECT iItemId, iItemBranchId, iLineId, iLang, iSort, bActive, iFlag_eOrderLineType, iSalesSegment, sText FROM ResTerms WHERE iItemId = " + iItem.ToString() +
                    " AND iType = " + ((int)eLineType).ToString() + (bWithInactive ? "" : " AND bActive = 1") +
                    (bAllBranches ? "" : " AND isnull(iItemBranchId, 0) IN (0, " + iItemBranchId.ToString() + ")") +
                    (bAllSegments ? "" : " AND isnull(iSalesSegment, 0) IN (0, " + iSalesSegment.ToString() + ")") +
                    (bAllLangs ? "" : " AND iLang = " + iLang.ToString()) + " ORDER BY iSort, iLineId";
                DataSet ds = _mdb.ds(sSql);
                if (ds == null)
                    continue;
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    int iFlag = Convert.ToInt32(dr["iFlag_eOrderLineType"]);
                    if (eOrderLineType != eOrderLineType_t.All_MinusOne && iFlag != 0 && (iFlag & (1 << (int)eOrderLineType)) == 0)
                        continue;
                    BCResTermsSetting oR = null;
                    if (eLineType == eResTermsSettings_LineType_t.WebSiteAddress_8)
                        oR = new CResTermsSetting_WebSiteAddress { sValue = dr["sText"].ToString() };
                    oR.iItemId = Convert.ToInt16(dr["iItemId"]);
                    oR.iItemBranchId = Convert.ToInt16(dr["iItemBranchId"]);
                    oR.iLineId = Convert.ToInt32(dr["iLineId"]);
                    oR.iLang = Convert.ToInt16(dr["iLang"]);
                    oR.iSort = Convert.ToInt16(dr["iSort"]);
                    oR.bActive = Convert.ToBoolean(dr["bActive"]);
                    oR.iFlag_eOrderLineType = iFlag;
                    oR.iSalesSegment = Convert.ToInt32(dr["iSalesSegment"]);
                    lst.Add(oR);
                }
                if (lst.Count > 0 || iParentItemId == iItemId)
                    break;
            }
            return lst;
        }

        /// <summary>Marks every term of the property as changed, so that the next replication sends them all.</summary>
        public bool SetAllNeedUpdate()
        {
            return _mdb.ExecuteSQL("UPDATE ResTerms SET dtRepl = '" + dt.Now().ToString("yyyy-MM-dd HH:mm:ss") + "' WHERE iItemId = " + _iItemId.ToString());
        }

        /// <summary>Writes the terms read by Fill: to the online service where one is given, else to the local database.</summary>
        public bool Upsert()
        {
            bool bRet = _tblTerms != null;
            for (int i = 0; bRet && i < _tblTerms.Rows.Count; i++)
            {
                DataRow dr = _tblTerms.Rows[i];
                short iLang = Convert.ToInt16(dr["iLang"]);
                short iLineId = Convert.ToInt16(dr["iLineId"]);
                string sText = dr["sText"].ToString();
                bRet = _Service != null ? _Service.InsUpdResTerm(_iItemId, iLang, iLineId, sText) > 0
                    : _mdb.InsUpdRow("ResTerms", 3, "iItemId,iLang,iLineId,sText,dtRepl", _iItemId, iLang, iLineId, sText, dt.Now());
            }
            return bRet;
        }

        /// <summary>
        /// Keeps a part of the form's terms as a line of ResTerms (a new part, iLineId 0, takes the next line of its property and
        /// language); the online service, where one is given, gets the line's text too.
        /// </summary>
        public bool Upsert(CInfoToken a_Token, CMdb a_mdb, CWebService a_Service, BCResTermsSetting oR)
        {
            try
            {
                if (oR.iLineId == 0)
                    oR.iLineId = a_mdb.ExecuteIntScalar("SELECT max(iLineId) FROM ResTerms WHERE iItemId = " + oR.iItemId.ToString() + " AND iLang = " + oR.iLang.ToString()) + 1;
                bool bRet = a_mdb.InsUpdRow("ResTerms", 3, "iItemId,iLang,iLineId,sText,iItemBranchId,iType,iSort,bActive,iFlag_eOrderLineType,iFlag_eOrderType2,iSalesSegment,iSelfCustField_0,lstSIs,dtRepl",
                    oR.iItemId, oR.iLang, (short)oR.iLineId, oR.sValues, oR.iItemBranchId, oR.iType, oR.iSort, oR.bActive, oR.iFlag_eOrderLineType, oR.iFlag_eOrderType2,
                    oR.iSalesSegment, oR.iSelfCustField_0, oR.lstSIs ?? "", dt.Now());
                if (bRet && a_Service != null)
                    bRet = a_Service.InsUpdResTerm(oR.iItemId, oR.iLang, (short)oR.iLineId, oR.sValues) > 0;
                return bRet;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CResTermsSettings.Upsert", ex);
                return false;
            }
        }
    }
}
