using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using EZCommon;
using EZdb;
using EZMisc;
using EZResMgr.Forms;

namespace EZResMgr
{
    public static class CMakeRes
    {
        /// <summary>Adds the cash register's lines to the order (to line iReservationsLineId where it is one) as extras (Adds), valued today.</summary>
        public static bool AddExtrasToReservation(eCallerOrigion_t eCaller, CInfoToken _Token, CWebService WS, CMdb _mdb, short iItemId, int iOrderId, eOrderLineType_t eLineType,
            int iReservationsLineId, ref List<CCashRegItem> lstItems)
        {
            bool bRetVal = true;
            try
            {
                foreach (CCashRegItem oItem in lstItems)
                {
                    EzSqlParam[] aParams = new EzSqlParam[] {
                        new EzSqlParam(SqlDbType.SmallInt, iItemId, "@iItemId"),
                        new EzSqlParam(SqlDbType.Int, iOrderId, "@iOrderId"),
                        new EzSqlParam(SqlDbType.SmallInt, (short)eLineType, "@iLineType"),
                        new EzSqlParam(SqlDbType.Int, Math.Max(0, iReservationsLineId), "@iReservationLineId"),
                        new EzSqlParam(SqlDbType.SmallInt, oItem.iExtraId, "@iExtraId"),
                        new EzSqlParam(SqlDbType.SmallInt, oItem.iQty, "@iQty"),
                        new EzSqlParam(SqlDbType.Money, oItem.cPrice, "@cPrice"),
                        new EzSqlParam(SqlDbType.DateTime, EZCommon.dt.Now().Date, "@dtValue") };
                    bRetVal = bRetVal && _mdb.ExecuteNonQuery("INSERT INTO Adds (iItemId, iOrderId, iLineType, iReservationLineId, iExtraId, iQty, cPrice, iLineStatus, dtValue) " +
                        "VALUES (@iItemId, @iOrderId, @iLineType, @iReservationLineId, @iExtraId, @iQty, @cPrice, 1, @dtValue)", aParams);
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CMakeRes.AddExtrasToReservation", ex);
                bRetVal = false;
            }
            return bRetVal;
        }

        /// <summary>The details of client iClientId of iItemId into Client; false where there is no such client.</summary>
        public static bool FillClientDetails(BCDBInterface DBInterface, short iItemId, int iClientId, ref CClient Client)
        {
            if (Client == null)
                Client = new CClient(((CDBInterface)DBInterface).mdb);
            return Client.Fill(DBInterface, iItemId, iClientId);
        }

        /// <summary>The order as the online service takes it: its header, its lines and extras, and what is to be cancelled.</summary>
        public static wsZimClientReservation Copy(COnLineEditReservation Res, bool bQuotation, FormMode_t eFormMode, bool bFillActivities, bool bMonthlyPayments)
        {
            wsZimClientReservation wsRes = new wsZimClientReservation();
            wsRes.Header.iItemId = Res.iItemId;
            wsRes.Header.iOrderId = Res.iOrderId;
            wsRes.Header.iLineType = (short)Res.eLineType;
            wsRes.Header.iClientId = Res.iClientId;
            wsRes.Header.iPriceLevel = Res.iPriceLevel;
            wsRes.Header.dtStart = Res.dtStart;
            wsRes.Header.cPrice = Res.cPrice;
            wsRes.lstLines.AddRange(Res.lstSubItems);
            wsRes.lstAdds.AddRange(Res.lstAdds);
            foreach (CSubItem sub in Res.lstSubItems)
                wsRes.lstAdds.AddRange(sub.lstAdds);
            if (Res.lstLinesToDelete != null)
                foreach (CSubItem sub in Res.lstLinesToDelete)
                    wsRes.lstLinesToDelete.Add(sub.iLineId);
            if (Res.lstExtrasToDelete != null)
                foreach (CAdd add in Res.lstExtrasToDelete)
                    wsRes.lstExtrasToDelete.Add(add.iLineId);
            return wsRes;
        }
    }
}
