using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr.Forms
{
    /// <summary>The term lines of the reservation form (ResTerms), by language.</summary>
    public class ResForm_Settings : BCTblGridForm
    {
        public ResForm_Settings(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iItemId, a_Token.Dictionary.Translate("ResFormSettings"), "ResTerms", "iLineId", "iLang,sText,iSort,bActive", "sText")
        {
        }
    }
}
