namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's row of a word: Dictionary.</summary>
    public class bxDictionary
    {
        public string sKey = "";
        public short iLang;
        public string sValue = "";
    }
}
