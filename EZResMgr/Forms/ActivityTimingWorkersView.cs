using System;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>The timings of an activity extra seen by its attendant (the worker that each timing takes, iAttendantId).</summary>
    public class ActivityTimingWorkersView : ActivityTimingView
    {
        public ActivityTimingWorkersView(CMdb a_mdb, CInfoToken a_Token, short iItemId, int iOrderId, DateTime dtStart, short iAttendantId, int iAddsLineId, int iIndex, short iExtraId,
            short iDeptId, short iSubDeptId, string sDesc, short iDuration, DateTime dtMin, DateTime dtMax, short iResMode, Activity frmActivity)
            : base(a_mdb, a_Token, iItemId, iOrderId, dtStart, iAttendantId, iAddsLineId, iIndex, iExtraId, iDeptId, iSubDeptId, sDesc, iDuration, dtMin, dtMax, iResMode, frmActivity)
        {
        }
    }
}
