namespace MidaLia
{
    /// <summary>Blinks the main window's contact button, from another thread.</summary>
    public delegate void BlinkStaff_Callback(bool bLastState);
}
