using System;
using System.Text.RegularExpressions;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZMiscForms
{
    /// <summary>The HTML of the screens in the user's language.</summary>
    public static class CWasMisc
    {
        /// <summary>Each word of the template written [[key]] becomes its translation (Dictionary) in eLang.</summary>
        public static string TranslateScript(string sHtml, CMdb _mdb, CInfoToken _Token, eLang_t eLang)
        {
            return Regex.Replace(sHtml ?? "", @"\[\[([^\[\]]+)\]\]", m => _mdb.Translate(m.Groups[1].Value, eLang));
        }

        /// <summary>The template sFileName of the Scripts folder beside the program, translated in eLang (MidaLia.CBalagan.InnerHTML).</summary>
        public static string InnerHTML(string sFileName, CMdb _mdb, CInfoToken _Token, eLang_t eLang)
        {
            return MidaLia.CBalagan.InnerHTML(_mdb, _Token, sFileName, eLang, System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scripts") + System.IO.Path.DirectorySeparatorChar);
        }

        private static readonly string[,] _aHebButtons = new string[,] {
            { "OK", "אישור" }, { "Cancel", "ביטול" }, { "Yes", "כן" }, { "No", "לא" }, { "Close", "סגור" }, { "Save", "שמור" }, { "Print", "הדפס" } };

        /// <summary>The captions of the page's buttons (value="..." of an input of type button or submit) in eLang.</summary>
        public static string TranslateButtons(string sHtml, eLang_t eLang)
        {
            if (eLang != eLang_t.Heb)
                return sHtml;
            return Regex.Replace(sHtml ?? "", @"<input\b[^>]*\btype\s*=\s*[""']?(button|submit)[^>]*>", m =>
            {
                string sTag = m.Value;
                for (int i = 0; i < _aHebButtons.GetLength(0); i++)
                    sTag = Regex.Replace(sTag, @"\bvalue\s*=\s*([""'])" + _aHebButtons[i, 0] + @"\1", "value=\"" + _aHebButtons[i, 1] + "\"", RegexOptions.IgnoreCase);
                return sTag;
            }, RegexOptions.IgnoreCase);
        }
    }
}
