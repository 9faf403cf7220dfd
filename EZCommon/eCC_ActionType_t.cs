namespace EZCommon
{
    /// <summary>What the credit screen does with a card: take a new charge, or refresh a charge already authorised.</summary>
    public enum eCC_ActionType_t
    {
        CollectNew = 0,
        Refresh = 1
    }
}
