using EZMiscForms;

namespace MidaLia
{
    /// <summary>The headers and term lines of the reservation form (ParamsLong ResForm_sTermHeader_n, ResForm_sTermLines_n); the main window opens it while they are empty.</summary>
    public class frmReservationForm_Settings : BCParamsForm
    {
        public frmReservationForm_Settings(CSettings a_Settings, bool a_bFromMenu)
            : base(a_Settings.Token, a_Settings.mdb, a_Settings.Token.iItemId, a_Settings.mdb.Translate("ResFormSettings", a_Settings.Token.eLang), "ResForm_sTermHeader_0,ResForm_sTermLines_0,ResForm_sTermHeader_1,ResForm_sTermLines_1,ResForm_sTermHeader_2,ResForm_sTermLines_2", true)
        {
            Name = "frmReservationForm_Settings";
        }
    }
}
