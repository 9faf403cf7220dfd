namespace EZCommon
{
    /// <summary>What the airport board lists for each activity: its waiting list, the resources in use, or both.</summary>
    public enum eActvBoard_List_Mode_t
    {
        WAITING_LIST = 1,
        INUSE_LIST = 2,
        BOTH = 3
    }
}
