namespace EZCommon
{
    /// <summary>What the items tree shows: the items, or the extras with their departments.</summary>
    public enum eItemsTreeMode_t
    {
        Items = 0,
        ExtrasAndDepts = 1
    }
}
