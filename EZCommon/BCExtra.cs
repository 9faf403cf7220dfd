namespace EZCommon
{
    /// <summary>What every extra (a thing a property sells beside its rooms) has: its property, its number and its description.</summary>
    public class BCExtra
    {
        public short iItemId;
        public short iExtraId;
        public string sDesc = "";
    }
}
