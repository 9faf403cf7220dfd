namespace EZCommon
{
    /// <summary>The program's own message bus: a part raises a named event with its ';'-joined arguments, the main window handles it.</summary>
    public class CGeneralEvent
    {
        public delegate void GeneralEvent_Delegate(string sDesc, string sParam);

        public event GeneralEvent_Delegate GeneralEvent_Event;

        public void RaiseEvent(string sDesc, string sParam)
        {
            GeneralEvent_Delegate ev = GeneralEvent_Event;
            if (ev != null)
                ev(sDesc, sParam);
        }
    }
}
