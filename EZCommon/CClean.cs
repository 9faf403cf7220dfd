namespace EZCommon
{
    /// <summary>A cleaning type (CleanTypes) as a room's day on the board has it: its names and how long it takes.</summary>
    public class CClean
    {
        public short iCleanId;
        public string sDesc = "";
        public string sShortDesc = "";
        public double dTime;
        public bool bAutoClean;
    }
}
