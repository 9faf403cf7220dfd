using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    /// <summary>
    /// The report screen: the report's XML (sXML) turned into HTML by its XSL sheet (sXslPath) and shown in a browser.
    /// The HTML stays in sHtml (Mono's WebBrowser has no engine to show it).
    /// </summary>
    public class frmSimpleHtml : Form
    {
        private CInfoToken _Token;
        private WebBrowser webBrowser1;

        public string sTitle = "";
        public string sXslPath = "";
        public string sXML = "";
        public string sHtml = "";
        public bool bIsNotDialog;
        public bool bXlsExport;
        public eSimpleHtml_t eType = eSimpleHtml_t.eNone;

        public frmSimpleHtml(CInfoToken a_Token)
        {
            _Token = a_Token;
            webBrowser1 = new WebBrowser();
            webBrowser1.Dock = DockStyle.Fill;
            Controls.Add(webBrowser1);
        }

        /// <summary>Turns sXML into HTML with the sheet sXslPath and shows it in a window of that size.</summary>
        public bool LoadHtml(int iWidth, int iHeight, CMdb mdb)
        {
            Text = sTitle;
            ClientSize = new Size(iWidth, iHeight);
            try
            {
                XslCompiledTransform xsl = new XslCompiledTransform();
                xsl.Load(sXslPath);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(sXML);
                using (StringWriter sw = new StringWriter())
                {
                    xsl.Transform(doc, null, sw);
                    sHtml = sw.ToString();
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("frmSimpleHtml.LoadHtml " + sXslPath, ex);
                return false;
            }
            try { webBrowser1.DocumentText = sHtml; }
            catch (Exception ex) { CLogger.LogErr("frmSimpleHtml.LoadHtml: no browser", ex); }
            return true;
        }
    }
}
