using System;
using System.IO;
using EZMisc;

namespace EZMiscForms
{
    /// <summary>An HTML template of the Scripts folder (sTemplateFileName), read for a screen.</summary>
    public class CHtmlTemplateParser
    {
        public string sTemplateFileName = "";

        /// <summary>The template's HTML; "" where the file can't be read.</summary>
        public object GetParsedHtmlFile()
        {
            try
            {
                return File.ReadAllText(Path.DirectorySeparatorChar == '\\' ? sTemplateFileName : sTemplateFileName.Replace('\\', Path.DirectorySeparatorChar));
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CHtmlTemplateParser.GetParsedHtmlFile " + sTemplateFileName, ex);
                return "";
            }
        }
    }
}
