using System;

namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's row of a worker who gives the activities: ServiceWorkers.</summary>
    public class bxServiceWorkers
    {
        public short iItemId;
        public short iWorkerId;
        public string sName = "";
        public string sColor = "";
    }
}
