/*
 * Lists the extras departments (ExtrasDepartments, key iDeptId) in the shared grid form with their
 * description and active flag, tied by Fix to the parent department passed in.
 */
using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr.Forms
{
    /// <summary>The extras' departments under iDeptId (ExtrasDepartments; -1: the top ones).</summary>
    public class ExtrasDepts : BCTblGridForm
    {
        public ExtrasDepts(CInfoToken a_Token, CMdb a_mdb, int iDeptId)
            : base(a_Token, a_mdb, a_Token.iItemId, a_Token.Dictionary.Translate("frmDepts"), "ExtrasDepartments", "iDeptId", "sDesc,bActive", "sDesc")
        {
            Fix("iParentDeptId", iDeptId);
        }
    }
}
