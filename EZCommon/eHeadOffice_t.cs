namespace EZCommon
{
    /// <summary>The kind of a head office: a chain of properties, an accommodation office, logical branches, an office, or a client station.</summary>
    public enum eHeadOffice_t
    {
        Office = 0,
        Chain = 1,
        Accommodation = 2,
        BranchsLogical = 3,
        HO_OF = 4,
        eHeadOfficeType_Invoice = 5,
        Client = 6
    }
}
