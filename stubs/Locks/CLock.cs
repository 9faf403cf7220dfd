// Stand-in for the maker's door lock and locker interface (EZResMgr.CLock), which drives card encoders and lockers that
// aren't here: it reads the settings that name the system and the lockers, and, with no device to talk to, burns no card
// and switches no locker (answers false). README: "Stand-ins".
using System;
using System.Collections.Generic;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    public static class CLock
    {
        /// <summary>The lock system of the station (its sKeyCodingSystem setting, e.g. ONITECK, ORBITA); "" where there is none.</summary>
        public static string AccessCodingSystem(CMdb _mdb)
        {
            return (_mdb.GetParam("sKeyCodingSystem") ?? "").Trim().ToUpperInvariant();
        }

        /// <summary>The moment a room key stops opening: noon of the check-out day.</summary>
        public static DateTime ToRoomCheckout(DateTime dtCheckOut)
        {
            return dtCheckOut.Date.AddHours(12);
        }

        /// <summary>The moment a guest's card stops: the end of the day.</summary>
        public static DateTime ToGuestCheckout(DateTime dtCheckOut)
        {
            return dtCheckOut.Date.AddDays(1).AddMinutes(-1);
        }

        /// <summary>The locker ranges of the property (its sLockerRanges setting, "1-40;100-120"); null where the setting is wrong.</summary>
        public static List<Tuple<string, string>> LockerRanges(CMdb _mdb, CInfoToken _Token, short iItemId)
        {
            List<Tuple<string, string>> lst = new List<Tuple<string, string>>();
            foreach (string sRange in (_mdb.GetParam(iItemId, "sLockerRanges") ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] a = sRange.Split('-');
                if (a.Length != 2)
                    return null;
                lst.Add(new Tuple<string, string>(a[0].Trim(), a[1].Trim()));
            }
            return lst;
        }

        public static bool BurnAccessCard(CMdb _mdb, CInfoToken _Token, short iItemId, int iLockerNo, string sCardNo, DateTime dtStart, DateTime dtEnd,
            int iReservationsLineId, int iOrderId, List<int> lRooms)
        {
            CLogger.LogErr("CLock.BurnAccessCard: no card encoder here");
            return false;
        }

        public static bool ActivateLocker(CMdb _mdb, CInfoToken _Token, short iItemId, int iLockerNo)
        {
            return false;
        }

        public static bool DeactivateLocker(CMdb _mdb, CInfoToken _Token, short iItemId, int iLockerNo, DateTime dtWhen)
        {
            return false;
        }

        public static bool LockerMaintenance(int iLockerNo)
        {
            return false;
        }

        public static bool CardNoMaintenance(string sCardNo)
        {
            return false;
        }
    }
}
