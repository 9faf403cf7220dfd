using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr.Forms
{
    /// <summary>The general parameters that the main window reads at the sign-in of the clerks (Params of the chain).</summary>
    public class SysParams : BCParamsForm
    {
        public SysParams(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iRealParentItemId, a_Token.Dictionary.Translate("GeneralParams"), "bUserMustLogin,sAdminUserName,sAdminPassword")
        {
        }
    }
}
