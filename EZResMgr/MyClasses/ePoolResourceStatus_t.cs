namespace EZResMgr.MyClasses
{
    /// <summary>The state of a resource (a car, a boat, ...) of an activity's pool.</summary>
    public enum ePoolResourceStatus_t
    {
        free = 0,
        ocupied = 1,
        IN_USE = 2,
        NOT_ASSIGNED = 3
    }
}
