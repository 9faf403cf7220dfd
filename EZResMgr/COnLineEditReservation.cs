/*
 * Holds one order of the station's database in the shape that CMakeRes.Copy turns into the online
 * service's form. Fill reads the Orders row, every Reservations line and every Adds row under the
 * one key. It sets the header fields and builds lstSubItems, attaching each extra to the line its
 * iReservationLineId names; any other extra goes to lstAdds. Unlike CMakeRes.FillReservation, no
 * status filter is applied, and each extra keeps its iLineStatus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    /// <summary>An order as the station holds it (Orders, its lines in Reservations and its extras in Adds), to be sent to the online service.</summary>
    public class COnLineEditReservation
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        public short iItemId;
        public int iOrderId;
        public eOrderLineType_t eLineType;
        public int iClientId;
        public short iPriceLevel;
        public DateTime dtStart;
        public decimal cPrice;
        public List<CSubItem> lstSubItems = new List<CSubItem>();
        public List<CAdd> lstAdds = new List<CAdd>();
        /// <summary>
        /// Both lists stay null until a caller sets them. Copy skips them while null and otherwise
        /// sends the iLineId of each element.
        /// </summary>
        public ArrayList lstLinesToDelete;
        public ArrayList lstExtrasToDelete;

        public COnLineEditReservation(short a_iItemId, CInfoToken a_Token, CMdb a_mdb)
        {
            iItemId = a_iItemId;
            _Token = a_Token;
            _mdb = a_mdb;
        }

        /// <summary>Reads order iOrderId of iItemId with its lines (dsCurLine gets them) and extras; false where there is no such order.</summary>
        public bool Fill(short iParentItemId, short a_iItemId, eOrderLineType_t a_eLineType, int a_iOrderId, short iLang, ref DataSet dsCurLine, bool bMonthlyPayments)
        {
            // Same key shape as in CMakeRes: item 3, order 1205 and line type 0 give " WHERE
            // iItemId = 3 AND iOrderId = 1205 AND iLineType = 0".
            string sKey = " WHERE iItemId = " + a_iItemId.ToString() + " AND iOrderId = " + a_iOrderId.ToString() + " AND iLineType = " + ((int)a_eLineType).ToString();
            DataSet ds = _mdb.ds("SELECT * FROM Orders" + sKey);
            // dsCurLine is assigned before the check, so through ref the caller gets the lines
            // even when Fill answers false.
            dsCurLine = _mdb.ds("SELECT * FROM Reservations" + sKey + " ORDER BY iLineId");
            DataSet dsAdds = _mdb.ds("SELECT * FROM Adds" + sKey + " ORDER BY iLineId");
            // On false, no field or list of this object has been changed yet.
            if (ds == null || dsCurLine == null || dsAdds == null || ds.Tables[0].Rows.Count == 0)
                return false;
            DataRow dr = ds.Tables[0].Rows[0];
            iItemId = a_iItemId;
            iOrderId = a_iOrderId;
            eLineType = a_eLineType;
            iClientId = dr.IsNull("iClientId") ? 0 : Convert.ToInt32(dr["iClientId"]);
            iPriceLevel = dr.IsNull("iPriceLevel") ? (short)0 : Convert.ToInt16(dr["iPriceLevel"]);
            dtStart = dr.IsNull("dtStart") ? EZMisc.CMisc.dt20000101() : Convert.ToDateTime(dr["dtStart"]);
            cPrice = EZMisc.CMisc.ToDecimal(dr["cPrice"]);
            // Cleared, so a second Fill replaces rather than adds.
            lstSubItems.Clear();
            lstAdds.Clear();
            // Takes all lines whatever their status, ordered by iLineId.
            foreach (DataRow drLine in dsCurLine.Tables[0].Rows)
            {
                CSubItem sub = new CSubItem();
                sub.iItemId = a_iItemId;
                sub.iLineId = Convert.ToInt32(drLine["iLineId"]);
                sub.iOrderId = a_iOrderId;
                sub.iSubItemId = drLine.IsNull("iSubItemId") ? 0 : Convert.ToInt32(drLine["iSubItemId"]);
                sub.iRoomId = drLine.IsNull("iRoomId") ? (short)0 : Convert.ToInt16(drLine["iRoomId"]);
                sub.dtStart = Convert.ToDateTime(drLine["dtStart"]);
                sub.dtEnd = Convert.ToDateTime(drLine["dtEnd"]);
                // Unlike the columns around them, iAdults and iChilds have no null fallback.
                // Convert.ToInt16 throws on DBNull, and Fill has no catch.
                sub.iAdults = Convert.ToInt16(drLine["iAdults"]);
                sub.iChilds = Convert.ToInt16(drLine["iChilds"]);
                sub.cPrice = EZMisc.CMisc.ToDecimal(drLine["cPrice"]);
                sub.iClientId = drLine.IsNull("iClientId") ? 0 : Convert.ToInt32(drLine["iClientId"]);
                sub.sRemark = drLine["sRemark"].ToString();
                lstSubItems.Add(sub);
            }
            foreach (DataRow drAdd in dsAdds.Tables[0].Rows)
            {
                CAdd add = new CAdd();
                add.iItemId = a_iItemId;
                add.iLineId = Convert.ToInt32(drAdd["iLineId"]);
                add.iReservationLineId = drAdd.IsNull("iReservationLineId") ? 0 : Convert.ToInt32(drAdd["iReservationLineId"]);
                add.iExtraId = drAdd.IsNull("iExtraId") ? (short)0 : Convert.ToInt16(drAdd["iExtraId"]);
                // A null quantity counts as 0 here, where FillReservation takes 1.
                add.iQty = drAdd.IsNull("iQty") ? (short)0 : Convert.ToInt16(drAdd["iQty"]);
                add.cPrice = EZMisc.CMisc.ToDecimal(drAdd["cPrice"]);
                add.iLineStatus = drAdd.IsNull("iLineStatus") ? (short)0 : Convert.ToInt16(drAdd["iLineStatus"]);
                add.sRemark = drAdd["sRemark"].ToString();
                // An extra whose line is not among those read, or whose line id is 0, becomes an
                // order-level extra.
                CSubItem oLine = lstSubItems.Find(x => x.iLineId == add.iReservationLineId);
                if (oLine != null)
                    oLine.lstAdds.Add(add);
                else
                    lstAdds.Add(add);
            }
            return true;
        }
    }
}
