/*
 * Produces tax-authority reports for the business: it exports open-format files, shows document
 * reports, and checks that line numbers run without gaps. Each public method first resolves the
 * business name and tag number from mdb parameters chosen by the HP index. It then asks for a date
 * range in a dialog and queries or generates data through mdb. Reports go to frmSimpleHtml as an
 * XML string plus an XSL path. The constructor reads the HP index, and CreateOpenFrmtFiles may
 * replace it from a picker; every later call on the same instance then reports on that index.
 * DataPelet and DataPeletDocsTotal share the stored dtStart/dtEnd parameters, so each pre-fills
 * the other's dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.Data;
using System.Drawing;
using EZCommon;
using EZMisc;
using EZMiscForms;
using EZMiscForms.Forms;

namespace MidaLia
{
    // Israel tax files - Mof Gov
    partial class CMofGovTaxes
    {

        /// <summary>
        /// Source of the database access object (mdb) and of the Token, which carries the item ids,
        /// language and data directory used by every method.
        /// </summary>
        private CSettings _Settings;
        private CInfoToken _Token;
        /// <summary>
        /// The export range, set only by CreateOpenFrmtFiles once its dialog is accepted; the other
        /// methods keep their own local ranges.
        /// </summary>
        private DateTime _dtStart;
        private DateTime _dtEnd;
        private string _sDriveLetter;
        private string _sBusinessName;
        private short _iHPIndex; //0: business issues multi invoices, so have to recive index, else 0


        /// <summary>
        /// Reads the stored iHPIndex parameter for the invoice item. Any conversion or lookup
        /// failure is swallowed, which leaves the index at its default of 0, the unsuffixed
        /// business.
        /// </summary>
        public CMofGovTaxes(CSettings a_Settings)
        {
            _Settings = a_Settings;
            _Token = _Settings.Token;
            try
            {
                _iHPIndex = Convert.ToInt16(_Settings.mdb.GetParam(_Settings.Token.iInvoiceItemId, "iHPIndex"));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Exports the open-format files for one business and one date range. It picks the HP
        /// index, takes the range from a dialog, and checks the invoice count and tag number. It
        /// then has COpenFrmt create a folder and write the files, compresses BKMVDATA.txt with
        /// rar.exe, and shows the summary.
        /// </summary>
        public void CreateOpenFrmtFiles()
        {

            string sql;

            try
			{
                // if business issues legal documents, had to chose business company
                sql = String.Format("Select iHPIndex from InvoiceHeader where iItemId = {0} group by iHPIndex", _Token.iInvoiceItemId);
                DataSet Ds = _Settings.mdb.ds(sql);
                if (Ds.Tables[0].Rows.Count > 1)
                {
                    ArrayList alList = new ArrayList();
                    CListItem Li;
                    for (int i = 0; i < Ds.Tables[0].Rows.Count; i++)
                    {
                        // Each row overwrites _iHPIndex while the list is built. If the accepted
                        // selection fails to convert, the index keeps the last row's value.
                        // Cancelling leaves the method before any range is asked.
                        _iHPIndex = Convert.ToInt16(Ds.Tables[0].Rows[i]["iHPIndex"]);
                        Li = new CListItem();
                        Li.sKey = _iHPIndex.ToString();
                        // The parameter name gets the index as a suffix only when it is above 0.
                        // For example, index 2 reads "sHPNumber2" and "InvoiceBusinessName2",
                        // while index 0 reads the plain names.
                        Li.sText = _Settings.mdb.GetParam(_Settings.Token.iInvoiceItemId, "sHPNumber" + (_iHPIndex > 0 ? _iHPIndex.ToString() : "")) + " - " +
                            _Settings.mdb.GetParam(_Settings.Token.iInvoiceItemId, "InvoiceBusinessName" + (_iHPIndex > 0 ? _iHPIndex.ToString() : ""));
                        alList.Add(Li);

                    }

                    // Places the picker near the mouse pointer, 5 pixels up and to the left.
                    Point p = Cursor.Position;

                    DlgTouchScreen_SelectItemFromList Dlg = new DlgTouchScreen_SelectItemFromList(_Token, _Settings.mdb, p.X - 5, p.Y - 5);
                    Dlg.sCaption = _Settings.Token.Dictionary.Translate("select");
                    Dlg.Lst = alList;
                    Dlg.ShowDialog();
                    if (Dlg.DialogResult == System.Windows.Forms.DialogResult.OK)
                    {
                        try
                        {
                            _iHPIndex = Convert.ToInt16(((CListItem)(Dlg.RetVal)).sKey);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        return;
                    }

                }
            }
            catch
            {
            }

            frmChooseDatesRange Frm;
            Frm = new frmChooseDatesRange(_Settings.Token, true, _Settings.mdb);
            Frm.dtStart = Convert.ToDateTime("01/01/" + dt.Now().Year.ToString());
            Frm.dtEnd = new DateTime(dt.Now().Year, 12, 31);
            Frm.DlgHeader = "הפקת קבצים ממשק פתוח";
            _sBusinessName = _Settings.mdb.GetParam(_Settings.Token.iInvoiceItemId, "InvoiceBusinessName" + (_iHPIndex > 0 ? _iHPIndex.ToString() : ""));
            Frm.sHeader = _sBusinessName;
            Frm.ShowDialog();
            if (Frm.DialogResult == DialogResult.OK)
            {
                _dtStart = Frm.dtStart;
                // An end date in the future is cut back to today. Going through ToShortDateString
                // and back drops the time of day, so the end becomes today at midnight.
                if (Frm.dtEnd > dt.Now())
                {
                    _dtEnd = Convert.ToDateTime(dt.Now().ToShortDateString());
                }
                else
                {
                    _dtEnd = Frm.dtEnd;
                }
                _sDriveLetter = Frm.sDriveLetter;

                // The upper bound is the day after _dtEnd with a strict less-than. An end on the
                // 31st therefore becomes "dtCreated < the 1st of the next month", which includes
                // every invoice created at any time on the 31st.
                sql = String.Format("Select count(iHPIndex) from InvoiceHeader where iItemId = {0} and iHPIndex = {1} and '{2}' <= dtCreated and dtCreated < '{3}'", _Token.iInvoiceItemId, _iHPIndex, _dtStart.ToString("yyyy-MM-dd"), _dtEnd.AddDays(1).ToString("yyyy-MM-dd"));

                int iRowQty = _Settings.mdb.ExecuteIntScalar(sql);
                if (iRowQty == 0)
                {
                    if ( CMsg.Show(_Token, (_Token.Dictionary.Translate("Invoice") + " " + _Token.Dictionary.Translate("Qty") + ": " +
                        iRowQty.ToString() + "\n" + _Token.Dictionary.Translate("continue") + "?"),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.OK)
                    {
                        return;
                    }
                }

                string sOsekMorsheTagID = "";
                    // The business's own tag number comes first. When it is missing or empty, the
                    // tag number of the Items row for iItemId is used instead, not the one for
                    // iInvoiceItemId.
                    sOsekMorsheTagID = _Settings.mdb.GetParam(_Settings.Token.iInvoiceItemId, "sHPNumber" + (_iHPIndex > 0 ? _iHPIndex.ToString() : ""));
                    try
                    {
                        if (sOsekMorsheTagID == null || sOsekMorsheTagID.Length == 0)
                        {
                            sOsekMorsheTagID = _Settings.mdb.ExecuteScaler("select sHPNumber from Items WHERE iItemId = " + _Settings.Token.iItemId.ToString());
                        }
                    }
                    catch
                    {
                    }

                // Without a tag number no export is made; message 39 is shown instead.
                if (sOsekMorsheTagID == null || sOsekMorsheTagID == "")
                {
                    CMsg.Show(_Settings.Token, _Settings.mdb.Msg(39, _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }


                // These values are read without an item id, so they are shared across businesses.
                // sHouseNumber is passed empty and the street address is taken per HP index.
                string sMidaliaRishumTochnaNumber = _Settings.mdb.GetParam("sMidaliaRishumTochnaNumber");
                string sMidaLiaHPNumber = _Settings.mdb.GetParam("sMidaLiaHPNumber");
                string sTikNikuyNumber = _Settings.mdb.GetParam("sTikNikuyNumber");
                string sHPCompanyNumber = _Settings.mdb.GetParam("sHPCompanyNumber");
                string sBusinessAddress = _Settings.mdb.GetParam(_Settings.Token.iInvoiceItemId, "InvoiceSelfAddress" + (_iHPIndex > 0 ? _iHPIndex.ToString() : ""));
                string sHouseNumber = "";
                string sCity = _Settings.mdb.GetParam("InvoiceCity");
                string sAreaCode = _Settings.mdb.GetParam("InvoiceZipCode");

                COpenFrmt OpenFrmt = new COpenFrmt(_Settings, _sBusinessName, sOsekMorsheTagID, sTikNikuyNumber, sHPCompanyNumber, _sDriveLetter, sBusinessAddress, sHouseNumber, sCity, sAreaCode, sMidaliaRishumTochnaNumber, sMidaLiaHPNumber);

                DateTime dtCreated = dt.Now();
                // The new folder path comes back from CreateDir; an empty string is taken as
                // failure below. The same dtCreated is passed to MakeFiles and DlgSuccessTotal so
                // all three use one timestamp.
                string sDirPath = OpenFrmt.CreateDir(dtCreated);

                if (sDirPath.Length > 0)
                {
                    if (OpenFrmt.MakeFiles(_iHPIndex, dtCreated, sDirPath, _dtStart, _dtEnd))
                    {
                        string FileName = "";
                        FileName = _Settings.Token.sDataDir + "Backup\\rar.exe";

                        // rar command "a" adds BKMVDATA.txt to BKMVDATA.rar in the same folder.
                        // Paths are joined without quotes.
                        string arg = "a " + sDirPath + @"\BKMVDATA.rar " + sDirPath + @"\BKMVDATA.txt";
                        try
                        {
                            // Process.Start returns once the process is launched, without waiting
                            // for rar to finish.
                            System.Diagnostics.Process.Start(FileName, arg); // run compress program
                        }
                        catch (Exception Ex)
                        {
                            // When compression fails to start, the error is logged and the user is
                            // told the files exist. The summary dialog below is shown in both
                            // cases.
                            CLogger.LogErr("frmOpenFrmt.pictureBox1_Click: " + FileName + ";" + sDirPath, Ex);
                            System.Windows.Forms.MessageBox.Show("File Created Successfully, but Compressing Failed", "MidaLia", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }


                        OpenFrmt.DlgSuccessTotal(sDirPath,dtCreated);       
                    }
                    else
                    {
                        // MakeFiles returned false; message 45 is shown and nothing is compressed.
                        CMsg.Show(_Settings.Token, _Settings.mdb.Msg(45, _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Failed! - Cannot Create Folder: " + sDirPath);
                }
            }
        }

        /// <summary>
        /// print pelet query
        /// </summary>
        /// <param name="iType_0DocHeader_1DocLines_2TenderLines_3Orders_4OrderLines_5OrderAdds"></param>
        public void DataPelet(int iType_0DocHeader_1DocLines_2TenderLines_3Orders_4OrderLines_5OrderAdds)
        {
            // Copies the HP index stored on the instance, so this report follows whatever
            // CreateOpenFrmtFiles last selected.
            short iHPIndex = _iHPIndex;
            string companyName;
            short itemId;
            // Types 0–2 are invoice documents and always use the invoice item. For types 3–5,
            // iItemId is used when it differs from the invoice item, and that id only appears in
            // the report title below.
            if (iType_0DocHeader_1DocLines_2TenderLines_3Orders_4OrderLines_5OrderAdds >= 0 && iType_0DocHeader_1DocLines_2TenderLines_3Orders_4OrderLines_5OrderAdds <= 2)
            {
                itemId = _Settings.Token.iInvoiceItemId;
            }
            else if (_Settings.Token.iItemId != _Settings.Token.iInvoiceItemId)
            {
                // reservations
                 itemId = _Settings.Token.iItemId;
            }
            else
            {
                itemId = _Settings.Token.iInvoiceItemId;
            }

            // A business name is required. When it is missing, message 55 is shown and no dialog
            // opens.
            companyName = _Settings.mdb.GetParam(_Settings.Token.iInvoiceItemId, "InvoiceBusinessName" + (iHPIndex > 0 ? iHPIndex.ToString() : ""));
            if (companyName == null || companyName == "")
            {
                CMsg.Show(_Settings.Token, _Settings.mdb.Msg(55, _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            string sTagNumber = "";
                try
                {
                    // Same lookup order as the export: the per-index tag number, then the Items
                    // row for iItemId. Any failure, including a null result reaching Trim, ends
                    // with an empty tag number and message 39.
                    sTagNumber = _Settings.mdb.GetParam(_Settings.Token.iInvoiceItemId, "sHPNumber" + (iHPIndex > 0 ? iHPIndex.ToString() : ""));
                    if (sTagNumber == null || sTagNumber.Length == 0)
                    {
                        sTagNumber = _Settings.mdb.ExecuteScaler("select sHPNumber from Items WHERE iItemId = " + _Settings.Token.iItemId.ToString());
                    }
                    sTagNumber = sTagNumber.Trim();
                }
                catch
                {
                    sTagNumber = "";
                }

            if (sTagNumber == null || sTagNumber == "")
            {
                CMsg.Show(_Settings.Token, _Settings.mdb.Msg(39, _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            frmChooseDatesRange Frm = new frmChooseDatesRange(_Settings.Token, false, _Settings.mdb);
            DateTime dtStart;
            DateTime dtEnd;
            string name = "";
            string sFile = "";
            string name2 = "";
            try
            {
                dtStart = _Settings.mdb.GetdtParam("dtStart");
                dtEnd = _Settings.mdb.GetdtParam("dtEnd");

                // A stored start more than 40 years back, such as a never-saved default, is
                // replaced by the current calendar year. The end is start + 1 year − 1 day, the
                // last day of that year.
                if (dtStart < dt.Now().AddYears(-40)) //tax report2
                {
                    dtStart = Convert.ToDateTime("01/01/" + dt.Now().Year.ToString());
                    dtEnd = dtStart.AddYears(1).AddDays(-1);
                }

            }
            catch
            {
                // If either stored date cannot be read, both default to now.
                dtStart = dtEnd = dt.Now();
            }
            Frm.dtStart = dtStart;
            Frm.dtEnd = dtEnd;
            Frm.sHeader = Frm.DlgHeader = _Settings.mdb.Translate("SelectDatesRange", _Settings.Token.eLang);
            Frm.ShowDialog();



            if (Frm.DialogResult == DialogResult.OK)
            {
                dtStart = Frm.dtStart;
                dtEnd = Frm.dtEnd;
                // Saved so the next DataPelet or DataPeletDocsTotal call opens with the same
                // range.
                _Settings.mdb.SetParam("dtStart", dtStart);
                _Settings.mdb.SetParam("dtEnd", dtEnd);

                // sFile picks the stylesheet and window title, while name2 is the report name.
                // Reservations (3) reuse the header stylesheet, and reservation details and adds
                // (4, 5) reuse the lines stylesheet. For any other number both stay empty.
                switch (iType_0DocHeader_1DocLines_2TenderLines_3Orders_4OrderLines_5OrderAdds)
                {
                    case 0:
                        sFile = name2 = "InvoiceDocHeader";
                        break;
                    case 1:
                        sFile = name2 = "InvoiceDocLines";
                        break;
                    case 2:
                        sFile = name2 = "InvoiceTenderLines";
                        break;
                    case 3:
                        sFile = "InvoiceDocHeader";
                        name2 = "Reservations";
                        break;
                    case 4:
                        sFile = "InvoiceDocLines";
                        name2 = "ReservationDetails";
                        break;
                    case 5:
                        sFile = "InvoiceDocLines";
                        name2 = "ReservationAdds";
                        break;
                }
                name2 = _Settings.mdb.Translate(name2, _Settings.Token.eLang);

                if (iType_0DocHeader_1DocLines_2TenderLines_3Orders_4OrderLines_5OrderAdds == 3 || iType_0DocHeader_1DocLines_2TenderLines_3Orders_4OrderLines_5OrderAdds == 4 || iType_0DocHeader_1DocLines_2TenderLines_3Orders_4OrderLines_5OrderAdds == 5)
                {
                    name2 = name2 + " - " + _Settings.mdb.ItemName(itemId);
                }
                // The title shows the end date first, then the start date, for example "<name>
                // <end> - <start>".
                name2 = name2 + " " + dtEnd.ToShortDateString() + " - " + dtStart.ToShortDateString();
                // Returns the report as an XML string for the chosen type and range. It is
                // rendered by loading the XSL named after sFile, for example "InvoiceDocLines.xsl"
                // for types 1, 4 and 5.
                name = _Settings.mdb.xmlInvoicesPelet(_Settings.Token.Item, iHPIndex, iType_0DocHeader_1DocLines_2TenderLines_3Orders_4OrderLines_5OrderAdds, name2, dtStart, dtEnd);


                EZResMgr.frmSimpleHtml Frm1 = new EZResMgr.frmSimpleHtml(_Settings.Token);
                Frm1.sTitle = _Settings.mdb.Translate(sFile, _Settings.Token.eLang);
                Frm1.sXslPath = XslFactory.XmlXslPath(_Settings.Token, _Settings.mdb, _Token.eLang, sFile + ".xsl");
                Frm1.sXML = name;
                Frm1.LoadHtml(0, 0, _Settings.mdb);
                Frm1.ShowDialog();
            }
        }

		/// <summary>
		/// Shows the document totals report. It resolves the name and tag number and takes the
		/// range in the same way as DataPelet.
		/// </summary>
		public void DataPeletDocsTotal()
		{
            short iHPIndex = _iHPIndex;
            string companyName; 
            companyName = _Settings.mdb.GetParam(_Settings.Token.iInvoiceItemId, "InvoiceBusinessName" + (iHPIndex > 0 ? iHPIndex.ToString() : ""));
            if (companyName == null || companyName == "")
            {
                CMsg.Show(_Settings.Token, _Settings.mdb.Msg(55, _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            string sTagNumber = "";
                // Per-index tag number first; when empty, the Items row for iItemId.
                sTagNumber = _Settings.mdb.GetParam(_Settings.Token.iInvoiceItemId, "sHPNumber" + (iHPIndex > 0 ? iHPIndex.ToString() : ""));
                try
                {
                    if (sTagNumber == null || sTagNumber.Length == 0)
                    {
                        sTagNumber = _Settings.mdb.ExecuteScaler("select sHPNumber from Items WHERE iItemId = " + _Settings.Token.iItemId.ToString());
                    }

                    sTagNumber = sTagNumber.Trim();
                }
                catch
                {
                    sTagNumber = "";
                }

            if (sTagNumber == null || sTagNumber == "")
            {
                CMsg.Show(_Settings.Token, _Settings.mdb.Msg(39, _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            frmChooseDatesRange Frm = new frmChooseDatesRange(_Settings.Token, false, _Settings.mdb);
            DateTime dtStart;
			DateTime dtEnd;
            string name = "";
            string sFile = "";
            string name2 = "";
            try
            {
                dtStart = _Settings.mdb.GetdtParam("dtStart");
                dtEnd = _Settings.mdb.GetdtParam("dtEnd");

                if (dtStart < dt.Now().AddYears(-40)) //tax report2
                {
                    dtStart = Convert.ToDateTime("01/01/" + dt.Now().Year.ToString());
                    dtEnd = dtStart.AddYears(1).AddDays(-1);
                }

            }
            catch
            {
                dtStart = dtEnd = dt.Now();
            }
            Frm.dtStart = dtStart;
            Frm.dtEnd = dtEnd;
            Frm.sHeader = Frm.DlgHeader = _Settings.mdb.Translate("SelectDatesRange", _Settings.Token.eLang);
            Frm.ShowDialog();

            if (Frm.DialogResult == DialogResult.OK)
			{
				dtStart = Frm.dtStart;
				dtEnd = Frm.dtEnd;
                _Settings.mdb.SetParam("dtStart", dtStart);
                _Settings.mdb.SetParam("dtEnd", dtEnd);

                sFile = name2 = "PeletDocsTotal";
                name2 = _Settings.mdb.Translate(name2, _Settings.Token.eLang);
                name2 = name2 + " " + dtEnd.ToShortDateString() + " - " + dtStart.ToShortDateString();
                // Takes iItemId rather than the invoice item, and passes the day after dtEnd as
                // the end bound. The title above still shows dtEnd itself.
                name = _Settings.mdb.xmlPeletDocsTotal(_Settings.Token.iItemId, iHPIndex, name2, dtStart, dtEnd.AddDays(1));


                EZResMgr.frmSimpleHtml Frm1 = new EZResMgr.frmSimpleHtml(_Settings.Token);
                Frm1.sTitle = _Settings.mdb.Translate(sFile, _Settings.Token.eLang);
                Frm1.sXslPath = XslFactory.XmlXslPath(_Token, _Settings.mdb, _Token.eLang, sFile + ".xsl");
                Frm1.sXML = name;
                Frm1.LoadHtml(0, 0, _Settings.mdb);
                Frm1.ShowDialog();
            }
        }

        /// <summary>
        /// Reports every gap in line-id sequences across a set of tables. Each query in the stored
        /// ContinuityLineIdCheck template yields a column of ids. Missing ids are collected as
        /// single numbers or ranges, and the results are assembled into XML for the
        /// ContinuityLineIdCheck stylesheet.
        /// </summary>
        public void ContinuityLineIdCheck()
        {

            DateTime dtStart = Convert.ToDateTime("2001-01-01");
            DateTime dtEnd = Convert.ToDateTime("2049-01-01");
            string sList = "";
            string Name = "";
            string sFile = "";
            // Earliest invoice of this HP index, filtered by index only. If nothing converts, the
            // start stays at 2001-01-01.
            string sql = "select min(dtCreated) from InvoiceHeader where iHPIndex = " + _iHPIndex.ToString();
            DataSet Ds = _Settings.mdb.ds(sql);
            try
            {
                dtStart = Convert.ToDateTime(Ds.Tables[0].Rows[0][0]);
            }
            catch { }

            DateTime dtStart1 = Convert.ToDateTime("2001-01-01");
            DateTime dtEnd1 = Convert.ToDateTime("2049-01-01");
            frmChooseRange frm = new frmChooseRange(_Settings.Token,_Settings.mdb);
            frm.bEveryTwoMonth = false;
            frm.dtStart = dtStart;
            frm.ShowDialog();

            if (frm.DialogResult == DialogResult.OK)
            {
                dtStart1 = frm.dtStart;
                dtEnd1 = frm.dtEnd;
            }

            // The dialog range replaces the default only when its start is later than the earliest
            // invoice. Cancelling keeps both dialog dates at 2001-01-01, so the check then runs
            // from the earliest invoice to 2049-01-01. A chosen start before the first invoice is
            // ignored along with its end.
            if (dtStart1 > dtStart)
            {
                dtStart = dtStart1;
                dtEnd = dtEnd1;
            }


            // find first order in the invoice period
            sql = string.Format("select min(iOrderId) from Orders where iItemId = {0} and iOrderId > 0 and iLineType = 0 and '{1}' <= dtCreated and dtCreated < '{2}'", _Settings.Token.iItemId, dtStart.ToString("yyyy-MM-dd"), dtEnd.ToString("yyyy-MM-dd"));
            // This window uses dtEnd itself as the exclusive bound, not the day after. A failed
            // lookup leaves the id at 0, which counts as "none found" below.
            int iMinOrderId = 0;
            try
            {
                iMinOrderId = _Settings.mdb.ExecuteIntScalar(sql);
            }
            catch
            {
            }

            int iMinResLineId = 0;
            int iMinAddsLineId = 0;

            // find first reservation, based on order id
            if (iMinOrderId > 0)
            {
                // Reservation and Adds lines are searched from orders after the first order of the
                // period, so their first line ids anchor where the gap check starts in those
                // tables.
                sql = string.Format("select min(iLineId) from Reservations where iItemId = {0} and iOrderId > {1} and iLineType = 0", _Settings.Token.iItemId, iMinOrderId);
                try
                {
                    iMinResLineId = _Settings.mdb.ExecuteIntScalar(sql);
                }
                catch
                {
                }

                sql = string.Format("select min(iLineId) from Adds where iItemId = {0} and iOrderId > {1} and iLineType = 0", _Settings.Token.iItemId, iMinOrderId);
                try
                {
                    iMinAddsLineId = _Settings.mdb.ExecuteIntScalar(sql);
                }
                catch
                {
                }
            }


            sql = _Settings.mdb.SQLQuery("ContinuityLineIdCheck");
            sql = sql.Replace("@iItemId", _Settings.Token.iItemId.ToString());
            sql = sql.Replace("@iInvoiceItemId", _Settings.Token.iInvoiceItemId.ToString());
            sql = sql.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            sql = sql.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));
            sql = sql.Replace("@iHPIndex", _iHPIndex.ToString());
            // Any minimum still 0 (not found or failed) is replaced by Int32.MaxValue. The
            // template receives a number either way, so a query bounded by it finds nothing rather
            // than everything.
            sql = sql.Replace("@iMinOrderId", (iMinOrderId == 0 ? Int32.MaxValue : iMinOrderId).ToString());
            sql = sql.Replace("@iMinResLineId", (iMinResLineId == 0 ? Int32.MaxValue : iMinResLineId).ToString());
            sql = sql.Replace("@iMinAddsLineId", (iMinAddsLineId == 0 ? Int32.MaxValue : iMinAddsLineId).ToString());
            
            
            
            // The template holds several queries separated by '~'. Their position d selects the
            // section header below: 0–14 have names, and any later query gets an empty header.
            string[] sArr = sql.Split(Convert.ToChar("~"));

            sFile = "ContinuityLineIdCheck";

            sList = "<NewDataSet>";
            sList = sList + _Settings.mdb.xmlItemInfo(_Settings.Token.iItemId, _iHPIndex, _Settings.Token.eLang);
            Name = _Settings.mdb.Translate("ContinuityLineIdChck", _Settings.Token.eLang);
            Name = Name + " : " + dtStart.ToShortDateString() + " - " + dtEnd.ToShortDateString();
            sList = sList + "<sRptName>" + Name + "</sRptName>";
            // Within each query the rows are read as ascending ids: the first row gives iMin and
            // the last gives iMax. With no rows, both stay 0 and the section reports ContinuityOK.
            for (int d = 0; d < sArr.Length; d++)
            {
                sql = sArr[d];
                int iLineId = 0;
                string sMisssingLines = "";
                int iNextBefore = 0;
                int iMin = 0;
                int iMax = 0;
                Ds = _Settings.mdb.ds(sql);
                if (Ds != null && Ds.Tables.Count > 0 && Ds.Tables[0].Rows.Count > 0)
                {
                    for (int f = 0; f < Ds.Tables[0].Rows.Count; f++)
                    {
                        DataRow Row = Ds.Tables[0].Rows[f];
                        if (f == 0)
                        {
                            iMin = Convert.ToInt32(Row[0]);
                            // Starting one below the first id makes the first row line up, so no
                            // gap is reported before it.
                            iNextBefore = Convert.ToInt32(Row[0]) - 1;
                        }
                        if (f == Ds.Tables[0].Rows.Count - 1)
                        {
                            iMax = Convert.ToInt32(Row[0]);
                        }

                        iLineId = Convert.ToInt32(Row[0]);// 0 = select min(iLineId) -- or -- select iLineId


                        bool bChk = false;
                        ++iNextBefore;
                        // After the increment, iNextBefore is the id expected next. If the row's
                        // id is larger, the gap is written once and iNextBefore advances to the
                        // row's id. For example, ids 5, 6, 9 give expected 7 at row 9, which is
                        // written as "7-8; ". If only 8 were missing, it would be written as "8;
                        // ".
                        while (iNextBefore != iLineId && iNextBefore < iLineId)
                        {
                            if (bChk == false)
                            {
                                if (iNextBefore == iLineId - 1)
                                {
                                    sMisssingLines = sMisssingLines + iNextBefore.ToString() + "; ";
                                }
                                else
                                {
                                    sMisssingLines = sMisssingLines + iNextBefore.ToString() + "-" + (iLineId - 1).ToString() + "; ";
                                }
                                bChk = true;
                            }
                            ++iNextBefore;
                        }
                    }


                }
                sList = sList + "<Table>";
                sList = sList + "<sHeader>";
                switch (d)
                {
                    case 0:
                        sList = sList + _Settings.mdb.Translate("InvoiceDocHeader", _Settings.Token.eLang);
                        break;
                    case 1:
                        sList = sList + _Settings.mdb.Translate("InvoiceDocLines", _Settings.Token.eLang);
                        break;
                    case 2:
                        sList = sList + _Settings.mdb.Translate("InvoiceTenderLines", _Settings.Token.eLang);
                        break;
                    case 3:
                        sList = sList + _Settings.mdb.Translate("Orders", _Settings.Token.eLang);
                        break;
                    case 4:
                        sList = sList + _Settings.mdb.Translate("ReservationDetails", _Settings.Token.eLang);
                        break;
                    case 5:
                        sList = sList + _Settings.mdb.Translate("Adds", _Settings.Token.eLang); 
                        break;
                    case 6:
                        sList = sList + _Settings.mdb.Translate("Deposits", _Settings.Token.eLang);
                        break;
                    case 7:
                        sList = sList + _Settings.mdb.Translate("Lines", _Settings.Token.eLang) + " " + _Settings.mdb.Translate("Deposits", _Settings.Token.eLang);
                        break;
                    case 8:
                        sList = sList + _Settings.mdb.Translate("Lines", _Settings.Token.eLang) + " " + _Settings.mdb.Translate("Invoice", _Settings.Token.eLang);
                        break;
                    case 9:
                        sList = sList + _Settings.mdb.Translate("Lines", _Settings.Token.eLang) + " " + _Settings.mdb.Translate("Receipt", _Settings.Token.eLang);
                        break;
                    case 10:
                        sList = sList + _Settings.mdb.Translate("Lines", _Settings.Token.eLang) + " " + _Settings.mdb.Translate("InvoiceReceipt2", _Settings.Token.eLang);
                        break;
                    case 11:
                        sList = sList + _Settings.mdb.Translate("Lines", _Settings.Token.eLang) + " " + _Settings.mdb.Translate("Credit Invoice", _Settings.Token.eLang);
                        break;
                    case 12:
                        sList = sList + _Settings.mdb.Translate("Lines", _Settings.Token.eLang) + " " + _Settings.mdb.Translate("ServiceInvoice", _Settings.Token.eLang);
                        break;
                    case 13:
                        sList = sList + _Settings.mdb.Translate("Lines", _Settings.Token.eLang) + " " + _Settings.mdb.Translate("ServiceInvoice", _Settings.Token.eLang) + " " + _Settings.mdb.Translate("Credit", _Settings.Token.eLang);
                        break;
                    case 14:
                        sList = sList + _Settings.mdb.Translate("Lines", _Settings.Token.eLang) + " " + _Settings.mdb.Translate("Delivery", _Settings.Token.eLang);
                        break;
                }
                sList = sList + "</sHeader>";
                sList = sList + "<iMinLineId>" + iMin.ToString() + "</iMinLineId>";
                sList = sList + "<iMaxLineId>" + iMax.ToString() + "</iMaxLineId>";
                // A section with no gaps shows the translated ContinuityOK text instead of an
                // empty list.
                if (sMisssingLines.Length == 0)
                {
                    sMisssingLines = _Settings.mdb.Translate("ContinuityOK", _Settings.Token.eLang);
                }
                sList = sList + "<sMissingLines>" + sMisssingLines + "</sMissingLines>";
                sList = sList + "</Table>";

            }
            sList = sList + "</NewDataSet>";

            sFile = "ContinuityLineIdCheck";
            EZResMgr.frmSimpleHtml Frm1 = new EZResMgr.frmSimpleHtml(_Settings.Token);
            Frm1.sTitle = _Settings.mdb.Translate("ContinuityLineIdChck", _Settings.Token.eLang);
            Frm1.sXslPath = XslFactory.XmlXslPath(_Token, _Settings.mdb, _Token.eLang, sFile + ".xsl");
            Frm1.sXML = sList;
            Frm1.LoadHtml(0, 0, _Settings.mdb);
            Frm1.ShowDialog();
        }
    }
}
