/*
 * Holds room grid data. CRoom carries a room's identity, display flags and one CRoom_DayInfo per
 * day, and CRoom_DayInfo compares its fields one by one. RoomKey is an item-and-room pair with
 * value equality and a matching hash, usable as a dictionary or set key.
 */
using System;

namespace MidaLia
{
    public class CRoom_DayInfo
    {
        public bool bVacancy;
        public int iOrderId;
        public Int16 iResLineId;
        public bool bPaid;
        public CRoomInfo MoreData = new CRoomInfo();
        public DateTime dtStart;
        public DateTime dtEnd;
        public string sClientName;
        public bool WaitList;
        public bool Quotation;
        public Int16? RoomStatus;

        /// <summary>
        /// Obj must be a CRoom_DayInfo: the direct cast throws for other types, and a null Obj
        /// fails on the first field read. MoreData is compared through its own Equals.
        /// </summary>
        public override bool Equals(object Obj)
        {
            CRoom_DayInfo O = (CRoom_DayInfo)Obj;
            if (bVacancy != O.bVacancy) { return false; }
            if (iOrderId != O.iOrderId) { return false; }
            if (iResLineId != O.iResLineId) { return false; }
            if (bPaid != O.bPaid) { return false; }
            if (dtStart != O.dtStart) { return false; }
            if (dtEnd != O.dtEnd) { return false; }
            if (!MoreData.Equals(O.MoreData)) { return false; }
            if (sClientName != O.sClientName) { return false; }
            if (WaitList != O.WaitList) { return false; }
            if (Quotation != O.Quotation) { return false; }
            // Two null statuses are equal, a null and a set status differ, and two set statuses
            // must hold the same value.
            if ((RoomStatus.HasValue != O.RoomStatus.HasValue)) { return false; }
            if ((RoomStatus.HasValue && O.RoomStatus.HasValue) && (RoomStatus.Value != O.RoomStatus.Value)) { return false; }

            return true;
        }
    }

    public class CRoom
    {
        public Int16 iItemId;
        public Int16 iItemsSort;
        public int iSubItemId;
        public string sSubItemName;
        public int iRoomsGroup;
        public Int16 iRoomId;
        public string sRoomName;
        public int iCategories;
        public Int16 iSort;

        public string sSIColor = "";
        public string sToolTip = "", sCleanColor = "", sCleanDesc = "";
        /// <summary>
        /// Untyped arrays. The public constructor fills aDayInfo with one fresh CRoom_DayInfo per
        /// day, so every index is non-null.
        /// </summary>
        public Array aDayInfo;// CRoom_DayInfo[]
        public Array aaMeals;// string[][]
        public Array aCCleanings; // int[]
        public bool bHide;
        public bool bClean;
        public Int16 iCleanId;
        public bool bOOO;
        public bool bExcStat;
        public bool bClientInRoom;
        public string sParentRoomName = "";
        public Int16 iParentRoomId;
        public string sSonRoomName = "";
        public Int16 iSonRoomId;
        public bool bDorm; 

        /// <summary>
        /// Leaves aDayInfo null; subclasses that use this constructor must build the array
        /// themselves.
        /// </summary>
        protected CRoom()
        {
        }

        public CRoom(int iDays)
        {
            aDayInfo = Array.CreateInstance(typeof(CRoom_DayInfo), iDays);
            // GetUpperBound(0) is iDays - 1, so the loop covers every index; iDays 0 gives an
            // empty array.
            for (int i = 0; i <= aDayInfo.GetUpperBound(0); i++)
            {
                aDayInfo.SetValue(new CRoom_DayInfo(), i);
            }
        }
    }

    /// <summary>
    /// represents the key for a room inside laddie
    /// </summary>
    public class RoomKey
    {
        private readonly Int16 _iItemId;
        private readonly Int16 _iRoomId;

        public RoomKey(Int16 iItemId, Int16 iRoomId)
        {
            _iItemId = iItemId;
            _iRoomId = iRoomId;
        }
        
        public Int16 ItemId
        {
            get { return _iItemId; }
        }

        public Int16 RoomId
        {
            get { return _iRoomId; }
        }

        //Object overrides

        public override bool Equals(Object Obj)
        {
            // Obj must be a RoomKey; the cast throws for any other type.
            RoomKey O = (RoomKey) Obj;
            if (O.ItemId != ItemId) { return false; }
            if (O.RoomId != RoomId) { return false; }

            return true;
        }
        
        /// <summary>
        /// returns a hashcode combining ItemId and RoomId
        /// </summary>
        public override int GetHashCode()
        {
            // Keys that are equal by Equals give equal hashes. For example, ItemId 2 and RoomId 5
            // give (713 + 2) * 31 + 5 = 22170.
            return  unchecked(23 * 31 + ItemId) * 31 + RoomId;
            
        }
    }
}
