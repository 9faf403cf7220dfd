namespace EZResMgr.Forms
{
    /// <summary>What the cash register is opened for.</summary>
    public enum eCashRegisterForm_t
    {
        eSingleOpInitial = 0,
        AddExtrasToReservation = 1
    }
}
