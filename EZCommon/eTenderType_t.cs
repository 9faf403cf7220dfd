namespace EZCommon
{
    /// <summary>The means of a payment (InvoiceTender.iTenderId), numbered as the tax authority's open format numbers them; the other names are those that parts of the program give to the same values.</summary>
    public enum eTenderType_t
    {
        Cash = 1, _e_CashIls = 1,
        Cheque = 2, _e_Check = 2,
        Card = 3, _e_CreditCard = 3,
        Credit = 4
    }
}
