using System;

namespace EZCommon
{
    /// <summary>String helpers.</summary>
    public static class CStr
    {
        /// <summary>The text with the characters that XML reserves written as entities, so that it can stand inside XML built as a string.</summary>
        public static string ParseXmlCompitible(string s)
        {
            if (s == null) return "";
            return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
        }
    }
}
