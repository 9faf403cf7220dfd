/*
 * Builds HTML for forms from template files and translates it. InnerHTML parses the template at
 * the scripts directory plus the given name, then translates the result unless the name already
 * carries the language suffix. TranslateButtons passes the text through to the shared helper.
 */
using System;
using System.Windows.Forms;
using System.ServiceModel.Channels;
using EZCommon;
using EZdb;
using EZMisc;
using EZMiscForms;

namespace MidaLia
{
    public static class CBalagan
    {
        public static String InnerHTML(CMdb _mdb, CInfoToken _Token, String sName, eLang_t eLang, String _sScriptsDir)
        {
            string sInnerHTML;

            CHtmlTemplateParser P = new CHtmlTemplateParser();
            P.sTemplateFileName = _sScriptsDir + sName;

            sInnerHTML = Convert.ToString(P.GetParsedHtmlFile());
            // Example: for a language whose numeric value is 2, "Page_2.htm" is taken as already
            // translated, while "Page.htm" goes through TranslateScript.
            if (sName.IndexOf("_" + Convert.ToInt32(eLang).ToString() + ".htm") == -1)
                sInnerHTML = CWasMisc.TranslateScript(sInnerHTML, _mdb, _Token, eLang);

            return sInnerHTML;

       }

        public static String TranslateButtons(string sInnerHTML, eLang_t eLang)
        {
            sInnerHTML = EZMiscForms.CWasMisc.TranslateButtons(sInnerHTML, eLang);
            return sInnerHTML;
        }
    }
}
