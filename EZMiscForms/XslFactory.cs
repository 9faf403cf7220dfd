using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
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

        /// <summary>The XML turned into HTML by the XSL sheet at sXslPath.</summary>
        public static string Transform(string sXml, string sXslPath)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(sXml);
            XslCompiledTransform xsl = new XslCompiledTransform();
            xsl.Load(sXslPath);
            using (StringWriter sw = new StringWriter())
            {
                xsl.Transform(doc, null, sw);
                return sw.ToString();
            }
        }
    }
}
