using System.Collections.Generic;
using EZCommon;

namespace EZdb
{
    public partial class CMdb
    {
        private Dictionary<string, string> _dicTranslations = new Dictionary<string, string>();

        /// <summary>
        /// The translation of sKey in eLang; with bCached, a key once read is kept and not read again (the main window's
        /// button and filter texts).
        /// </summary>
        public string Translate(bool bCached, string sKey, eLang_t eLang)
        {
            if (!bCached)
                return Translate(sKey, eLang);
            string sCacheKey = ((int)eLang).ToString() + ";" + sKey;
            string sValue;
            lock (_dicTranslations)
            {
                if (_dicTranslations.TryGetValue(sCacheKey, out sValue))
                    return sValue;
            }
            sValue = Translate(sKey, eLang);
            lock (_dicTranslations)
            {
                _dicTranslations[sCacheKey] = sValue;
            }
            return sValue;
        }
    }
}
