namespace EZCommon
{
    /// <summary>A part of the reservation form's terms: the line at the bottom of the form.</summary>
    public class CResTermsSetting_BottomText : BCResTermsSetting
    {
        public string sValue = "";

        public override short iType { get { return 2; } }

        public override string sValues { get { return sValue; } }
    }
}
