namespace EZMisc
{
    /// <summary>The program's shared codes, imported with <c>using static EZMisc.sMisc</c>.</summary>
    public static class sMisc
    {
        /// <summary>The codes of a reservation line: its board base, its status and its room's status.</summary>
        public static class eMidaLiaMisc
        {
            public enum eBoardBase_t { RO = 1, BB = 3, HB = 11, FB = 15 }
            public enum eReservationStatus_t { Active = 1, Canceled = 2 }
            public enum eRoomStatus_t { Reserved = 0, Confirmed = 5, CheckedIn = 8, CheckedOut = 9 }
        }
    }
}
