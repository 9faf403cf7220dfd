using EZdb;
using EZMisc;

namespace EZResMgr
{
    /// <summary>A document of a property with no invoice licence: shown and printed from the same tables (CInvoice).</summary>
    public class CDemoInvoice : CInvoice
    {
        public CDemoInvoice(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb)
        {
        }
    }
}
