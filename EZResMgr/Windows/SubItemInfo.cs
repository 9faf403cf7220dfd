namespace EZResMgr.Windows
{
    /// <summary>A kind of room that the registration enters: its name and how many rooms it has.</summary>
    public class SubItemInfo
    {
        public string sName = "";
        public int iQty;
    }
}
