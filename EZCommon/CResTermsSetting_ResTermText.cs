namespace EZCommon
{
    /// <summary>A part of the reservation form's terms: the header and the text of a term.</summary>
    public class CResTermsSetting_ResTermText : BCResTermsSetting
    {
        public string sHeader = "";
        public string sBody = "";

        public override short iType { get { return 1; } }

        public override string sValues { get { return sHeader + "~" + sBody; } }
    }
}
