using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr.Forms
{
    /// <summary>The extras joined to the activities (ActivitiesJoinExtras): an extra is an activity's where bStatus.</summary>
    public class ActivityJoinExtras : BCTblGridForm
    {
        public ActivityJoinExtras(CInfoToken a_Token, CMdb a_mdb, int iActivityId, int iExtraId)
            : base(a_Token, a_mdb, a_Token.iItemId, a_Token.Dictionary.Translate("frmActivityJoinExtras"), "ActivitiesJoinExtras", "iActivityTypeId", "iActivityItemId,iActivityId,iExtraItemId,iExtraId,bStatus", "iActivityItemId,iActivityId,iExtraItemId,iExtraId")
        {
        }
    }
}
