namespace EZCommon
{
    /// <summary>What every extra (a thing a property sells beside its rooms) shows: its description.</summary>
    public class BCExtra
    {
        public string sDesc = "";
    }
}
