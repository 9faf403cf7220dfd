namespace EZMisc
{
    /// <summary>What a line of the statistics (EZBrain.CStatLine.iResMode) stands for: a room booked, or a night that a guest stays.</summary>
    public enum eResMode_t
    {
        eReservation = 0,
        Stay = 1
    }
}
