namespace EZCommon
{
    /// <summary>A part of the reservation form's terms: the logo, its width and where it stands in the header.</summary>
    public class CResTermsSetting_Logo : BCResTermsSetting
    {
        public string LocalPath = "";
        public int Width = 100;
        public eResTermsSettings_Style_t Style = eResTermsSettings_Style_t.HeaderDWN;

        public override short iType { get { return 5; } }

        public override string sValues { get { return LocalPath + "~" + Width.ToString() + "~" + ((int)Style).ToString(); } }
    }
}
