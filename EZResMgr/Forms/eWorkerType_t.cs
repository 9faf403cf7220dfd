namespace EZResMgr.Forms
{
    /// <summary>The kinds of service worker (ServiceWorkers.iWorkerType).</summary>
    public enum eWorkerType_t
    {
        Attendant = 1,
        Guide = 2,
        ACTIVITY = 3,
        ActivityResource = 4
    }
}
