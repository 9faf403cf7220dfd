using EZdb;
using EZMisc;

namespace EZMiscForms
{
    /// <summary>The settings (Params) of the station's mail property.</summary>
    public class ItemParams
    {
        public CMdb Mdb;
        public CInfoToken Token;

        /// <summary>The password of the SMTP server's user (sMailUsrName); "" where there is none.</summary>
        public string sMailPwd
        {
            get { return Mdb.GetParam(Token.iMailItemId, "sMailPwd") ?? ""; }
        }
    }
}
