/*
 * Holds one room booking as public fields that callers set directly. Clear resets them to
 * defaults. Dup builds a copy for a single night, taking that night's board base. Equals compares
 * the fields that describe the stay. A new instance starts with null strings and a null daily
 * board-base array, so callers that need empty strings and the fixed start date call Clear first.
 */
using System;

namespace MidaLia
{
	public class CRoomInfo
	{		
		public int  iSubItemId;		
		public short iRoomId;
		public DateTime dtStart;		
		public DateTime dtEnd;		
		public int  iOrderId;
		public short iResLineId;
		public bool bPaid;
		public string sClientName;
		public short iAdults;
		public short iChilds;
		public short iInfants;
		public short iNight;
		public short iNights;
		public string sRemark;
		public bool bBreakfast;
		public short iRoomStatus;		
		public bool bCoupon;
		public bool bCouponRecieved;
		public int iReservationsLineId;
		public string sCheckInTime;
		public string sCheckOutTime;
		public bool bRoomBlock;
		public short iOTH_HU;
		public short iPackageId;
		public short iResMode;
		public bool bInternetRes;
		public short iAgentId;
		public int iFlag;
		public short iBoardBase; //SOS FOR BOARD BASE CHANGES ON CHECK IN
		/// <summary>
		/// One board-base value per night, counted from zero. Dup reads it by night index and falls
		/// back to iBoardBase when the array is null or too short.
		/// </summary>
		public short[] aiDailyBoardBase;   //AS ABOVE
		public string sOperationRemark;
		public void Clear()
		{
			iSubItemId= 0;
			iRoomId= 0;
			// Both dates are reset to a fixed 2001-01-01 value parsed from text, not to
			// DateTime.MinValue.
			dtStart= Convert.ToDateTime("2001-01-01");
			dtEnd= Convert.ToDateTime("2001-01-01");
			iOrderId = 0;
			iResLineId=0;
			bPaid = false;
			sClientName = "";
			iAdults = 0;
			iChilds = 0;
			iInfants = 0;
			iNight = 0;
			iNights=0;
			sRemark = "";
			bBreakfast = false;
			iRoomStatus = 0;			
			bCoupon = false;
			bCouponRecieved = false;
			iRoomId =0;
			iReservationsLineId=0;
			sCheckInTime = "";
			sCheckOutTime = "";
			bRoomBlock=false;
			iOTH_HU=0;
			iPackageId=0;
			iResMode=0;
			bInternetRes=false;
			iAgentId=0;
			iFlag=0;
			iBoardBase=0;
			// With the array null, Dup uses iBoardBase for every night.
			aiDailyBoardBase = null;
			sOperationRemark="";
		}
		/// <summary>
		/// Copies the fields one by one into a new record, except aiDailyBoardBase, which the copy
		/// leaves null. The copy therefore carries only the single board base chosen below. Strings
		/// are shared references, which is harmless because strings are immutable.
		/// </summary>
		public CRoomInfo Dup(int iNightIndex)   //sos 20/01/2011 I dont wanna use MemberwiseClone 
		{

			CRoomInfo x = new CRoomInfo();

			x.bBreakfast = this.bBreakfast;
			x.bCoupon = this.bCoupon;
			x.bCouponRecieved = this.bCouponRecieved;
			x.bInternetRes = this.bInternetRes;
			x.iAgentId = this.iAgentId;
			x.bPaid = this.bPaid;
			x.bRoomBlock = this.bRoomBlock;
			x.dtEnd = this.dtEnd;
			x.dtStart = this.dtStart;
			x.iAdults = this.iAdults;
			// Picks the board base for the given night. With {1,2,3}, index 1 gives 2, while index
			// 3 or more falls back to iBoardBase. A negative index passes the length check and
			// makes GetValue throw.
			if (aiDailyBoardBase != null)
			{
				if (aiDailyBoardBase.Length > iNightIndex)
					x.iBoardBase = Convert.ToInt16(aiDailyBoardBase.GetValue(iNightIndex));
				else
					x.iBoardBase = this.iBoardBase;
			}
			else
				x.iBoardBase = this.iBoardBase;
			x.iChilds = this.iChilds;
			x.iFlag = this.iFlag;
			x.iInfants = this.iInfants;
			x.iNight = this.iNight;
			x.iNights = this.iNights;
			x.iOrderId = this.iOrderId;
			x.iOTH_HU = this.iOTH_HU;
			x.iPackageId = this.iPackageId;
			x.iReservationsLineId = this.iReservationsLineId;
			x.iResLineId = this.iResLineId;
			x.iResMode = this.iResMode;
			x.iRoomId = this.iRoomId;
			x.iRoomStatus = this.iRoomStatus;
			x.iSubItemId = this.iSubItemId;
			x.sCheckInTime = this.sCheckInTime;			
			x.sCheckOutTime = this.sCheckOutTime;
			x.sClientName = this.sClientName;
			x.sOperationRemark =this.sOperationRemark;
			x.sRemark=this.sRemark;

			return x;

		}
		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}
		/// <summary>
		/// Compares field by field and returns false at the first difference. Strings compare by
		/// value. iSubItemId, iOrderId, iResLineId, bPaid, sClientName, dtStart, dtEnd and
		/// aiDailyBoardBase are not compared, so records that differ only in those count as equal.
		/// </summary>
		public override bool Equals(object Obj)
		{

			// Obj must be a CRoomInfo. Any other type makes this cast throw, and null makes the
			// first field access throw.
			CRoomInfo x = (CRoomInfo) Obj;
			
			if (this.bRoomBlock != x.bRoomBlock)
			{
				return false;
			}
			if (this.iOTH_HU != x.iOTH_HU)
			{
				return false;
			}
			if (this.iPackageId != x.iPackageId)
			{
				return false;
			}
			if (this.iResMode != x.iResMode)
			{
				return false;
			}
			if (this.bInternetRes != x.bInternetRes)
			{
				return false;
			}
			if (this.iAgentId != x.iAgentId)
			{
				return false;
			}
			if (this.iFlag != x.iFlag)
			{
				return false;
			}
			if (this.iBoardBase != x.iBoardBase)
			{
				return false;
			}
			if (this.sCheckOutTime != x.sCheckOutTime)
			{
				return false;
			}
			if (this.sCheckInTime != x.sCheckInTime)
			{
				return false;
			}
			if (this.iAdults!= x.iAdults )
			{
				return false;
			}
			if (this.iChilds != x.iChilds )
			{
				return false;
			}
			if (this.iInfants != x.iInfants)
			{
				return false;
			}
		
			if (this.iNight != x.iNight )
			{
				return false;
			}
			if (this.iNights != x.iNights)
			{
				return false;
			}
			if (this.sRemark != x.sRemark)
			{
				return false;
			}
			if (this.sOperationRemark != x.sOperationRemark)
			{
				return false;
			}
			if (this.bBreakfast != x.bBreakfast)
			{
				return false;
			}
			if (this.iRoomStatus != x.iRoomStatus)
			{
				return false;
			}
			if (this.bCoupon != x.bCoupon)
			{
				return false;
			}
			if (this.bCouponRecieved != x.bCouponRecieved)
			{
				return false;
			}
			if (this.iRoomId != x.iRoomId)
			{
				return false;
			}
			// Once every earlier field matches, this last check alone decides the result.
			if (this.iReservationsLineId != x.iReservationsLineId)
			{
				return false;
			}
			else
			{
				return true;
			}

		}

	}
}
