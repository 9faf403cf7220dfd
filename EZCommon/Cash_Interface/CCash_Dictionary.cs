namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's words (Dictionary): the word of a key in a language; the key itself where it has none.</summary>
    public class CCash_Dictionary : CCash_Table<bxDictionary>
    {
        public CCash_Dictionary(EZdb.CMdb a_mdb)
            : base(a_mdb, "Dictionary", "sKey", "1 = 1")
        {
        }

        public string Get(eLang_t eLang, string sKey)
        {
            foreach (bxDictionary Row in Rows("iLang = " + ((int)eLang).ToString() + " AND sKey = '" + sKey.Replace("'", "''") + "'"))
                return Row.sValue;
            return sKey;
        }
    }
}
