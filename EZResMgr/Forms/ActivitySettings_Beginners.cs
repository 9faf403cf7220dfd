using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr.Forms
{
    /// <summary>The first activities of a new property (ActivitiesTypes), opened once it is registered without rooms.</summary>
    public class ActivitySettings_Beginners : BCTblGridForm
    {
        public ActivitySettings_Beginners(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iItemId, a_Token.Dictionary.Translate("ActivitySettings_Beginners"), "ActivitiesTypes", "iActivityId", "sDesc,iQty,iDuration,bActive", "sDesc")
        {
        }
    }
}
