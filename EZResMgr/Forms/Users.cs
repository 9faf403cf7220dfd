using System.Data;
using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr.Forms
{
    /// <summary>
    /// The clerks of the chain (Users of iRealParentItemId), each with the password that the main window's login
    /// compares (Params UsrPwd + iUserId); a new clerk is active.
    /// </summary>
    public class Users : BCTblGridForm
    {
        public Users(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iRealParentItemId, a_Token.Dictionary.Translate("Users"), "Users", "iUserId", "sUserName,sFullName,iPermission,bActive", "sUserName")
        {
        }

        protected override void Filled()
        {
            dtRows.Columns["bActive"].DefaultValue = true;
            dtRows.Columns.Add("sPwd");
            foreach (DataRow dr in dtRows.Rows)
                dr["sPwd"] = _mdb.GetParam(_iItemId, "UsrPwd" + dr["iUserId"].ToString()) ?? "";
            dtRows.AcceptChanges();
        }

        protected override bool RowSaved(DataRow dr)
        {
            return IsEmpty(dr["sPwd"]) || _mdb.SetParam(_iItemId, "UsrPwd" + dr["iUserId"].ToString(), dr["sPwd"]);
        }
    }
}
