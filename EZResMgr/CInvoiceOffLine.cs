using EZdb;
using EZMisc;

namespace EZResMgr
{
    /// <summary>A tax document of a client station's own database, issued while it works off line (CInvoice).</summary>
    public class CInvoiceOffLine : CInvoice
    {
        public CInvoiceOffLine(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb)
        {
        }
    }
}
