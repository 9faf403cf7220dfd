using System;
using System.Text;

namespace EZCommon
{
    /// <summary>Text helpers of the program.</summary>
    public static class CStr
    {
        private static bool IsHeb(char c)
        {
            return c >= '\u0590' && c <= '\u05FF';
        }

        /// <summary>A Hebrew text in visual order (as the DOS files of the bookkeeping export hold it): reversed, with each run of digits and Latin letters kept as it reads. A text with no Hebrew stays as it is.</summary>
        public static string ReverseHeb(string sText)
        {
            if (string.IsNullOrEmpty(sText) || !Array.Exists(sText.ToCharArray(), IsHeb))
                return sText ?? "";
            char[] a = sText.ToCharArray();
            Array.Reverse(a);
            StringBuilder sb = new StringBuilder();
            int i = 0;
            while (i < a.Length)
            {
                if (IsHeb(a[i]) || char.IsWhiteSpace(a[i]))
                {
                    sb.Append(a[i++]);
                    continue;
                }
                int j = i;
                while (j < a.Length && !IsHeb(a[j]) && !char.IsWhiteSpace(a[j]))
                    j++;
                for (int k = j - 1; k >= i; k--)
                    sb.Append(a[k]);
                i = j;
            }
            return sb.ToString();
        }

        /// <summary>The text with the characters that XML reserves written as entities.</summary>
        public static string ParseXmlCompitible(string s)
        {
            if (s == null)
                return "";
            return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
        }
    }
}
