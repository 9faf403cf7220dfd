namespace EZCommon
{
    /// <summary>The kind of credit card charge.</summary>
    public enum eCC_PaymentType_t
    {
        Sales = 0
    }
}
