using System;
using EZCommon;

namespace EZMisc
{
    /// <summary>
    /// What the whole program shares about this station: its paths, its property (item), its language and its dictionary.
    /// </summary>
    public class CInfoToken
    {
        public string sDataDir = "";
        public string sMdbPath = "";
        public string sQueriesDir = "";

        public short iItemId;
        public short iParentItemId;

        public eLang_t eLang = eLang_t.Heb;
        public EZResMgr.CDictionary Dictionary;
    }
}
