using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr.Forms
{
    /// <summary>The restaurant's tables (RestaurantTblsStatus), as the replication sends them.</summary>
    public class Restaurant_TableSettings : BCTblGridForm
    {
        public Restaurant_TableSettings(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iItemId, a_Token.Dictionary.Translate("Restaurant"), "RestaurantTblsStatus", "iTableId", "sValue", "")
        {
        }
    }
}
