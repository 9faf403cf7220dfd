using System;
using System.Globalization;
using System.Text;

namespace EZCommon
{
    /// <summary>Text helpers: Hebrew for printers that print left to right, XML text, and the fixed-width fields of the tax authority's open format.</summary>
    public static class CStr
    {
        private static bool IsHeb(char c)
        {
            return c >= '\u0590' && c <= '\u05FF';
        }

        /// <summary>A Hebrew text in visual order (for a printer that prints left to right, and the DOS files of the bookkeeping export): reversed, with each run of digits and Latin letters kept as it reads. A text with no Hebrew stays as it is.</summary>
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

        /// <summary>The text as XML may hold it (&amp; &lt; &gt; &quot; &apos; escaped).</summary>
        public static string ParseXmlCompitible(string sText)
        {
            if (sText == null)
                return "";
            return sText.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
        }

        /// <summary>A number in iLen places, filled on the left with sFill.</summary>
        public static string Format(int iValue, int iLen, string sFill)
        {
            return Format(iValue.ToString(CultureInfo.InvariantCulture), iLen, sFill);
        }

        /// <summary>A field of iLen places: filled with "0" on the left (a number) or with sFill on the right (a text); cut to iLen.</summary>
        public static string Format(string sValue, int iLen, string sFill)
        {
            sValue = (sValue ?? "").Replace("\r", " ").Replace("\n", " ");
            char cFill = string.IsNullOrEmpty(sFill) ? ' ' : sFill[0];
            if (sValue.Length > iLen)
                return cFill == '0' ? sValue.Substring(sValue.Length - iLen) : sValue.Substring(0, iLen);
            return cFill == '0' ? sValue.PadLeft(iLen, '0') : sValue.PadRight(iLen, cFill);
        }

        /// <summary>An amount in iLen places: its sign, then its agorot (two decimals, no point) filled with zeros.</summary>
        public static string Format(decimal cValue, int iLen)
        {
            long lAgorot = (long)Math.Round(Math.Abs(cValue) * 100, MidpointRounding.AwayFromZero);
            return (cValue < 0 ? "-" : "+") + Format(lAgorot.ToString(CultureInfo.InvariantCulture), iLen - 1, "0");
        }

        /// <summary>A date as yyyyMMdd.</summary>
        public static string FormatDate(DateTime dtDate)
        {
            return dtDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }

        /// <summary>A time as HHmm.</summary>
        public static string FormatTime(DateTime dtDate)
        {
            return dtDate.ToString("HHmm", CultureInfo.InvariantCulture);
        }

        /// <summary>A card number as the program may keep it: all its digits hidden but the last four.</summary>
        public static string EnCode_CreditCardNo(string sCardNo)
        {
            string sDigits = new string(Array.FindAll((sCardNo ?? "").ToCharArray(), char.IsDigit));
            if (sDigits.Length <= 4)
                return sDigits;
            return new string('*', sDigits.Length - 4) + sDigits.Substring(sDigits.Length - 4);
        }
    }
}
