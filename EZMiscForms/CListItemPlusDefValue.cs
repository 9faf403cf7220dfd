namespace EZMiscForms
{
    /// <summary>A line of a pick list that may be the list's default choice.</summary>
    public class CListItemPlusDefValue : EZCommon.CListItem
    {
        public bool bDefValue;
    }
}
