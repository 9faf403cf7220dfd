namespace EZCommon
{
    /// <summary>
    /// The kinds of greeting, notice and mail that the program sends. Values 0-7 are the greetings of the
    /// ClientSMSList query (part value + 1) and of the Items columns bGreet_n / bGreetSMS_n; the other names
    /// are those that parts of the program give to the same values.
    /// </summary>
    public enum eMailType_t
    {
        All = -1,
        Welcome = 0, ReservationArrival = 0, Reservation_New = 0, ReservationAny = 0, ReservationMod = 0,
        ByeBye = 1, Departure = 1, Balance = 1,
        Birthday = 2,
        Marriage = 3, WeddingAnniversary = 3,
        Alert_Activity = 4,
        EventCancelled = 5,
        Anniversary = 6,
        Spa = 7,
        RoshHashana = 8,
        Passover = 9,
        FreeText = 10, FreeTextMail = 10,
        MishloachMano = 11,
        ZevChodesh = 12,
        EveryDaySales_x = 13,
        RennorexReview = 14,
        WebSite = 15,
        Last = 16
    }
}
