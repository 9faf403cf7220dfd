using EZdb;
using EZdb.ezgocoil;
using EZMisc;

namespace EZMiscForms
{
    /// <summary>The mail accounts of the maker's online service, by which a station that has none of its own sends its mails.</summary>
    public static class CMailing
    {
        /// <summary>The service's account iAccount (1: the checks' mail, 2: the properties' mails).</summary>
        public static EzSmtp EzSmtp(CInfoToken _Token, int iAccount)
        {
            return new CWebService(_Token).EzSmtp(iAccount);
        }
    }
}
