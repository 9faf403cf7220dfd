namespace EZMisc
{
    /// <summary>What an invoice line refers to (InvoiceLines.iRefType): a room line of the property owner's statement.</summary>
    public enum eRefType_t
    {
        PropertyOwnerType_Lina = 1
    }
}
