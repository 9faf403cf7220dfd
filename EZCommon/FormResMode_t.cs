namespace EZCommon
{
    /// <summary>How the reservation form shows its rooms.</summary>
    public enum FormResMode_t
    {
        eRoomsNormal = 0,
        eRoomsCompact = 1
    }
}
