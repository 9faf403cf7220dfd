namespace EZResMgr
{
    /// <summary>How an action goes on after its screen: at once (Immediate), with the payment left for later (DelayedPayment), asking the user.</summary>
    public enum eFlowType_t
    {
        interactive = 0,
        Immediate = 1,
        DelayedPayment = 2,
        eFront = 3
    }
}
