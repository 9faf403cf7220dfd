using EZdb;
using EZMisc;
using EZMiscForms;

namespace MidaLia.Forms
{
    /// <summary>The clients' accounts of the book keeping export (Clients.sHashClientId).</summary>
    public class frmHashExport_AccClient : BCTblGridForm
    {
        public frmHashExport_AccClient(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iItemId, a_Token.Dictionary.Translate("HashExport"), "Clients", "iClientId", "sFullName,sHashClientId", "sFullName")
        {
        }
    }
}
