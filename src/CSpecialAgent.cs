using System;
using System.IO;
using System.Text.RegularExpressions;
using EZdb;
using EZMisc;

namespace MidaLia
{
    /// <summary>
    /// The report sheets of the user's language: XmlXsl\&lt;language&gt;\ holds the common sheets of XmlXsl with their
    /// headers (th) translated, and XslFactory takes them before the common ones.
    /// </summary>
    public static class CSpecialAgent
    {
        private static string LangDir(CSettings _Settings)
        {
            return Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XmlXsl"), _Settings.Token.eLang.ToString());
        }

        /// <summary>Drops the translated sheets (a new version, a new language), so that they are made again from the common ones.</summary>
        public static bool ClearXsls(CSettings _Settings, CMdb mdb)
        {
            try
            {
                string sLangDir = LangDir(_Settings);
                if (Directory.Exists(sLangDir))
                    foreach (string sFile in Directory.GetFiles(sLangDir, "*.xsl"))
                        File.Delete(sFile);
                return true;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CSpecialAgent.ClearXsls", ex);
                return false;
            }
        }

        /// <summary>Writes the sheets of the user's language from the common ones (bForce: also those already written).</summary>
        public static bool TranslateXslCssFiles(CSettings _Settings, CMdb mdb, bool bForce)
        {
            try
            {
                string sLangDir = LangDir(_Settings);
                Directory.CreateDirectory(sLangDir);
                foreach (string sFile in Directory.GetFiles(Path.GetDirectoryName(sLangDir), "*.xsl"))
                {
                    string sTo = Path.Combine(sLangDir, Path.GetFileName(sFile));
                    if (!bForce && File.Exists(sTo))
                        continue;
                    string sXsl = Regex.Replace(File.ReadAllText(sFile), "<th>([^<]+)</th>", m => "<th>" + mdb.Translate(m.Groups[1].Value, _Settings.Token.eLang) + "</th>");
                    File.WriteAllText(sTo, sXsl);
                }
                return true;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CSpecialAgent.TranslateXslCssFiles", ex);
                return false;
            }
        }
    }
}
