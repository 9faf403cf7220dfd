namespace EZCommon
{
    /// <summary>What a station is used for (the eStationMode parameter): a normal station, a board, a cash register or an account list.</summary>
    public enum eStationMode_t
    {
        eNormal = 0,
        MainBoard = 0,
        Station = 0,
        ActvAirportBoard = 1,
        TrainersBoard = 2,
        AttractionsBoard = 3,
        eThinCashRegister = 5,
        CashReg_10 = 10,
        AccountList_15 = 15,
        AccountList_20 = 20
    }
}
