/*
 * Declares two plain data holders, a line header and a cell, made only of public fields with no
 * methods, so every value is set and read by the code that uses them.
 */
using System;

namespace MidaLia
{
    #region CWorkersBoard_LineHeader Class

    internal class CWorkersBoard_LineHeader
    {
        public short iItemId;
        public int iWorkerId;
        public string sName;
        /// <summary>
        /// An untyped list whose items come back as object and need a cast; it stays null until
        /// assigned because it has no initializer.
        /// </summary>
        public System.Collections.ArrayList lstCells;
        public bool bIsEven;
        /// <summary>
        /// Starts as an empty string rather than null, unlike sName.
        /// </summary>
        public string sColor = "";
    }

    #endregion

    #region CWorkersBoard_Cell Class

    internal class CWorkersBoard_Cell
    {
        /// <summary>
        /// Defaults to 1 rather than 0, while every other numeric field starts at zero.
        /// </summary>
        public short iColspan = 1;
        public string sTreatColor = "";
        public bool bNotInUse;
        public bool bSkipThisCellOnXmlCreate;
        public int iHour;
        public int iMinutes;
        public short iItemId;
        public int iOrderId;
        public int iAddsLineId;
        public short iIndex;
        public short iActivityItemId;
        public short iActivityId;
        public int iTreatId;
        public int iWorkerId;
        public short iExtraId;
        public short iQty;
        public short iAddsQty;
        /// <summary>
        /// Unset DateTime fields hold DateTime.MinValue.
        /// </summary>
        public DateTime dtStart;
        public DateTime dtEnd;
        public string sClientName;
        public string sTreatDesc;
        public string sActivityDesc;
        public short iActivityType;
        public short iRoomStatus;
        public bool bCoupon;
        public bool bCouponRecieved;
        public bool bPaid;
        public string sRemark;
        public string sAddsRemark;

    }

    #endregion
}
