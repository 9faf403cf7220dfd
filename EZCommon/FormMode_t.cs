namespace EZCommon
{
    /// <summary>What an order is sent to the online service as.</summary>
    public enum FormMode_t
    {
        Invitation = 0
    }
}
