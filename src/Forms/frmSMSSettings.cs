using EZMiscForms;

namespace MidaLia
{
    /// <summary>The station's SMS settings that the greetings and the scheduler read (Params).</summary>
    public class frmSMSSettings : BCParamsForm
    {
        public frmSMSSettings(CSettings a_Settings, EZCommon.eLang_t a_eLang)
            : base(a_Settings.Token, a_Settings.mdb, 0, a_Settings.mdb.Translate("SMSSettings", a_Settings.Token.eLang), "bActvSMS_AoutoSend,bActvSMS_ArrivalLink,bWelcomeSMS_ArrivalLink")
        {
            Name = "frmSMSSettings";
        }
    }
}
