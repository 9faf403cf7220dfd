using EZdb;
using EZMisc;
using EZMiscForms;

namespace MidaLia.Forms
{
    /// <summary>The mail (SMTP) parameters that CMailing sends through (Params of the mail property).</summary>
    public class frmParams : BCParamsForm
    {
        public frmParams(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iMailItemId, a_Token.Dictionary.Translate("SMTPSettings"), "SMTPServer,iSmtpPort,sMailUsrName,sMailPwd,bEnableSSL")
        {
        }
    }
}
