namespace EZCommon
{
    /// <summary>The kinds of order line (the iLineType column); the other names are those that parts of the program give to the same values.</summary>
    public enum eOrderLineType_t
    {
        Reservation = 0, eReservation = 0, _e_Reservation = 0, Res = 0, LT_DEFAULT = 0, Normal_Order = 0, Single = 0,
        Quotation = 1,
        Wait_List = 2, LT_WAIT = 2, WaitListReservation = 2,
        OrderLine = 3,
        ACTIVITY = 4,
        _e_GuestOrder = 5,
        _e_Registration = 6,
        library = 7,
        Channel = 8,
        Site = 9,
        eUnknown = -1,
        All = -2,
        All_MinusOne = -3
    }

    public enum eDebitType_t
    {
        dtItemDebit = 0,
        dtPersonDebit = 1,
        dtNightDebit = 2
    }

    /// <summary>The kinds of key that tmpLineKeys maps from an off-line value to its on-line one.</summary>
    public enum eLineKeyType_t
    {
        Clients = 1,
        Orders = 2,
        Invoices = 3
    }
}
