/*
 * Sets up the shared grid form on Advertisers: key iAdvertiserId, a single column sDesc, for the
 * session's property.
 */
using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr.Forms
{
    /// <summary>The advertisers of the property (Advertisers).</summary>
    public class Advertisers : BCTblGridForm
    {
        public Advertisers(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iItemId, a_Token.Dictionary.Translate("Advertisers"), "Advertisers", "iAdvertiserId", "sDesc", "sDesc")
        {
        }
    }
}
