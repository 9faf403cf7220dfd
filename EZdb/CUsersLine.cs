using EZCommon;

namespace EZdb
{
    /// <summary>A user of the program (Users), sent to the online service.</summary>
    public class CUsersLine
    {
        public CWebService Service;
        public short iUserId;
        public string sFullName = "";
        public string sUserName = "";
        public string sUserPwd = "";
        public eUserPermission_t ePermission;
        public bool bActive = true;
        public string sEMaillAdd = "";
        public short iBranchItemId;
        public string sTel1 = "";
        public bool bMidaliaNewsLetter;

        public int InsUpd(short iItemId)
        {
            return Service.InsUpdUsers(iItemId, iUserId, sFullName, sUserName, sUserPwd, (short)ePermission, bActive, sEMaillAdd, iBranchItemId, sTel1, bMidaliaNewsLetter);
        }
    }
}
