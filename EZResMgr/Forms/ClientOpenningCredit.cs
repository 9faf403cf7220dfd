/*
 * Grid screen over ClientOpeningCredits for the token's item, keyed by iClientId, with cCredit as
 * both its column list and its sort.
 */
using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr.Forms
{
    /// <summary>The clients' opening credits (ClientOpeningCredits, by client).</summary>
    public class ClientOpenningCredit : BCTblGridForm
    {
        public ClientOpenningCredit(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iItemId, a_Token.Dictionary.Translate("OpeningCredits"), "ClientOpeningCredits", "iClientId", "cCredit", "cCredit")
        {
        }
    }
}
