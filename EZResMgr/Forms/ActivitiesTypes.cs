using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr.Forms
{
    /// <summary>The activities of the property (ActivitiesTypes): the activities board lists the active ones by iActivityId.</summary>
    public class ActivitiesTypes : BCTblGridForm
    {
        public ActivitiesTypes(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iItemId, a_Token.Dictionary.Translate("ActivitiesTypes"), "ActivitiesTypes", "iActivityId", "sDesc,iType,iQty,iDuration,iDeptId,bActive", "sDesc")
        {
        }
    }
}
