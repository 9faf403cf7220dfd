namespace EZCommon
{
    /// <summary>What a remark of tblRemarks belongs to (iRefType): a client, an order or a reservation line (a room).</summary>
    public enum eRemarkLevel_t
    {
        Client = 1,
        Order = 2,
        Room = 3
    }
}
