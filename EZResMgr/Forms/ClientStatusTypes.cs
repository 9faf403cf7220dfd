/*
 * Grid screen over ClientStatusTypes for the token's item, keyed by iStatusId, with sDesc as both
 * its column list and its sort.
 */
using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr.Forms
{
    /// <summary>The clients' status types of the property (ClientStatusTypes).</summary>
    public class ClientStatusTypes : BCTblGridForm
    {
        public ClientStatusTypes(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iItemId, a_Token.Dictionary.Translate("ClientStatusTypes"), "ClientStatusTypes", "iStatusId", "sDesc", "sDesc")
        {
        }
    }
}
