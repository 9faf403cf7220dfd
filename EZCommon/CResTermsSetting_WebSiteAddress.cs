namespace EZCommon
{
    /// <summary>A part of the reservation form's terms: the property's web site.</summary>
    public class CResTermsSetting_WebSiteAddress : BCResTermsSetting
    {
        public string sValue = "";

        public override short iType { get { return (short)eResTermsSettings_LineType_t.WebSiteAddress_8; } }

        public override string sValues { get { return sValue; } }
    }
}
