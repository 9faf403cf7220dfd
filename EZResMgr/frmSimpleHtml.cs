using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using EZCommon;
using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr
{
    /// <summary>
    /// The report screen: the report's XML (sXML) turned into HTML by its XSL sheet (sXslPath) and shown in a browser.
    /// The HTML stays in sHtml (Mono's WebBrowser has no engine to show it). The sheet's links (drill-downs, "more") raise their
    /// names on the program's bus through window.external.RaiseEvent.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class frmSimpleHtml : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        private WebBrowser webBrowser1;

        public string sTitle = "";
        public string sXslPath = "";
        public string sXML = "";
        public string sHtml = "";
        public bool bIsNotDialog;
        public bool bXlsExport;
        public eSimpleHtml_t eType = eSimpleHtml_t.eNone;

        // the report made from data: XmlRptFactory turns dsData into sXML by the value of each filter in use
        // (up to five lists of "value,text" options; the chosen value is iDefaultValue, else the first option's)
        public DataSet dsData;
        public BCXmlRptFactory XmlRptFactory;
        public string sRptName = "";
        public bool bInvoiceHeader;
        public bool bUseFilter, bUseFilter2, bUseFilter3, bUseFilter4, bUseFilter5;
        public string sFilterName = "", sFilterName2 = "", sFilterName3 = "", sFilterName4 = "", sFilterName5 = "";
        public bool bZeroExists1, bZeroExists2, bZeroExists3, bZeroExists4, bZeroExists5;
        public int iDefaultValue = -1, iDefaultValue5 = -1;
        public bool bDisabled, bDisabled5;
        /// <summary>
        /// One list for each filter, index 0 to 4 for filters 1 to 5; each entry is "value,text",
        /// added one at a time through AddFilterOption to AddFilterOption5.
        /// </summary>
        private List<string>[] _alFilterOptions = { new List<string>(), new List<string>(), new List<string>(), new List<string>(), new List<string>() };
        public string AddFilterOption { set { _alFilterOptions[0].Add(value); } }
        public string AddFilterOption2 { set { _alFilterOptions[1].Add(value); } }
        public string AddFilterOption3 { set { _alFilterOptions[2].Add(value); } }
        public string AddFilterOption4 { set { _alFilterOptions[3].Add(value); } }
        public string AddFilterOption5 { set { _alFilterOptions[4].Add(value); } }

        // what the screen sends or prints: the mail's addresses (a button sends the report there: frmSimpleHtml.Mail.cs), the slip printer's parameters, the order of a reservation form
        public string sEmailAdd = "";
        public string sCC = "";
        public bool bPosPrinter;
        public string sPosPrintParams = "";
        public eLang_t eForceLang;
        public eDir_t eDir;
        public GuestRegCardData GuestCard;
        public int iOrderId;
        public short iOrderItemId, iOrderParentItemId;
        public eOrderLineType_t eOrderLineType;
        public bool bReservation;

        public void SetOrder(int a_iOrderId, short a_iItemId, short a_iParentItemId, eOrderLineType_t a_eLineType, bool a_bReservation)
        {
            iOrderId = a_iOrderId;
            iOrderItemId = a_iItemId;
            iOrderParentItemId = a_iParentItemId;
            eOrderLineType = a_eLineType;
            bReservation = a_bReservation;
        }

        /// <summary>The value of filter i (0..4): iDefaultValue (filters 1 and 5) when set, else the first option's.</summary>
        public string sFilterValue(int i)
        {
            // Only filters 1 and 5 have a default value; the other three always start at their
            // first option.
            int iDefault = i == 0 ? iDefaultValue : i == 4 ? iDefaultValue5 : -1;
            // A default of 0 counts as set; only a negative one falls through to the options.
            if (iDefault >= 0) return iDefault.ToString();
            // A filter with no options gets the value "0".
            if (_alFilterOptions[i].Count == 0) return "0";
            // The text before the first comma. An option with no comma is taken whole.
            return _alFilterOptions[i][0].Split(',')[0];
        }

        public void Print()
        {
            // A failed print is only logged, never thrown to the caller.
            try { webBrowser1.Print(); }
            catch (Exception ex) { CLogger.LogErr("frmSimpleHtml.Print", ex); }
        }

        public frmSimpleHtml(CInfoToken a_Token)
        {
            _Token = a_Token;
            webBrowser1 = new WebBrowser();
            webBrowser1.Dock = DockStyle.Fill;
            // The page's script reaches this form through window.external, which needs the class's
            // ComVisible(true); RaiseEvent and ExportToExcel are the members it calls.
            webBrowser1.ObjectForScripting = this;
            Controls.Add(webBrowser1);
        }

        partial void AddSendMail();

        public void PosPrint()
        {
            _Token.GeneralEvent.RaiseEvent("PosPrint", sPosPrintParams);
        }

        /// <summary>A link of the report (window.external): its name and the row's keys (sParam) on the program's bus, for the main window to open.</summary>
        public void RaiseEvent(string sDesc, string sParam)
        {
            _Token.GeneralEvent.RaiseEvent(sDesc, sParam);
        }

        /// <summary>The report's "Excel" link (window.external): its rows (Table) kept in a file, that the main window writes as sName's CSV (ExportToExcel: path;name).</summary>
        public void ExportToExcel(string sName)
        {
            // A fresh name for each export, so two exports never write the same file. The file is
            // left in the temp folder for the main window to read.
            string sPath = Path.Combine(Path.GetTempPath(), "MidaLia_" + Guid.NewGuid().ToString("N") + ".xml");
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(sXML);
            List<XmlNode> alRemove = new List<XmlNode>();
            // The nodes to drop are collected first, so the document isn't changed while the
            // selection is being walked.
            foreach (XmlNode node in doc.DocumentElement.SelectNodes("*[name() != 'Table']"))
                alRemove.Add(node);
            foreach (XmlNode node in alRemove)
                doc.DocumentElement.RemoveChild(node);
            doc.Save(sPath);
            // The main window gets "path;name" and splits it at the ';'.
            _Token.GeneralEvent.RaiseEvent("ExportToExcel", sPath + ";" + sName);
        }

        /// <summary>Turns sXML into HTML with the sheet sXslPath and shows it in a window of that size (0, 0: maximized).</summary>
        public bool LoadHtml(int iWidth, int iHeight, CMdb mdb)
        {
            Text = sTitle;
            _mdb = mdb;
            // A partial method: where no part gives it a body, this call does nothing.
            AddSendMail();
            // Find with false looks only at the form's own controls; it keeps a second LoadHtml
            // from adding a second button.
            if (bPosPrinter && Controls.Find("btPosPrint", false).Length == 0)
            {
                // the station's slip printer: the report printed there by the main window (PosPrint: what it is~its XML)
                Button btPosPrint = new Button();
                btPosPrint.Name = "btPosPrint";
                btPosPrint.Text = _Token.Dictionary.Translate("PosPrint");
                btPosPrint.Dock = DockStyle.Top;
                btPosPrint.Click += delegate { PosPrint(); };
                Controls.Add(btPosPrint);
            }
            // Only both sizes at 0 maximize; a single 0 is used as a size.
            if (iWidth == 0 && iHeight == 0)
                WindowState = FormWindowState.Maximized;   // no size given: room for the report, as the main window's report windows
            else
                ClientSize = new Size(iWidth, iHeight);
            // Without both a factory and data, sXML is used as the caller set it.
            if (XmlRptFactory != null && dsData != null)
            {
                DataView dvData = null;
                string sFilter = "", sSort = "";
                sXML = XmlRptFactory.sXml(_Token, sRptName, sRptName, dsData, null, ref dvData, ref sFilter, ref sSort,
                    new bool[] { bUseFilter, bUseFilter2, bUseFilter3, bUseFilter4, bUseFilter5 },
                    new string[] { sFilterName, sFilterName2, sFilterName3, sFilterName4, sFilterName5 },
                    new string[] { sFilterValue(0), sFilterValue(1), sFilterValue(2), sFilterValue(3), sFilterValue(4) },
                    new bool[] { bZeroExists1, bZeroExists2, bZeroExists3, bZeroExists4, bZeroExists5 }, false);
            }
            try
            {
                // On a failed transform this returns false, and sHtml keeps what it held before.
                sHtml = EZMiscForms.XslFactory.Transform(sXML, sXslPath);
            }
            catch (Exception ex)
            {
                CLogger.LogErr("frmSimpleHtml.LoadHtml " + sXslPath, ex);
                return false;
            }
            // A browser that can't take the HTML is only logged; the report still counts as
            // loaded, since sHtml holds it.
            try { webBrowser1.DocumentText = sHtml; }
            catch (Exception ex) { CLogger.LogErr("frmSimpleHtml.LoadHtml: no browser", ex); }
            return true;
        }
    }
}
