using System;

namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's row of a shift of a worker: WorkersScheduler.</summary>
    public class bxWorkersScheduler
    {
        public short iItemId;
        public int iLineId;
        public int iWorkerId;
        public DateTime dtStart;
        public DateTime dtEnd;
        public bool bActive;
    }
}
