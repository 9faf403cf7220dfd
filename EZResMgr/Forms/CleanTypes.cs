using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr.Forms
{
    /// <summary>The cleaning types of the property (CleanTypes): on check-in, daily, on check-out.</summary>
    public class CleanTypes : BCTblGridForm
    {
        /// <summary>
        /// Keyed by iCleanId; the three flags say when each cleaning type applies.
        /// </summary>
        public CleanTypes(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iItemId, a_Token.Dictionary.Translate("CleanTypes"), "CleanTypes", "iCleanId", "sDesc,sShortDesc,bCheckIn,bDaily,bCheckOut", "sDesc")
        {
        }
    }
}
