namespace EZCommon
{
    /// <summary>A part of the reservation form's terms: a file sent with the form.</summary>
    public class CResTermsSetting_AttachFile : BCResTermsSetting
    {
        public string sPath = "";

        public override short iType { get { return 3; } }

        public override string sValues { get { return sPath; } }
    }
}
