using System.Collections;

namespace EZResMgr.Windows
{
    /// <summary>A property that the registration enters (frmRegistration.ItemInfo1): its details and its kinds of room (SubItemInfo).</summary>
    public class ItemInfo
    {
        public string sName = "";
        public string sCityName = "";
        public string sTel1 = "";
        public string sTel2 = "";
        public string sFax = "";
        public ArrayList SubItemsList = new ArrayList();
    }
}
