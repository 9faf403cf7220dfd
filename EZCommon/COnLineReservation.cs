/*
 * Turns an order that comes from outside into rows of the property's database: MakeReservation
 * writes one Orders row, then one Reservations row for each line in lstSubItems, all under one new
 * order number. The order and its lines share iItemId, eLineType, the new number and dtCreated,
 * while each row's dtUpdate is the time of its own insert. Fields left unset on a line (dates,
 * client) fall back to the order's values. The new number is put into iOrderId and the response
 * only when every insert succeeded; an empty line list, a failed insert or an exception returns
 * the response without it.
 */
using System;
using System.Data;
using System.Globalization;
using EZdb;
using EZMisc;

namespace EZCommon
{
    /// <summary>
    /// A reservation that comes from outside (a booking channel, an agent, an import): its order's details and
    /// lines, made at once into the property's orders (Orders, Reservations) under the next order number.
    /// </summary>
    public class COnLineReservation : CReservation
    {
        private CInfoToken _Token;
        /// <summary>
        /// The database that MakeReservation writes to, given at construction.
        /// </summary>
        private CMdb _mdb;

        /// <summary>
        /// The property key written into the Orders row and into every Reservations row.
        /// </summary>
        public short iItemId;
        public eOrderLineType_t eLineType = eOrderLineType_t.Reservation;
        public int iClientId;
        public string sAgentOrderId = "";
        /// <summary>
        /// The order's start date as text, read with the invariant culture; if it does not parse,
        /// the first line's dtStart is used instead.
        /// </summary>
        public string sDate = "";
        /// <summary>
        /// Also sets the default last night of a line that has no dtEnd.
        /// </summary>
        public short iNights;
        /// <summary>
        /// Zero or less means the number of lines is stored as the order's room count.
        /// </summary>
        public short iRooms;
        public bool bPriceWithNoVat;
        public short iCurrency;
        public decimal cPrice;
        public decimal cVat;
        public short iAgentId;
        public short iAdvertiserId;
        public short iBoardBase;
        public string sPrivateRemark = "";
        public string sGroupName = "";
        /// <summary>
        /// Taken when the object is made, so the order and all its lines get the same dtCreated
        /// however long the inserts take.
        /// </summary>
        public DateTime dtCreated = dt.Now();

        public COnLineReservation(short a_iItemId, CInfoToken a_Token, CMdb a_mdb)
        {
            iItemId = a_iItemId;
            _Token = a_Token;
            _mdb = a_mdb;
        }

        /// <summary>
        /// Returns the response with iOrderId set to the new number only after the order and all
        /// its lines were inserted.
        /// </summary>
        public override wsInsUpdRes_response MakeReservation(int a_iClientId, string a_sRemark, bool bSilent, bool bMonthlyPayCoordination)
        {
            wsInsUpdRes_response oRes = new wsInsUpdRes_response();
            // With no lines nothing is written and a fresh response is returned.
            if (lstSubItems.Count == 0)
                return oRes;
            iClientId = a_iClientId;
            // A null or empty remark keeps the sRemark already set on the object.
            if (!string.IsNullOrEmpty(a_sRemark))
                sRemark = a_sRemark;
            DateTime dtStart;
            if (!DateTime.TryParse(sDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtStart))
                dtStart = lstSubItems[0].dtStart;
            try
            {
                // Kept open across the max query and all the inserts; the finally block sets it
                // back on every path, early returns included.
                _mdb.bKeepConnOpen = true;
                // One above the highest number in Orders, e.g. a highest of 41 gives 42; the same
                // number goes into every row below.
                int iNewOrderId = _mdb.ExecuteIntScalar("SELECT max(iOrderId) FROM Orders") + 1;
                // dtStart goes in as its date only, and iRooms falls back to lstSubItems.Count,
                // e.g. 0 rooms with three lines stores 3.
                EzSqlParam[] aOrder = new EzSqlParam[] {
                    new EzSqlParam(SqlDbType.SmallInt, iItemId, "@iItemId"),
                    new EzSqlParam(SqlDbType.Int, iNewOrderId, "@iOrderId"),
                    new EzSqlParam(SqlDbType.SmallInt, (short)eLineType, "@iLineType"),
                    new EzSqlParam(SqlDbType.Int, iClientId, "@iClientId"),
                    new EzSqlParam(SqlDbType.DateTime, dtCreated, "@dtCreated"),
                    new EzSqlParam(SqlDbType.DateTime, dt.Now(), "@dtUpdate"),
                    new EzSqlParam(SqlDbType.DateTime, dtStart.Date, "@dtStart"),
                    new EzSqlParam(SqlDbType.SmallInt, iNights, "@iNights"),
                    new EzSqlParam(SqlDbType.SmallInt, (short)(iRooms > 0 ? iRooms : lstSubItems.Count), "@iRooms"),
                    new EzSqlParam(SqlDbType.SmallInt, iCurrency, "@iCurrency"),
                    new EzSqlParam(SqlDbType.Money, cPrice, "@cPrice"),
                    new EzSqlParam(SqlDbType.Money, cVat, "@cVat"),
                    new EzSqlParam(SqlDbType.Bit, bPriceWithNoVat, "@bPriceWithNoVat"),
                    new EzSqlParam(SqlDbType.Int, iAgentId, "@iAgentId"),
                    new EzSqlParam(SqlDbType.SmallInt, iAdvertiserId, "@iAdvertiserId"),
                    new EzSqlParam(SqlDbType.SmallInt, iBoardBase, "@iBoardBase"),
                    new EzSqlParam(SqlDbType.NVarChar, sAgentOrderId ?? "", "@sAgentOrderId"),
                    new EzSqlParam(SqlDbType.NText, sRemark ?? "", "@sRemark"),
                    new EzSqlParam(SqlDbType.NText, sPrivateRemark ?? "", "@sPrivateRemark"),
                    new EzSqlParam(SqlDbType.NVarChar, sGroupName ?? "", "@sGroupName") };
                // iStatus is written as the constant 1; if this insert fails the method returns
                // before any line is written.
                if (!_mdb.ExecuteNonQuery("INSERT INTO Orders (iItemId, iOrderId, iLineType, iClientId, iStatus, dtCreated, dtUpdate, dtStart, iNights, iRooms, iCurrency, cPrice, cVat, " +
                    "bPriceWithNoVat, iAgentId, iAdvertiserId, iBoardBase, sAgentOrderId, sRemark, sPrivateRemark, sGroupName) VALUES (@iItemId, @iOrderId, @iLineType, @iClientId, 1, " +
                    "@dtCreated, @dtUpdate, @dtStart, @iNights, @iRooms, @iCurrency, @cPrice, @cVat, @bPriceWithNoVat, @iAgentId, @iAdvertiserId, @iBoardBase, @sAgentOrderId, @sRemark, @sPrivateRemark, @sGroupName)", aOrder))
                    return oRes;
                foreach (CSubItem oLine in lstSubItems)
                {
                    // DateTime.MinValue marks a start left unset; such a line starts on the
                    // order's start date.
                    DateTime dtLineStart = oLine.dtStart == DateTime.MinValue ? dtStart.Date : oLine.dtStart;
                    // An unset last night is start plus iNights minus one, never before the start:
                    // 3 nights gives start + 2 days, 0 or 1 night gives the start itself.
                    DateTime dtLineEnd = oLine.dtEnd == DateTime.MinValue ? dtStart.Date.AddDays(Math.Max(0, iNights - 1)) : oLine.dtEnd;
                    // A line whose iClientId is zero or less takes the order's client.
                    EzSqlParam[] aLine = new EzSqlParam[] {
                        new EzSqlParam(SqlDbType.SmallInt, iItemId, "@iItemId"),
                        new EzSqlParam(SqlDbType.Int, iNewOrderId, "@iOrderId"),
                        new EzSqlParam(SqlDbType.SmallInt, (short)eLineType, "@iLineType"),
                        new EzSqlParam(SqlDbType.SmallInt, oLine.iResLineId, "@iResLineId"),
                        new EzSqlParam(SqlDbType.Int, oLine.iSubItemId, "@iSubItemId"),
                        new EzSqlParam(SqlDbType.SmallInt, oLine.iRoomId, "@iRoomId"),
                        new EzSqlParam(SqlDbType.SmallInt, oLine.iRoomStatus, "@iRoomStatus"),
                        new EzSqlParam(SqlDbType.DateTime, dtLineStart, "@dtStart"),
                        new EzSqlParam(SqlDbType.DateTime, dtLineEnd, "@dtEnd"),
                        new EzSqlParam(SqlDbType.SmallInt, oLine.iAdults, "@iAdults"),
                        new EzSqlParam(SqlDbType.SmallInt, oLine.iChilds, "@iChilds"),
                        new EzSqlParam(SqlDbType.SmallInt, oLine.iInfants, "@iInfants"),
                        new EzSqlParam(SqlDbType.Money, oLine.cPrice, "@cPrice"),
                        new EzSqlParam(SqlDbType.Bit, oLine.bCoupon, "@bCoupon"),
                        new EzSqlParam(SqlDbType.Int, oLine.iClientId > 0 ? oLine.iClientId : iClientId, "@iClientId"),
                        new EzSqlParam(SqlDbType.NText, oLine.sRemark ?? "", "@sRemark"),
                        new EzSqlParam(SqlDbType.NVarChar, oLine.sCheckInTime ?? "", "@sCheckInTime"),
                        new EzSqlParam(SqlDbType.NVarChar, oLine.sCheckOutTime ?? "", "@sCheckOutTime"),
                        new EzSqlParam(SqlDbType.DateTime, dtCreated, "@dtCreated"),
                        new EzSqlParam(SqlDbType.DateTime, dt.Now(), "@dtUpdate") };
                    // iStatus and iLineStatus are written as 1; a failed insert returns at once,
                    // so the response carries no order number from this call.
                    if (!_mdb.ExecuteNonQuery("INSERT INTO Reservations (iItemId, iOrderId, iLineType, iResLineId, iSubItemId, iRoomId, iRoomStatus, dtStart, dtEnd, iStatus, iLineStatus, " +
                        "iAdults, iChilds, iInfants, cPrice, bCoupon, iClientId, sRemark, sCheckInTime, sCheckOutTime, dtCreated, dtUpdate) VALUES (@iItemId, @iOrderId, @iLineType, @iResLineId, " +
                        "@iSubItemId, @iRoomId, @iRoomStatus, @dtStart, @dtEnd, 1, 1, @iAdults, @iChilds, @iInfants, @cPrice, @bCoupon, @iClientId, @sRemark, @sCheckInTime, @sCheckOutTime, @dtCreated, @dtUpdate)", aLine))
                        return oRes;
                }
                // Set on both the base class's iOrderId and the response, reached only when every
                // insert returned true.
                iOrderId = oRes.iOrderId = iNewOrderId;
            }
            catch (Exception ex)
            {
                // The exception is logged and the response goes back without the number.
                CLogger.LogErr("COnLineReservation.MakeReservation", ex);
            }
            finally
            {
                // In finally so the flag is cleared after success, an early return or an exception
                // alike.
                _mdb.bKeepConnOpen = false;
            }
            return oRes;
        }
    }
}
