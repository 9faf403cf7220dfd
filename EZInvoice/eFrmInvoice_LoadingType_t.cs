namespace EZInvoice
{
    /// <summary>What the invoice screen loads when it opens.</summary>
    public enum eFrmInvoice_LoadingType_t
    {
        eNone = 0,
        eCouponsList = 1,
        ePropertyOwnerInvoice = 2
    }
}
