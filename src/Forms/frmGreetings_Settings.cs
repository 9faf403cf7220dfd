using EZMiscForms;

namespace MidaLia
{
    /// <summary>The days before each greeting's term (by mail and by SMS) and its remarks, that CGreetings reads (Params of the mail property).</summary>
    public class frmGreetings_Settings : BCParamsForm
    {
        public frmGreetings_Settings(CSettings a_Settings, EZCommon.eLang_t a_eLang)
            : base(a_Settings.Token, a_Settings.mdb, a_Settings.Token.iMailItemId, a_Settings.mdb.Translate("GreetingsSettings", a_Settings.Token.eLang), "iDaysBeforeTerm_0,iDaysBeforeTerm_1,iDaysBeforeTerm_2,iDaysBeforeTerm_3,iDaysBeforeTerm_4,iDaysBeforeTerm_5,iDaysBeforeTerm_6,iDaysBeforeTermSMS_0,iDaysBeforeTermSMS_1,iDaysBeforeTermSMS_2,iDaysBeforeTermSMS_3,iDaysBeforeTermSMS_4,iDaysBeforeTermSMS_5,iDaysBeforeTermSMS_6,bWelcomeRoomTypeRemark,bByeByeAgentTypeRemark")
        {
            Name = "frmGreetings_Settings";
        }
    }
}
