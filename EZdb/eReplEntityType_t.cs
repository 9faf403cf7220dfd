namespace EZdb
{
    /// <summary>The kinds of entity that OffLineToOnLineLog records.</summary>
    public enum eReplEntityType_t
    {
        Client = 1,
        Order = 2,
        Invoice = 3
    }
}
