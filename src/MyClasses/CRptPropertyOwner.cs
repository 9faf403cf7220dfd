/*
 * Builds a property-owner statement for the item in the token over a date range. Fill collects
 * lines into _lst from three sources: reservation and extra income rows from CStat2, expense rows,
 * and maintenance rows. It keeps a per-room lookup from Fill_lstRoomInfo and a per-item extras
 * cache that ds() reuses. Fill must run before ds(), which turns the collected lines into a single
 * "StatTable" with amounts formatted for display. The database wrapper's kept-open flag is set for
 * the whole of Fill and reset in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using EZCommon;
using EZMisc;
using EZdb;
using EZBrain;

namespace MidaLia.MyClasses
{
    /// <summary>
    /// Holds the statement lines for one item. Amounts suffixed _1 are the row amount divided by
    /// its exchange rate, and amounts suffixed _0 are those values multiplied back by the rate.
    /// </summary>
    internal class CRptPropertyOwner
    {
        #region Variables
        //------------
        private CInfoToken _Token;
        //------------
        private CMdb _mdb;
        /// <summary>
        /// Fill appends to this list and nothing in this class clears it, so a second Fill call
        /// adds its lines after those of the first.
        /// </summary>
        private List<CRptPropertyOwner_Line> _lst = new List<CRptPropertyOwner_Line>();
        /// <summary>
        /// Keyed by "iItemId~iRoomId", for example "12~5". It is filled once on the first Fill call
        /// and reused after that.
        /// </summary>
        private Dictionary<string, ST_RoomInfo> _lstRoomInfo;
        /// <summary>
        /// Cache of extras lists keyed by item id. Fill and ds() share it, so each item's extras
        /// are loaded from the database at most once per instance.
        /// </summary>
        private Dictionary<Int16, CExtrasList> _lstItems_lstExtras = new Dictionary<Int16, CExtrasList>();
        /// <summary>
        /// Only the constructor sets this field. It decides whether a fixed property-owner amount
        /// is taken as the owner's share or used as the gross price.
        /// </summary>
        private eFixedField_t _eFixedField;
        #endregion

        #region Constructor
        //--------------------------------------------------------------------------------------    
        //--------------------------------------------------------------------------------------    
        //--------------------------------------------------------------------------------------    
        public CRptPropertyOwner(CInfoToken a_Token, CMdb a_mdb)
        {
            _mdb = a_mdb;
            _Token = a_Token;

            // A parameter value of exactly "1" selects Lina_amount. Any other value leaves the
            // field at its enum default.
            if (_mdb.GetParam(_Token.iItemId, "iPropMng_FixedAmountType") == "1")
            {
                _eFixedField = eFixedField_t.Lina_amount;
            }
        }
        #endregion

        //--------------------------------------------------------------------------------------    
        public bool Fill(DateTime dtStart, DateTime dtEnd)
        {
            // Becomes false if any step below throws. Lines already added to _lst stay there.
            bool bRes = true;
            string sPropIds = "";
            string sSql;
            CRptPropertyOwner_Line oRptPropertyOwner;
            ST_RoomInfo oST_RoomInfo;
            DataRow a_dr;

            // Used by the maintenance query, while the expense query reads _Token.bHeadOffice
            // directly. Both hold the same value.
            bool bHeadOffice = _Token.bHeadOffice;
            //-------------
            bool chbMaintCosImportCurrentMonth = false;
            //-------------

            if (_lstRoomInfo == null)
            {
                // The room lookup is needed before the income loop, because every income line with
                // a room reads owner, percent and names from it.
                Fill_lstRoomInfo();
            }

            try
            {
                // Keeps one connection open across the many scalar queries run per row. The
                // finally block turns this off whatever the outcome.
                _mdb.bKeepConnOpen = true;

                //=========================
                CStat2 objCStat2 = new CStat2(new CDBInterface(_mdb), _Token.eLang);

                // Returns one row per reservation line or extra in the range. sPropIds is empty,
                // and the source is eFillSource_t.ZeroProperties.
                DataSet ds = objCStat2.dsIncomeDetails(
                              eFillSource_t.ZeroProperties,
                              _Token.iItemId,
                              0,
                              sPropIds,
                              dtStart,
                              dtEnd,
                              cStat2_ReportType_e.PropertyOwnerReport,
                              true);
                //=========================
                for (int j = 0; j < ds.Tables[0].Rows.Count; ++j)
                {
                    a_dr = ds.Tables[0].Rows[j];

                    oRptPropertyOwner = new CRptPropertyOwner_Line();
                    oRptPropertyOwner.iItemId = Convert.ToInt16(a_dr["iItemId"]);
                    oRptPropertyOwner.iSubItemId = Convert.ToInt32(a_dr["iSubItemId"]);
                    oRptPropertyOwner.iReservationsLineId = Convert.ToInt32(a_dr["iReservationLineId"]);
                    oRptPropertyOwner.iRoomId = Convert.ToInt16(a_dr["iRoomId"]);
                    oRptPropertyOwner.iOrderId = Convert.ToInt32(a_dr["iOrderId"]);

                    // iLineSource selects the line type. Only Lina and Extra get separate handling
                    // below, and every other value follows the Extra path.
                    oRptPropertyOwner.eRptPropOwnerLineType = (eRptPropOwnerLineType_t)Convert.ToInt32(a_dr["iLineSource"]);
                    if (oRptPropertyOwner.eRptPropOwnerLineType == eRptPropOwnerLineType_t.Extra)
                    {
                        // iAddsLineId is read only for extras, because the paid check for extras
                        // joins on it instead of on the reservation line id.
                        oRptPropertyOwner.iAddsLineId = Convert.ToInt32(a_dr["iAddsLineId"]);
                    }
                    oRptPropertyOwner.dtStart = Convert.ToDateTime(a_dr["dtStart"]);
                    if (oRptPropertyOwner.eRptPropOwnerLineType == eRptPropOwnerLineType_t.Lina)
                    {
                        // One day is added so that the night count comes out inclusive. For
                        // example, a start on the 1st and a row end on the 3rd give an end on the
                        // 4th and 3 nights.
                        oRptPropertyOwner.dtEnd = Convert.ToDateTime(a_dr["dtEnd"]).AddDays(1);
                        oRptPropertyOwner.iNights = Convert.ToInt16((oRptPropertyOwner.dtEnd - oRptPropertyOwner.dtStart).Days);
                    }
                    else
                    {
                        oRptPropertyOwner.dtEnd = Convert.ToDateTime(a_dr["dtEnd"]);
                    }

                    // A room id of 0 marks a block line, which has no owner and gets the
                    // translated "Block Room" label in the else branch.
                    if (oRptPropertyOwner.iRoomId > 0)
                    {
                        // The dictionary indexer throws if the item and room pair is absent from
                        // the lookup. The outer catch then turns the whole Fill into a false
                        // result.
                        oST_RoomInfo = _lstRoomInfo[oRptPropertyOwner.iItemId.ToString() + "~" + oRptPropertyOwner.iRoomId.ToString()];

                        oRptPropertyOwner.iPropOwnerId = oST_RoomInfo.iPropertyOwnerId;
                        oRptPropertyOwner.cPropOwnerPercent = oST_RoomInfo.cPropertyOwnerPercent;
                        oRptPropertyOwner.iRoomsGroup = oST_RoomInfo.iRoomGroup;
                        oRptPropertyOwner.sRoomName = oST_RoomInfo.sRoomName;
                        oRptPropertyOwner.sSIName = oST_RoomInfo.sSIName;

                        if (oRptPropertyOwner.eRptPropOwnerLineType == eRptPropOwnerLineType_t.Lina)
                        {
                            // A line counts as paid when an active join of the matching statement
                            // type exists for it. Room lines are checked on the reservation line
                            // id, extras on the adds line id.
                            sSql = string.Format(
                                      "select case when count(ileftId) > 0 then 1 else 0 end from tblJoins where iItemId = {0} and ileftId = {1} and bActive = 1 and iJoinType = {2}",
                                      oRptPropertyOwner.iItemId,
                                      oRptPropertyOwner.iReservationsLineId,
                                      (int)eJoinType_t.PropertyOwnerStatement);
                        }
                        else
                        {
                            sSql = string.Format(
                                      "select case when count(ileftId) > 0 then 1 else 0 end from tblJoins where iItemId = {0} and ileftId = {1} and bActive = 1 and iJoinType = {2}",
                                      oRptPropertyOwner.iItemId,
                                      oRptPropertyOwner.iAddsLineId,
                                      (int)eJoinType_t.PropertyOwnerStatement_Extra);
                        }
                        // The query returns 1 when at least one matching join exists and 0
                        // otherwise.
                        oRptPropertyOwner.bPaid = (_mdb.ExecuteIntScalar(sSql) == 1);

                        if (oRptPropertyOwner.eRptPropOwnerLineType == eRptPropOwnerLineType_t.Lina)
                        {
                            // Remarks are attached to the order, not to the line, so every room
                            // line of the same order gets the same remark text.
                            sSql = string.Format(
                                       "select sRemark from tblRemarks where iItemId = {0} and iRefId = {1} and iRefType = {2}",
                                       oRptPropertyOwner.iItemId,
                                       oRptPropertyOwner.iOrderId,
                                       (int)eCMn_RefType.CapOrderId);
                            // A failing remark query is ignored, and the line keeps whatever
                            // sRemark it already held.
                            try
                            {
                                oRptPropertyOwner.sRemark = _mdb.ExecuteScaler(sSql);
                                // A null remark becomes empty so that ds() can read its Length.
                                if (oRptPropertyOwner.sRemark == null)
                                {
                                    oRptPropertyOwner.sRemark = "";
                                }
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        // Block lines get a zero owner percent, so the percentage branch below
                        // gives them a zero owner share.
                        oRptPropertyOwner.iPropOwnerId = 0;
                        oRptPropertyOwner.cPropOwnerPercent = 0;
                        oRptPropertyOwner.iRoomsGroup = 0;
                        oRptPropertyOwner.sRoomName = "";
                        oRptPropertyOwner.sSIName = _Token.Dictionary.Translate("Block") + " " + _Token.Dictionary.Translate("Room");
                    }

                    oRptPropertyOwner.cExchangeRate = Convert.ToDecimal(a_dr["cExchangeRate"]);
                    oRptPropertyOwner.iCurrency = Convert.ToInt16(a_dr["iCurrency"]);

                    if (oRptPropertyOwner.eRptPropOwnerLineType == eRptPropOwnerLineType_t.Lina)
                    {
                        // A zero exchange rate yields a gross of 0 instead of a division by zero.
                        // For example, cLina 3600 at a rate of 3.6 gives 1000.
                        oRptPropertyOwner.cGrossPrice = (oRptPropertyOwner.cExchangeRate == 0 ? 0 : Convert.ToDecimal(a_dr["cLina"]) / oRptPropertyOwner.cExchangeRate);
                    }
                    else
                    {
                        // Extras start from the plain extras amount. The result is replaced below
                        // when the extra has its own owner percent.
                        oRptPropertyOwner.cGrossPrice = (oRptPropertyOwner.cExchangeRate == 0 ? 0 : Convert.ToDecimal(a_dr["cExtras"]) / oRptPropertyOwner.cExchangeRate);

                        //-----------------------------
                        // v5.0.1 recalc corrected price for agent
                        int iExtraId = Convert.ToInt32(a_dr["iExtraId"]);

                        CExtrasList objCExtrasList;
                        // The extras list for an item is loaded once and cached, and later rows of
                        // the same item reuse it.
                        if (_lstItems_lstExtras.ContainsKey(oRptPropertyOwner.iItemId))
                        {
                            objCExtrasList = _lstItems_lstExtras[oRptPropertyOwner.iItemId];
                        }
                        else
                        {
                            objCExtrasList = new CExtrasList(new CDBInterface(_mdb));
                            objCExtrasList.LoadFromDB(oRptPropertyOwner.iItemId, eItemsType_t.Apartment, _Token.eLang);
                            //
                            _lstItems_lstExtras.Add(oRptPropertyOwner.iItemId, objCExtrasList);
                        }

                        //------------

                        CExtra objCExtra = objCExtrasList.GetExtraBy_iExtraId(iExtraId);

                        // The gross is rebuilt from the owner's portion: 100 × owner amount ÷
                        // percent ÷ rate. For example, 300 at 60% and a rate of 1 gives 500. The
                        // percent > 0 test keeps the division safe.
                        if (objCExtra != null 
                            && objCExtra.cPropertyOwnerPercent > 0)
                        {
                            oRptPropertyOwner.cGrossPrice = (oRptPropertyOwner.cExchangeRate == 0 ? 0 : 100 * Convert.ToDecimal(a_dr["cExtras_PropertyOwner"]) / objCExtra.cPropertyOwnerPercent / oRptPropertyOwner.cExchangeRate);
                        }
                    }

                    // iExtraId is stored on every line, but ds() uses it only to find the
                    // description of Extra lines.
                    oRptPropertyOwner.iExtraId = Convert.ToInt16(a_dr["iExtraId"]);
                    oRptPropertyOwner.iAgentId = Convert.ToInt16(a_dr["iAgentId"]);
                    oRptPropertyOwner.iClientId = Convert.ToInt32(a_dr["iClientId"]);
                    oRptPropertyOwner.sClientName = a_dr["sClientName"].ToString();

                    oRptPropertyOwner.cPropertyOwnerFixed = Convert.ToDecimal(a_dr["cPropertyOwnerFixed"]);
                    oRptPropertyOwner.cAgentFixed = Convert.ToDecimal(a_dr["cAgentFixed"]);

                    // Fixed amounts are given per order. They are split evenly across the order's
                    // active room lines, so 900 over 3 rooms gives 300 per line.
                    if (oRptPropertyOwner.cPropertyOwnerFixed > 0 || oRptPropertyOwner.cAgentFixed > 0)
                    {
                        sSql = string.Format(
                                "select count(iLineId) from Reservations where iItemId = {0} and iOrderId = {1} and iLineType = 0 and iLineStatus = 1",
                                oRptPropertyOwner.iItemId,
                                oRptPropertyOwner.iOrderId);
                        // Starts at 1, so a failed count query leaves the fixed amounts whole.
                        int iResRooms = 1;
                        try
                        {
                            iResRooms = _mdb.ExecuteIntScalar(sSql);
                        }
                        catch { }
                        // A count of 0 is treated as 1, so the split never divides by zero.
                        if (iResRooms == 0)
                        {
                            iResRooms = 1;
                        }
                        if (iResRooms > 1)
                        {
                            oRptPropertyOwner.cPropertyOwnerFixed = oRptPropertyOwner.cPropertyOwnerFixed / iResRooms;
                            oRptPropertyOwner.cAgentFixed = oRptPropertyOwner.cAgentFixed / iResRooms;
                        }
                    }

                    // A positive fixed agent amount replaces the row's agent commission. Otherwise
                    // the commission is divided by the exchange rate, using 1 when the rate is 0.
                    if (oRptPropertyOwner.cAgentFixed > 0)
                    {
                        oRptPropertyOwner.cAgent_1 = oRptPropertyOwner.cAgentFixed;
                    }
                    else
                    {
                        oRptPropertyOwner.cAgent_1 = Convert.ToDecimal(a_dr["cAgent"]) / (oRptPropertyOwner.cExchangeRate == 0 ? 1 : oRptPropertyOwner.cExchangeRate);
                    }
                    // Net price is gross minus agent. For example, 1000 − 100 = 900.
                    oRptPropertyOwner.cPrice_1 = oRptPropertyOwner.cGrossPrice - oRptPropertyOwner.cAgent_1;

                    if (oRptPropertyOwner.cPropertyOwnerFixed > 0)
                    {
                        // In Management mode, the fixed value is the owner's share as it stands.
                        // Otherwise it becomes the gross, and the share is figured from it by the
                        // room percentage.
                        if (_eFixedField == eFixedField_t.Management)
                        {
                            oRptPropertyOwner.cPropOwner_1 = oRptPropertyOwner.cPropertyOwnerFixed;
                        }
                        else
                        {
                            //-----------------
                            //Fixed contract of PO amount
                            //-----------------
                            oRptPropertyOwner.cGrossPrice = oRptPropertyOwner.cPropertyOwnerFixed;
                            // Net price is recomputed because the gross was just replaced by the
                            // fixed amount.
                            oRptPropertyOwner.cPrice_1 = oRptPropertyOwner.cGrossPrice - oRptPropertyOwner.cAgent_1;

                            oRptPropertyOwner.cPropOwner_1 = oRptPropertyOwner.cPrice_1 * oRptPropertyOwner.cPropOwnerPercent / 100;
                        }
                    }
                    else
                    {
                        // When no fixed amount applies, the owner share comes from the room
                        // percentage for Lina lines and from the extra's own percent for every
                        // other type.
                        switch (oRptPropertyOwner.eRptPropOwnerLineType)
                        {
                            case eRptPropOwnerLineType_t.Lina:
                                // For example, a net of 900 at 70% gives an owner share of 630.
                                oRptPropertyOwner.cPropOwner_1 = oRptPropertyOwner.cPrice_1 * oRptPropertyOwner.cPropOwnerPercent / 100;
                                break;
                            case eRptPropOwnerLineType_t.Extra:
                            // Extras whose extra is not found, or whose percent is 0, get no owner
                            // share set here. ds() later drops Extra lines whose share is 0.
                            default:
                                //-----------------------------
                                // v5.0.1 recalc corrected price for agent
                                int iExtraId = Convert.ToInt32(a_dr["iExtraId"]);

                                CExtrasList objCExtrasList;
                                if (_lstItems_lstExtras.ContainsKey(oRptPropertyOwner.iItemId))
                                {
                                    objCExtrasList = _lstItems_lstExtras[oRptPropertyOwner.iItemId];
                                }
                                else
                                {
                                    objCExtrasList = new CExtrasList(new CDBInterface(_mdb));
                                    objCExtrasList.LoadFromDB(oRptPropertyOwner.iItemId, eItemsType_t.Apartment, _Token.eLang);
                                    //
                                    _lstItems_lstExtras.Add(oRptPropertyOwner.iItemId, objCExtrasList);
                                }

                                //------------

                                CExtra objCExtra = objCExtrasList.GetExtraBy_iExtraId(iExtraId);

                                if (objCExtra != null
                                    && objCExtra.cPropertyOwnerPercent > 0)
                                {
                                    oRptPropertyOwner.cPropOwner_1 = oRptPropertyOwner.cPrice_1 * objCExtra.cPropertyOwnerPercent / 100;
                                }
                                break;
                        }
                    }
                    // Converts the net and the owner share back by multiplying with the rate. Both
                    // stay 0 when the rate is 0.
                    oRptPropertyOwner.cPrice_0 = oRptPropertyOwner.cPrice_1 * oRptPropertyOwner.cExchangeRate;
                    oRptPropertyOwner.cPropOwner_0 = oRptPropertyOwner.cPropOwner_1 * oRptPropertyOwner.cExchangeRate;

                    _lst.Add(oRptPropertyOwner);
                }

                //==============================================
                //Expenses
                sSql = _mdb.SQLQuery("RptExpensesGroupByRoom");
                // The stored query text holds several tilde-separated queries, and the first one
                // is used here.
                sSql = sSql.Split('~')[0];
                // Parameters are substituted as literal text, with dates written as yyyy-MM-dd.
                sSql = sSql.Replace("@bHeadOffice", (_Token.bHeadOffice ? "1" : "0"));
                sSql = sSql.Replace("@iItemId", _Token.iItemId.ToString());
                sSql = sSql.Replace("@iSubItemId", "0");
                // The historical-period index is always bound to -1 here.
                sSql = sSql.Replace("@iHPIndex", "-1"); // v7.0.8
                if (!chbMaintCosImportCurrentMonth)
                {
                    sSql = sSql.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                }
                else
                {
                    sSql = sSql.Replace("@dtStart", (dtStart.AddMonths(-3)).ToString("yyyy-MM-dd"));
                }
                sSql = sSql.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));

                // Every occurrence of the exact uppercase text "WHERE" gets the extra filter. It
                // keeps expenses that have a sub item and no parent line.
                sSql = sSql.Replace("WHERE", "WHERE E.iSubItemId > 0 and E.iParentLineId = 0 and ");

                ds = _mdb.ds(sSql);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int k = 0; k < ds.Tables[0].Rows.Count; ++k)
                    {
                        a_dr = ds.Tables[0].Rows[k];

                        oRptPropertyOwner = new CRptPropertyOwner_Line();

                        // Expense lines have no agent and no percentage. Gross, net and owner
                        // share all equal the input amount, in the country currency, with no
                        // exchange rate set.
                        oRptPropertyOwner.bPaid = Convert.ToBoolean(a_dr["bPaid"]);
                        oRptPropertyOwner.cPrice_0 = oRptPropertyOwner.cPrice_1 = oRptPropertyOwner.cGrossPrice = Convert.ToDecimal(a_dr["cInputAmount"]);
                        oRptPropertyOwner.cPropOwner_1 = oRptPropertyOwner.cPropOwner_0 = oRptPropertyOwner.cPrice_1;
                        oRptPropertyOwner.dtEnd = oRptPropertyOwner.dtStart = Convert.ToDateTime(a_dr["dtValue"]);
                        oRptPropertyOwner.eRptPropOwnerLineType = eRptPropOwnerLineType_t.Expense;
                        oRptPropertyOwner.iCurrency = _Token.iCountryCurrency;
                        oRptPropertyOwner.iExtraId = Convert.ToInt16(a_dr["iExpenseId"]);
                        oRptPropertyOwner.iItemId = Convert.ToInt16(a_dr["iItemId"]);
                        oRptPropertyOwner.iOrderId = 0;
                        oRptPropertyOwner.iPropOwnerId = Convert.ToInt16(a_dr["iPropertyOwner_ClientId"]);
                        oRptPropertyOwner.iRoomId = Convert.ToInt16(a_dr["iRoomId"]);
                        oRptPropertyOwner.iRoomsGroup = Convert.ToInt16(a_dr["iRoomsGroup"]);
                        oRptPropertyOwner.iSubItemId = Convert.ToInt32(a_dr["iSubItemId"]);
                        oRptPropertyOwner.sRoomName = a_dr["sSubItemName"].ToString();
                        oRptPropertyOwner.sSIName = a_dr["sRoomName"].ToString();
                        oRptPropertyOwner.sDesc = a_dr["sDesc"].ToString();
                        // iAddsLineId holds the expense line id here, not an extras line id.
                        oRptPropertyOwner.iAddsLineId = Convert.ToInt32(a_dr["iLineId"]);

                        //v8.0.23
                        if (a_dr["sRemark"].ToString().Length > 0)
                        {
                            // A non-empty remark is appended to the description after " - ".
                            oRptPropertyOwner.sDesc = oRptPropertyOwner.sDesc + " - " + a_dr["sRemark"].ToString();
                        }

                        _lst.Add(oRptPropertyOwner);
                    }
                }

                //==============================================
                //Maintenance

                sSql = _mdb.SQLQuery("RoomMaintenance");
                // The maintenance query is the fifth tilde-separated segment of the
                // "RoomMaintenance" text.
                sSql = sSql.Split('~')[4];
                sSql = sSql.Replace("@bHeadOffice", (bHeadOffice ? "1" : "0"));
                sSql = sSql.Replace("@iItemId", _Token.iItemId.ToString());
                sSql = sSql.Replace("@iSubItemId", "0");
                if (!chbMaintCosImportCurrentMonth)
                {
                    sSql = sSql.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                }
                else
                {
                    sSql = sSql.Replace("@dtStart", (dtStart.AddMonths(-3)).ToString("yyyy-MM-dd"));
                }
                sSql = sSql.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));

                ds = _mdb.ds(sSql);

                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int k = 0; k < ds.Tables[0].Rows.Count; ++k)
                    {
                        a_dr = ds.Tables[0].Rows[k];

                        oRptPropertyOwner = new CRptPropertyOwner_Line();

                        oRptPropertyOwner.bPaid = Convert.ToBoolean(a_dr["bPaid"]);
                        // Like expenses, a maintenance cost is taken whole as gross, net and owner
                        // share.
                        oRptPropertyOwner.cPrice_0 = oRptPropertyOwner.cPrice_1 = oRptPropertyOwner.cGrossPrice = Convert.ToDecimal(a_dr["cCost"]);
                        
                        //v8.0.23 20170213
                        oRptPropertyOwner.cPropOwner_1 = oRptPropertyOwner.cPropOwner_0 = oRptPropertyOwner.cPrice_1;

                        oRptPropertyOwner.dtEnd = oRptPropertyOwner.dtStart = Convert.ToDateTime(a_dr["dtValue"]);
                        // The Maint type makes ds() copy sDesc into the description column.
                        oRptPropertyOwner.eRptPropOwnerLineType = eRptPropOwnerLineType_t.Maint;
                        oRptPropertyOwner.iCurrency = _Token.iCountryCurrency;
                        oRptPropertyOwner.iItemId = Convert.ToInt16(a_dr["iItemId"]);
                        oRptPropertyOwner.iOrderId = 0;
                        oRptPropertyOwner.iPropOwnerId = Convert.ToInt16(a_dr["iPropertyOwner_ClientId"]);
                        oRptPropertyOwner.iRoomId = Convert.ToInt16(a_dr["iRoomId"]);
                        oRptPropertyOwner.iRoomsGroup = Convert.ToInt16(a_dr["iRoomsGroup"]);
                        oRptPropertyOwner.iSubItemId = Convert.ToInt32(a_dr["iSubItemId"]);
                        oRptPropertyOwner.sRoomName = a_dr["sSubItemName"].ToString();
                        oRptPropertyOwner.sSIName = a_dr["sRoomName"].ToString();
                        oRptPropertyOwner.sDesc = a_dr["sDesc"].ToString();
                        oRptPropertyOwner.iAddsLineId = Convert.ToInt32(a_dr["iLineId"]);
                        
                        _lst.Add(oRptPropertyOwner);
                    }
                }
            }
            catch (Exception)
            {
                // Every failure is reported only through the false return, and the exception
                // itself is discarded.
                bRes = false;
            }
            finally
            {
                _mdb.bKeepConnOpen = false;
            }
            // Callers should check the result before calling ds(), since a failed Fill can leave
            // _lst partly filled.
            return bRes;
        }

        //--------------------------------------------------------------------------------------    
        public DataSet ds()
        {
            // The table is always named "StatTable". Its columns are fixed here, and rows are
            // added only for lines that pass the filter below.
            DataSet ds = new DataSet();

            DataTable a_dt = new DataTable("StatTable");
            ds.Tables.Add(a_dt);

            try
            {
                ds.Tables[0].Columns.Add("iLineType", typeof(Int16));
                ds.Tables[0].Columns.Add("iItemId", typeof(Int16));
                ds.Tables[0].Columns.Add("iOrderId", typeof(int));
                //===
                ds.Tables[0].Columns.Add("iSubItemId", typeof(int));
                ds.Tables[0].Columns.Add("iRoomId", typeof(Int16));
                ds.Tables[0].Columns.Add("sRoomId", typeof(int));
                //===
                ds.Tables[0].Columns.Add("sSubItemName", typeof(String));
                ds.Tables[0].Columns.Add("iCurrency", typeof(Int16));
                ds.Tables[0].Columns.Add("iCountryCurrency", typeof(Int16));
                ds.Tables[0].Columns.Add("cGrossPrice", typeof(Decimal));
                ds.Tables[0].Columns.Add("cAgent_1", typeof(Decimal));
                ds.Tables[0].Columns.Add("cPrice_1", typeof(Decimal));
                // The two per-night averages are stored as formatted strings, unlike the decimal
                // amount columns.
                ds.Tables[0].Columns.Add("cAveragePricePerNight_0", typeof(String));
                ds.Tables[0].Columns.Add("cAveragePricePerNight_1", typeof(String));
                ds.Tables[0].Columns.Add("cPrice_0", typeof(Decimal));
                ds.Tables[0].Columns.Add("cPropertyOwner_1", typeof(Decimal));
                ds.Tables[0].Columns.Add("cPropertyOwner_0", typeof(Decimal));
                ds.Tables[0].Columns.Add("sDesc", typeof(String));
                ds.Tables[0].Columns.Add("iReservationLineId", typeof(int));
                ds.Tables[0].Columns.Add("iAddsLineId", typeof(int));
                ds.Tables[0].Columns.Add("iClientId", typeof(int));
                ds.Tables[0].Columns.Add("iAgentId", typeof(int));

                ds.Tables[0].Columns.Add("sClientName", typeof(String));
                ds.Tables[0].Columns.Add("sAgentName", typeof(String));
                ds.Tables[0].Columns.Add("dtStart", typeof(DateTime));
                ds.Tables[0].Columns.Add("idtStart1", typeof(int));
                ds.Tables[0].Columns.Add("dtEnd", typeof(DateTime));
                ds.Tables[0].Columns.Add("dtValue", typeof(DateTime));
                ds.Tables[0].Columns.Add("iNights", typeof(Int16));
                ds.Tables[0].Columns.Add("iPropertyOwnerId", typeof(int));
                ds.Tables[0].Columns.Add("cPropertyOwnerPercent", typeof(decimal));
                ds.Tables[0].Columns.Add("iRoomsGroup", typeof(Int16));
                // bPaid is stored as 0 or 1 rather than as a boolean.
                ds.Tables[0].Columns.Add("bPaid", typeof(Int16));

                ds.Tables[0].Columns.Add("sPropertyOwnerRemark", typeof(String));
                ds.Tables[0].Columns.Add("iPropertyOwnerRemarkLength", typeof(int));
            }
            catch { }

            DataRow dr;
            for (Int16 i = 0; i < _lst.Count; i++)
            {
                CRptPropertyOwner_Line oCRptPropertyOwner_Line = _lst[i];

                // Extra lines whose owner share stayed 0 are left out of the output. Every other
                // line type is always added.
                bool bAdd = true;
                //----------------------
                if (oCRptPropertyOwner_Line.eRptPropOwnerLineType == eRptPropOwnerLineType_t.Extra
                    && oCRptPropertyOwner_Line.cPropOwner_1 == 0)
                {
                    bAdd = false;
                }

                //----------------------
                if (bAdd)
                {
                    try
                    {
                        dr = ds.Tables[0].NewRow();
                        dr["iLineType"] = (int)oCRptPropertyOwner_Line.eRptPropOwnerLineType;
                        dr["iItemId"] = oCRptPropertyOwner_Line.iItemId;
                        dr["iSubItemId"] = oCRptPropertyOwner_Line.iSubItemId;
                        dr["iOrderId"] = oCRptPropertyOwner_Line.iOrderId;
                        dr["iRoomId"] = oCRptPropertyOwner_Line.iRoomId;
                        try
                        {
                            // Builds a combined id by string concatenation: item 12 and room 5
                            // give "1205", or 1205. If the result does not fit in an int, the
                            // catch falls back to the room id alone.
                            dr["sRoomId"] = Convert.ToInt32(oCRptPropertyOwner_Line.iItemId + "0" + oCRptPropertyOwner_Line.iRoomId);
                        }
                        catch
                        {
                            dr["sRoomId"] = Convert.ToInt32(oCRptPropertyOwner_Line.iRoomId);
                        }

                        dr["iSubItemId"] = oCRptPropertyOwner_Line.iSubItemId;
                        // Lines with a room show "sub item - room". Block lines show only the sub
                        // item label.
                        dr["sSubItemName"] = oCRptPropertyOwner_Line.sSIName + (oCRptPropertyOwner_Line.iRoomId > 0 ? " - " : "") + oCRptPropertyOwner_Line.sRoomName;

                        // Lina lines match no case here, so their sDesc column stays empty.
                        switch (oCRptPropertyOwner_Line.eRptPropOwnerLineType)
                        {
                            case eRptPropOwnerLineType_t.Extra:
                                CExtrasList objCExtrasList;
                                if (_lstItems_lstExtras.ContainsKey(oCRptPropertyOwner_Line.iItemId))
                                {
                                    objCExtrasList = _lstItems_lstExtras[oCRptPropertyOwner_Line.iItemId];
                                }
                                else
                                {
                                    objCExtrasList = new CExtrasList(new CDBInterface(_mdb));
                                    // This uses the same cache as Fill, so an item already loaded
                                    // there reuses that list, which was loaded with the apartment
                                    // item type.
                                    objCExtrasList.LoadFromDB(oCRptPropertyOwner_Line.iItemId, _Token.eLang);
                                    //
                                    _lstItems_lstExtras.Add(oCRptPropertyOwner_Line.iItemId, objCExtrasList);
                                }
                               
                                // An extra id that the list does not contain throws here, and the
                                // catch below then fails the whole table.
                                dr["sDesc"] = objCExtrasList.GetExtraBy_iExtraId(oCRptPropertyOwner_Line.iExtraId).sDesc;
                                break;
                            case eRptPropOwnerLineType_t.Expense:
                            case eRptPropOwnerLineType_t.Maint:
                                dr["sDesc"] = oCRptPropertyOwner_Line.sDesc;
                                break;
                        }

                        dr["iPropertyOwnerId"] = oCRptPropertyOwner_Line.iPropOwnerId;
                        dr["iRoomsGroup"] = oCRptPropertyOwner_Line.iRoomsGroup;
                        dr["iReservationLineId"] = oCRptPropertyOwner_Line.iReservationsLineId;
                        dr["iAddsLineId"] = oCRptPropertyOwner_Line.iAddsLineId;
                        dr["iAgentId"] = oCRptPropertyOwner_Line.iAgentId;
                        dr["iClientId"] = oCRptPropertyOwner_Line.iClientId;
                        dr["sClientName"] = oCRptPropertyOwner_Line.sClientName;
                        dr["dtStart"] = oCRptPropertyOwner_Line.dtStart;
                        // Stores the start as a day count from the base date in the code, giving
                        // an integer that sorts in date order.
                        dr["idtStart1"] = (oCRptPropertyOwner_Line.dtStart - Convert.ToDateTime("2001-01-01")).Days;
                        dr["dtEnd"] = oCRptPropertyOwner_Line.dtEnd;
                        dr["dtValue"] = oCRptPropertyOwner_Line.dtStart;
                        dr["iNights"] = oCRptPropertyOwner_Line.iNights;
                        dr["iCurrency"] = oCRptPropertyOwner_Line.iCurrency;
                        dr["iCountryCurrency"] = _Token.iCountryCurrency;
                        // Amounts are formatted with "N0" before being stored, so each is rounded
                        // to a whole number.
                        dr["cGrossPrice"] = oCRptPropertyOwner_Line.cGrossPrice.ToString("N0");
                        dr["cAgent_1"] = oCRptPropertyOwner_Line.cAgent_1.ToString("N0");
                        dr["cPrice_1"] = oCRptPropertyOwner_Line.cPrice_1.ToString("N0"); ;
                        // Average per night divides the gross by the nights, treating 0 nights as
                        // 1. For example, 900 over 3 nights gives 300. Non-Lina lines keep the
                        // full amount.
                        dr["cAveragePricePerNight_0"] = (oCRptPropertyOwner_Line.cGrossPrice / (oCRptPropertyOwner_Line.iNights == 0 ? 1 : oCRptPropertyOwner_Line.iNights)).ToString("N0");
                        // This variant multiplies the gross by the exchange rate before dividing
                        // by the nights.
                        dr["cAveragePricePerNight_1"] = (oCRptPropertyOwner_Line.cGrossPrice * oCRptPropertyOwner_Line.cExchangeRate / (oCRptPropertyOwner_Line.iNights == 0 ? 1 : oCRptPropertyOwner_Line.iNights)).ToString("N0");
                        dr["cPrice_0"] = oCRptPropertyOwner_Line.cPrice_0.ToString("N0");
                        dr["cPropertyOwner_1"] = oCRptPropertyOwner_Line.cPropOwner_1.ToString("N0");
                        dr["cPropertyOwner_0"] = oCRptPropertyOwner_Line.cPropOwner_0.ToString("N0");
                        dr["bPaid"] = (oCRptPropertyOwner_Line.bPaid ? 1 : 0);
                        dr["sPropertyOwnerRemark"] = oCRptPropertyOwner_Line.sRemark;
                        // Stores the remark length so that a report can test whether a remark
                        // exists.
                        dr["iPropertyOwnerRemarkLength"] = oCRptPropertyOwner_Line.sRemark.Length.ToString();

                        ds.Tables[0].Rows.Add(dr);
                    }
                    catch (Exception ex)
                    {
                        // a line that can't be shown fails the report, with the reason
                        CLogger.LogErr("CRptPropertyOwner.ds", ex);
                        // Any row failure is logged and discards the whole data set, so the caller
                        // gets null and not a partial table.
                        ds = null;
                        break;
                    }
                }
            }

            // Returns null after a row failure. Otherwise it returns the data set with one table.
            return ds;
        }

        //--------------------------------------------------------------------------------------    
        // complicate because maintenance is not linked to order but to a job on specific room
        private void Fill_lstRoomInfo()
        {
            // Rebuilt from scratch each time it is called, though Fill calls it only while the
            // lookup is still null.
            _lstRoomInfo = new Dictionary<string, ST_RoomInfo>();

            string sSql = _mdb.SQLQuery("Misc");
            // The room query is segment 30 of the tilde-separated "Misc" query text, bound only to
            // the token's item id.
            sSql = sSql.Split('~')[30];
            sSql = sSql.Replace("@iItemId", _Token.iItemId.ToString());

            DataSet ds = _mdb.ds(sSql);

            for (int i = 0; i < ds.Tables[0].Rows.Count; ++i)
            {
                DataRow dr = ds.Tables[0].Rows[i];

                ST_RoomInfo oST_RoomInfo = new ST_RoomInfo();
                oST_RoomInfo.iItemId = Convert.ToInt16(dr["iItemId"]);
                oST_RoomInfo.iSubItemId = Convert.ToInt32(dr["iSubItemId"]);
                oST_RoomInfo.iRoomId = Convert.ToInt16(dr["iRoomId"]);
                oST_RoomInfo.cPropertyOwnerPercent = Convert.ToDecimal(dr["cPropertyOwnerPercent"]);
                oST_RoomInfo.cManagementFee = Convert.ToDecimal(dr["cManagementFee"]);
                oST_RoomInfo.iPropertyOwnerId = Convert.ToInt32(dr["iPropertyOwnerId"]);
                oST_RoomInfo.iRoomGroup = Convert.ToInt16(dr["iRoomGroup"]);
                oST_RoomInfo.sRoomName = dr["sRoomName"].ToString();
                oST_RoomInfo.sSIName = dr["sSubItemName"].ToString();

                // The key matches the one built in Fill. A repeated item and room pair makes Add
                // throw, and the exception reaches the caller through Fill's outer catch.
                _lstRoomInfo.Add(oST_RoomInfo.iItemId.ToString() + "~" + oST_RoomInfo.iRoomId.ToString(), oST_RoomInfo);
            }
        }
    }
}
