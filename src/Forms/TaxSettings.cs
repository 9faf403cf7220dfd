using EZMiscForms;

namespace MidaLia
{
    /// <summary>The taxes of the property (TaxSettings): the last line's cVatPercent is the VAT.</summary>
    public class TaxSettings : BCTblGridForm
    {
        public TaxSettings(CSettings a_Settings)
            : base(a_Settings.Token, a_Settings.mdb, a_Settings.Token.iItemId, a_Settings.mdb.Translate("TaxSettings", a_Settings.Token.eLang), "TaxSettings", "iLineId", "sDesc,cVatPercent,cTax,bIncInPrice", "cVatPercent")
        {
            Name = "TaxSettings";
        }
    }
}
