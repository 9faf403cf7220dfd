/*
 * Lists report keys in one ListBox, menu reports first, and keeps each key in _lstRpts at the same
 * index as its translated name. OpenRpt hands a menu report to COpenRpts. Any other report is
 * turned into XML by sXmlRpt, which calls the CStatRpts or CLocalMdb method for that key. That XML
 * is shown in a non-modal frmSimpleHtml with an XSL sheet named after the key, or Report.xsl when
 * no such sheet exists. sXmlDs gives DataSet results the same XML shape with the report's name in
 * sRptName. Errors while building a report are logged, not shown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using EZCommon;
using EZdb;
using EZMisc;
using EZMiscForms;
using EZResMgr;
using MidaLia.MyClasses;

namespace MidaLia
{
    /// <summary>
    /// The reports screen of the main window (an MDI child); the caller opens it and reads nothing back.
    /// Lists the menus' reports and the reports of CStatRpts and CLocalMdb by their translated names, and opens the one chosen for the
    /// period chosen in the report screen (frmSimpleHtml): a menu's report through COpenRpts, the others through sXmlRpt and their sheet.
    /// txtParam: what a report asks besides the period (RptResSummary's order, the address book's word, the clerk of the clerks' reports).
    /// </summary>
    public class frmReports : Form
    {
        private CSettings _Settings;
        private ListBox lstReports;
        private DateTimePicker dtpStart, dtpEnd;
        private TextBox txtParam;
        private Button btOpen;
        /// <summary>
        /// The list shows only translated names, so the keys are kept here, parallel to
        /// lstReports.Items; AddRpt adds to both in step.
        /// </summary>
        private List<string> _lstRpts = new List<string>();

        /// <summary>
        /// OpenRpt tests membership in this array, so a key listed here goes to COpenRpts and never
        /// to sXmlRpt.
        /// </summary>
        private static readonly string[] _asMenuRpts = {
            "CanceledOrders", "OrdersByDtCreated", "OrdersByDtStart", "Agents", "Nationality", "MailsLog", "Coupons", "Bills", "kremmer", "EZCredit",
            "MonthStatistics", "Cleanings", "CleaningsTotals", "RptServices", "DailyServices", "kitchen", "dinningRoom", "DailyDinningRoom", "LMS",
            "CashRegRibbon", "AptMng", "RptOffLineToOnLine", "CheckInLabes" };

        /// <summary>
        /// Keys built by sXmlRpt. A key missing from its switch gives an empty report holding only
        /// its name.
        /// </summary>
        private static readonly string[] _asRpts = {
            "dsClerkFollowUp", "dsClerkProduction", "dsRptCloseInquirySum", "dsRptExtrasList_AllColumns", "dsRptInventoryIn", "dsRptOrders_AllCols",
            "dsRptRoomingList_AllColumns", "dsRptInquiries", "xmlDailyReport", "dsRptRoomingList", "xmlRptAcent", "xmlRptExtraOrders", "xmlAptMng",
            "xmlRptCheckOuts", "xmlRptRoomingList", "xmlRptYearlyVacancy", "xmlClerkFollowUp", "xmlIncomeRptGroupBy", "xmlIncome_Detailed_ByDtStart",
            "xmlIncome_Detailed_GroupByOrder", "xmlOccupancyRptGroupBy", "xmlIncome_Detailed_PropertyOwner2", "xmlRptActivities", "xmlOcc_Detailed_GroupByDay",
            "xmlRptActivitiesByDate", "xmlRptActivities_AttendantSummary", "xmlRptMarketingMgr", "xmlRptResSummary", "xmlRptCosts",
            "xmlRptMarketingAdvertisers", "xmlRptSimple_BySQlNameAndIndex", "xmlRptClientsSegmentation", "xmlRptOcc", "xmlRptOccDaily", "RptOccByWeekDay",
            "RptOccStatus", "RptOccRel", "RptMonthlyOrders", "XmlAddressBook", "RptCheckInLabels", "RptCheckInOutStay_Total", "XmlRptInventory",
            "XmlRptOffLineToOnLine", "XmlRptBySubItem" };

        public frmReports(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "frmReports";
            Text = _Settings.mdb.Translate("Reports", _Settings.Token.eLang);

            FlowLayoutPanel pnlTop = new FlowLayoutPanel();
            pnlTop.Dock = DockStyle.Top;
            pnlTop.Height = 30;
            dtpStart = new DateTimePicker();
            dtpStart.Name = "dtpStart";
            dtpStart.Format = DateTimePickerFormat.Short;
            // The period starts on the first of the current month by dt.Now(). For example, on the
            // 17th it runs from the 1st of that month.
            dtpStart.Value = new DateTime(dt.Now().Year, dt.Now().Month, 1);
            dtpEnd = new DateTimePicker();
            dtpEnd.Name = "dtpEnd";
            dtpEnd.Format = DateTimePickerFormat.Short;
            // The end is one month after the start. Since OpenRpt includes the end day, the
            // default period also covers the first day of the next month.
            dtpEnd.Value = dtpStart.Value.AddMonths(1);
            txtParam = new TextBox();
            txtParam.Name = "txtParam";
            btOpen = new Button();
            btOpen.Name = "btOpen";
            btOpen.Text = _Settings.mdb.Translate("Open", _Settings.Token.eLang);
            btOpen.Click += delegate { OpenRpt(); };
            pnlTop.Controls.AddRange(new Control[] { dtpStart, dtpEnd, txtParam, btOpen });

            lstReports = new ListBox();
            lstReports.Name = "lstReports";
            lstReports.Dock = DockStyle.Fill;
            // Double-clicking a name opens it, just like the Open button.
            lstReports.DoubleClick += delegate { OpenRpt(); };
            // Menu reports are added first, so their indexes come before the others in both lists.
            foreach (string sRpt in _asMenuRpts)
                AddRpt(sRpt);
            foreach (string sRpt in _asRpts)
                AddRpt(sRpt);
            Controls.Add(lstReports);
            Controls.Add(pnlTop);
        }

        private void AddRpt(string sRpt)
        {
            _lstRpts.Add(sRpt);
            lstReports.Items.Add(_Settings.mdb.Translate(sRpt, _Settings.Token.eLang));
        }

        /// <summary>Opens the report chosen for the period chosen (its end day included), as the button Open does.</summary>
        public void OpenRpt()
        {
            // With nothing selected, nothing opens.
            if (lstReports.SelectedIndex < 0)
                return;
            string sRpt = _lstRpts[lstReports.SelectedIndex];
            // The time of day is dropped from both pickers.
            DateTime dtStart = dtpStart.Value.Date, dtEnd = dtpEnd.Value.Date;
            // Menu reports get the period's end day itself and txtParam's raw text.
            if (Array.IndexOf(_asMenuRpts, sRpt) >= 0)
            {
                COpenRpts.OpenRpt(_Settings, sRpt, dtStart, dtEnd, txtParam.Text);
                return;
            }
            CInfoToken _Token = _Settings.Token;
            CMdb _mdb = _Settings.mdb;
            try
            {
                frmSimpleHtml frm = new frmSimpleHtml(_Token);
                frm.sTitle = _mdb.Translate(sRpt, _Token.eLang);
                // An empty or null result, from an unknown key or from a method, is replaced by
                // the empty DataSet XML, so the page shows at least the report's name.
                frm.sXML = sXmlRpt(sRpt, frm.sTitle, dtStart, dtEnd);
                if (string.IsNullOrEmpty(frm.sXML))
                    frm.sXML = sXmlDs(null, frm.sTitle);
                // Two keys use sheets with other names; every other key looks for a sheet named
                // after itself with .xsl.
                string sSheet = sRpt == "xmlOccupancyRptGroupBy" ? "Occupancy" : sRpt == "xmlIncomeRptGroupBy" ? "Income" : sRpt;
                frm.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, sSheet + ".xsl");
                // Without a sheet for the key, the general Report.xsl is used.
                if (!File.Exists(frm.sXslPath))
                    frm.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "Report.xsl");
                frm.LoadHtml(0, 0, _mdb);
                frm.bIsNotDialog = true;
                // Show is non-modal, so OpenRpt returns while the report window stays open.
                frm.Show();
            }
            catch (Exception ex)
            {
                // Only the key and the exception are logged; the user sees no window and no
                // message.
                CLogger.LogErr("frmReports.OpenRpt " + sRpt, ex);
            }
        }

        /// <summary>
        /// txtParam read as an integer: "12" gives 12, while blank or non-numeric text such as
        /// "A12" gives 0.
        /// </summary>
        private int iParam
        {
            get
            {
                int i;
                return int.TryParse(txtParam.Text, out i) ? i : 0;
            }
        }

        /// <summary>The XML of the report sRpt of the station's property over dtStart..dtEnd, as its method computes it (a DataSet: its tables).</summary>
        private string sXmlRpt(string sRpt, string sName, DateTime dtStart, DateTime dtEnd)
        {
            CInfoToken _Token = _Settings.Token;
            CMdb mdb = _Settings.mdb;
            bool bHeadOffice = _Token.bHeadOffice;
            short iItemId = _Token.iItemId;
            eLang_t eLang = _Token.eLang;
            // Some methods below get dtTo, the day after the end chosen, and others get dtEnd
            // itself; which one is fixed for each case.
            DateTime dtTo = dtEnd.AddDays(1);
            switch (sRpt)
            {
            // The clerk reports take their extra number from txtParam through iParam.
            case "dsClerkFollowUp": return sXmlDs(CStatRpts.dsClerkFollowUp(_Token, bHeadOffice, mdb, _Token.Item, (int)eLang, sName, dtStart, dtEnd, iParam, 0), sName);
            case "dsClerkProduction": return sXmlDs(CStatRpts.dsClerkProduction(_Token, bHeadOffice, mdb, _Token.Item, (int)eLang, sName, dtStart, dtEnd, iParam, EZCommon.Common.eByDateType_t.dtCreated), sName);
            // The ds cases get DataSets that sXmlDs wraps; the xml and Rpt cases return their XML
            // text as it comes.
            case "dsRptCloseInquirySum": return sXmlDs(CLocalMdb.dsRptCloseInquirySum(mdb, _Token, dtStart, dtEnd), sName);
            case "dsRptExtrasList_AllColumns": return sXmlDs(CLocalMdb.dsRptExtrasList_AllColumns(_Token, mdb, CLocalMdb.eDataSource_t.ALL, bHeadOffice, iItemId, sRpt, sName, dtStart, dtTo), sName);
            case "dsRptInventoryIn": return sXmlDs(CLocalMdb.dsRptInventoryIn(_Token, mdb, bHeadOffice, iItemId, sRpt, sName, dtStart, dtTo), sName);
            case "dsRptOrders_AllCols": return sXmlDs(CLocalMdb.dsRptOrders_AllCols(_Token, mdb, bHeadOffice, iItemId, sRpt, sName, RptOrders_ByWhat_e.ByDtStart, dtStart, dtTo), sName);
            case "dsRptRoomingList_AllColumns": return sXmlDs(CLocalMdb.dsRptRoomingList_AllColumns(_Token, mdb, bHeadOffice, iItemId, sRpt, sName, dtStart, dtTo), sName);
            case "dsRptInquiries": return sXmlDs(CLocalMdb.dsRptInquiries(mdb, _Token, dtStart, dtEnd, 0, "0"), sName);
            // The daily report gets only the start date.
            case "xmlDailyReport": return CLocalMdb.xmlDailyReport(_Token, mdb, bHeadOffice, iItemId, dtStart);
            case "dsRptRoomingList": return sXmlDs(CLocalMdb.dsRptRoomingList(_Token, mdb, bHeadOffice, iItemId, sRpt, sName, dtStart, dtTo), sName);
            case "xmlRptAcent": return CLocalMdb.xmlRptAcent(_Token, mdb, bHeadOffice, iItemId, sRpt, sName, dtStart, dtEnd);
            // txtParam's number is passed as a short here.
            case "xmlRptExtraOrders": return CLocalMdb.xmlRptExtraOrders(_Token, mdb, (short)iParam, bHeadOffice, iItemId, sRpt, sName, dtStart, dtEnd);
            case "xmlAptMng": return CLocalMdb.xmlAptMng(_Token, mdb, bHeadOffice, iItemId, sRpt, sName, dtStart, dtEnd);
            case "xmlRptCheckOuts": return CLocalMdb.xmlRptCheckOuts(_Token, mdb, bHeadOffice, iItemId, sRpt, sName, dtStart, dtEnd, true);
            case "xmlRptRoomingList": return CLocalMdb.xmlRptRoomingList(_Token, mdb, bHeadOffice, iItemId, sRpt, sName, dtStart, dtEnd);
            case "xmlRptYearlyVacancy": return CLocalMdb.xmlRptYearlyVacancy(_Token, mdb, iItemId, iParam, dtStart, dtEnd);
            case "xmlClerkFollowUp": return CStatRpts.xmlClerkFollowUp(_Token, bHeadOffice, mdb, _Token.Item, (int)eLang, sName, dtStart, dtEnd, iParam, 0);
            // Grouped by sub item; OpenRpt shows this key with Income.xsl.
            case "xmlIncomeRptGroupBy": return CStatRpts.xmlIncomeRptGroupBy(bHeadOffice, mdb, iItemId, CStatRpts.eGroupBy_t.SubItem, sName, dtStart, dtTo, eLang);
            case "xmlIncome_Detailed_ByDtStart": return CStatRpts.xmlIncome_Detailed_ByDtStart(_Token, bHeadOffice, mdb, iItemId, sName, dtStart, dtTo, eLang, 0);
            case "xmlIncome_Detailed_GroupByOrder": return CStatRpts.xmlIncome_Detailed_GroupByOrder(_Token, bHeadOffice, mdb, iItemId, sName, dtStart, dtTo, eLang);
            // Grouped by sub item; OpenRpt shows this key with Occupancy.xsl.
            case "xmlOccupancyRptGroupBy": return CStatRpts.xmlOccupancyRptGroupBy(bHeadOffice, mdb, iItemId, CStatRpts.eGroupBy_t.eBySubItemId, sName, dtStart, dtTo, eLang);
            case "xmlIncome_Detailed_PropertyOwner2": return CStatRpts.xmlIncome_Detailed_PropertyOwner2(_Token, bHeadOffice, mdb, iItemId, sName, dtStart, dtTo, eLang, iParam, 0);
            case "xmlRptActivities": return CStatRpts.xmlRptActivities(_Token, 0, true, bHeadOffice, mdb, iItemId, sName, dtStart, dtTo, eLang, 0, sRpt);
            case "xmlOcc_Detailed_GroupByDay": return CStatRpts.xmlOcc_Detailed_GroupByDay(_Token, bHeadOffice, mdb, iItemId, sName, dtStart, dtTo, eLang);
            case "xmlRptActivitiesByDate": return CStatRpts.xmlRptActivitiesByDate(bHeadOffice, mdb, iItemId, sName, dtStart, dtTo, eLang);
            case "xmlRptActivities_AttendantSummary": return CStatRpts.xmlRptActivities_AttendantSummary(bHeadOffice, mdb, iItemId, sName, dtStart, dtTo, eLang, 0);
            // The period, as yyyy-MM-dd dates, is written in just before the sRptName tag so the
            // sheet can show it. If the XML has no <sRptName> tag, nothing is added.
            case "xmlRptMarketingMgr": return CStatRpts.xmlRptMarketingMgr(_Token, mdb, bHeadOffice, iItemId, sName, dtStart, dtEnd)
                    .Replace("<sRptName>", "<dtStart>" + dtStart.ToString("yyyy-MM-dd") + "</dtStart><dtEnd>" + dtEnd.ToString("yyyy-MM-dd") + "</dtEnd><sRptName>");
            // No period is passed: the number in txtParam picks the order.
            case "xmlRptResSummary": return CStatRpts.xmlRptResSummary(_Token, mdb, iItemId, iParam, eOrderLineType_t.Reservation, sName);
            case "xmlRptCosts": return CStatRpts.xmlRptCosts(_Token, bHeadOffice, mdb, iItemId, sName, dtStart, dtTo, eLang, false, 0);
            case "xmlRptMarketingAdvertisers": return CStatRpts.xmlRptMarketingAdvertisers(_Token, mdb, bHeadOffice, iItemId, sName, dtStart, dtEnd);
            // The query name CheckOutList and the index 4 are fixed for this key.
            case "xmlRptSimple_BySQlNameAndIndex": return CStatRpts.xmlRptSimple_BySQlNameAndIndex(_Token, mdb, bHeadOffice, iItemId, sName, "CheckOutList", 4, dtStart, dtEnd);
            case "xmlRptClientsSegmentation": return CStatRpts.xmlRptClientsSegmentation(bHeadOffice, mdb, iItemId, sName);
            case "xmlRptOcc": return CStatRpts.xmlRptOcc(_Token, bHeadOffice, mdb, iItemId, _Token.iItemBranchId, sName, dtStart, dtTo, eLang, CStatRpts.eGroupBy_t.Month);
            // Only the year and month of the start date are passed.
            case "xmlRptOccDaily": return CStatRpts.xmlRptOccDaily(_Token, bHeadOffice, mdb, iItemId, _Token.iItemBranchId, sName, dtStart.Year, dtStart.Month, eLang);
            case "RptOccByWeekDay": return CStatRpts.RptOccByWeekDay(bHeadOffice, mdb, iItemId, sName, dtStart, dtTo, eLang);
            case "RptOccStatus": return CStatRpts.RptOccStatus(bHeadOffice, mdb, iItemId, sName, dtStart, dtTo, eLang);
            case "RptOccRel": return CStatRpts.RptOccRel(bHeadOffice, mdb, iItemId, _Token.iItemBranchId, sName, dtStart, dtTo, eLang);
            case "RptMonthlyOrders": return CStatRpts.RptMonthlyOrders(bHeadOffice, mdb, iItemId, sName, dtStart, dtTo, eLang, 0);
            // The raw text of txtParam, not its number, is passed on.
            case "XmlAddressBook": return CStatRpts.XmlAddressBook(bHeadOffice, mdb, iItemId, eLang, txtParam.Text);
            // The label XML pieces are joined after each one's XML declaration is removed. They
            // are wrapped in one NewDataSet root with the report's name first, giving a single
            // document.
            case "RptCheckInLabels": return "<NewDataSet><sRptName>" + CStr.ParseXmlCompitible(sName) + "</sRptName>" +
                string.Join("", CStatRpts.RptCheckInLabels(bHeadOffice, mdb, iItemId, _Token.iItemBranchId, sName, dtStart, eLang)).Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>", "") + "</NewDataSet>";
            case "RptCheckInOutStay_Total": return CStatRpts.RptCheckInOutStay_Total(bHeadOffice, mdb, iItemId, _Token.iItemBranchId, sName, dtStart, dtEnd, eLang);
            case "XmlRptInventory": return CLocalMdb.XmlRptInventory(_Token, mdb, iItemId, sRpt, sName);
            case "XmlRptOffLineToOnLine": return CLocalMdb.XmlRptOffLineToOnLine(_Token, mdb, dtStart, dtTo);
            case "XmlRptBySubItem": return CLocalMdb.XmlRptBySubItem(bHeadOffice, mdb, iItemId, sRpt, sName, dtStart, dtTo, iParam);
            }
            // Keys not handled above return an empty string, which OpenRpt replaces with the empty
            // DataSet XML.
            return "";
        }

        /// <summary>A report's DataSet as XML: its tables' rows under NewDataSet, with the report's name.</summary>
        private static string sXmlDs(DataSet ds, string sName)
        {
            // A null DataSet gives a root with no rows.
            string sXml = "<NewDataSet />";
            if (ds != null)
            {
                // The rename makes GetXml's root NewDataSet, the tag the replacements below look
                // for.
                ds.DataSetName = "NewDataSet";
                sXml = ds.GetXml();
            }
            // A self-closed root is first opened so the name can go in; then sRptName, passed
            // through CStr.ParseXmlCompitible, becomes the root's first child. For example, null
            // and "Sales" give <NewDataSet><sRptName>Sales</sRptName></NewDataSet>.
            return sXml.Replace("<NewDataSet />", "<NewDataSet></NewDataSet>").Replace("<NewDataSet>", "<NewDataSet><sRptName>" + CStr.ParseXmlCompitible(sName) + "</sRptName>");
        }
    }
}
