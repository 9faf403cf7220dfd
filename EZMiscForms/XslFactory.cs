using System;
using System.IO;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZMiscForms
{
    /// <summary>Where the XSL sheets that turn the reports' XML into HTML stand: XmlXsl beside the program,
    /// a sheet of the user's language (XmlXsl\&lt;language&gt;\) before the common one.</summary>
    public static class XslFactory
    {
        public static string XmlXslPath(CInfoToken _Token, CMdb mdb, eLang_t eLang, string sFileName)
        {
            string sDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XmlXsl");
            string sLangPath = Path.Combine(Path.Combine(sDir, eLang.ToString()), sFileName);
            return File.Exists(sLangPath) ? sLangPath : Path.Combine(sDir, sFileName);
        }
    }
}
