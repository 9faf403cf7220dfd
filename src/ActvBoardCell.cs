/*
 * Plain data holders for an activity board: a header groups the lines of one activity item, each
 * line holds a list of cells, and each cell carries the order, reservation, treatment, worker,
 * extra and room details for one start time spanning iColspan columns. Only the header derives
 * values from its fields: a composite key and a count of rows to display.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;

using EZCommon;
using EZMisc;
using EZMiscForms;
using EZdb;

namespace MidaLia
{
	internal class CActvBoardLineHeader
	{
		public short iItemId;
		public short iActivityItemId;
		public short iActivityId;
		public string sDesc;
		public short iQty;
		public bool bIsEven;
		public List<CActvBoardLine> lstLines;
		public int iSubItemId;
		public short iRoomId;
		
		/// <summary>
		/// An activity counts as in-room when it has a positive sub-item id; zero or a negative
		/// value means it does not.
		/// </summary>
		public bool bInRoomActivity
		{
			get
			{
				return iSubItemId > 0;
			}
		}
		/// <summary>
		/// Joins four ids with semicolons, e.g. activity item 3, activity 12, sub-item 0, room 5
		/// give "3;12;0;5", so headers with the same four ids get the same key.
		/// </summary>
		public string sKey
		{
			get
			{
				return "" + iActivityItemId + ";" + iActivityId + ";" + iSubItemId + ";" + iRoomId;
			}
		}

        /// <summary>
        /// With no lines, or five or fewer, this is just iQty. Otherwise it scans lines from index
        /// 4 and stops just past the first line whose bEmpty is true. For example, with 8 lines
        /// where index 6 is the first empty one, i ends at 7. If no line from index 4 on is empty,
        /// the result is lstLines.Count.
        /// </summary>
        public int iRowDisplay
        {
            get
            {
                if (lstLines == null || iQty <= 5)
                {
                    return iQty;
                }
                bool bHasData = false;
                int i = 4;
                while (i < lstLines.Count && !bHasData)
                {
                    bHasData = lstLines[i++].bEmpty;
                }

                return i;
            }
        }

    }
	internal class CActvBoardLine
	{
		public short iQtyLine;
		public ArrayList lstActvBoardCells;
		/// <summary>
		/// Starts true; code that fills the line is expected to clear it.
		/// </summary>
		public bool bEmpty=true;
	}
	internal class CActvBoardCell
	{
		public bool bIsEmpty
		{
			get
			{
				// A cell with no activity id (zero) is treated as empty.
				return iActivityId == 0;
			}
		}
		public bool bSkipThisCellOnXmlCreate;
		/// <summary>
		/// Starts at one column; wider cells set a larger span.
		/// </summary>
		public short iColspan = 1;
		public int iHour;
		public int iMinutes;
		public short iItemId;
		public int iOrderId;
		public int iAddsLineId;
		public int iReservationLineId;
		public short iIndex;
		public short iActivityItemId;
		public short iActivityId;
		public int iTreatId;
		public string sTreatColor = "";
		public int iWorkerId;
		public short iExtraId;
		public short iQty;
		public short iAddsQty;
		public DateTime dtStart;
		public DateTime dtEnd;
		public DateTime dtOrderStart;
		public DateTime dtOrderEnd;
		public string sClientName;
		public string sRemark="";
		public string sAddsRemark="";
		public int iOrderFlag;
		public bool bVIP;
		public short iActivityType;
		public string sExtraDesc;
		public string sTreatDesc;
		public string sWorkerName;
		public string sWorkerColor;
		public bool bCoupon;
		public bool bCouponRecieved;
		public bool bPaid;
		public short iRoomStatus;
		public bool bHasQuptation;
		public string sQuotationOrderIds = "";
	}
}
