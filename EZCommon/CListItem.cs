namespace EZCommon
{
    /// <summary>A line of a pick list: its key and the text shown.</summary>
    public class CListItem
    {
        public string sKey = "";
        public string sText = "";
    }
}
