namespace EZResMgr.Forms
{
    /// <summary>What the cash register is opened for.</summary>
    public enum eCashRegisterForm_t
    {
        AddExtrasToReservation = 1
    }
}
