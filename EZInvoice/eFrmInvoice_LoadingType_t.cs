namespace EZInvoice
{
    /// <summary>What the invoice screen loads when it opens.</summary>
    public enum eFrmInvoice_LoadingType_t
    {
        eNone = 0,
        eCouponsList = 1,
        ePropertyOwnerInvoice = 2,
        // a sale of the cash register (its CCashRegItem lines), marked as the register's (bCashReg, iCashRegistrNo)
        eCashRegister = 3
    }
}
