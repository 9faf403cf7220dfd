namespace EZCommon
{
    /// <summary>Tells the main window that the station is connecting to the online service (bShow), and whether it failed.</summary>
    public class CDisplayConnectToServer_Event
    {
        public delegate void DisplayConnectToServer_Delegate(bool bShow, bool bError);

        public event DisplayConnectToServer_Delegate DisplayConnectToServer_Event;

        public void RaiseEvent(bool bShow, bool bError)
        {
            DisplayConnectToServer_Delegate ev = DisplayConnectToServer_Event;
            if (ev != null)
                ev(bShow, bError);
        }
    }
}
