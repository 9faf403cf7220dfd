using System;

namespace EZCommon
{
    /// <summary>Text helpers of the program.</summary>
    public static class CStr
    {
        /// <summary>The text with the characters that XML reserves written as entities.</summary>
        public static string ParseXmlCompitible(string s)
        {
            if (s == null)
                return "";
            return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
        }
    }
}
