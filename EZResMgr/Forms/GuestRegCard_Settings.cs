using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr.Forms
{
    /// <summary>The term lines of the guest registration card (ParamsLong), as the reservation form keeps its own.</summary>
    public class GuestRegCard_Settings : BCParamsForm
    {
        /// <summary>
        /// Three term lines, kept under the property's iItemId.
        /// </summary>
        public GuestRegCard_Settings(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iItemId, a_Token.Dictionary.Translate("GuestRegCard"), "GuestRegCard_sTermLines_0,GuestRegCard_sTermLines_1,GuestRegCard_sTermLines_2", true)
        {
        }
    }
}
