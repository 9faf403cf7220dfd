/*
 * Builds a detailed income report as an XML string for a date range. It fills a temporary income
 * table, takes one statement from a tilde-separated query text, and rewrites its placeholders and
 * column names by plain text replacement. It then runs the statement and writes each result row as
 * a Table element under the NewDataSet root. Each Table holds raw, formatted and day-offset forms
 * of the row's columns, plus three computed totals. The short overload forwards with iSalesSegment
 * 0 and bWithGroupByDepts false.
 */
using System;
using EZdb;
using System.Xml;
using System.Data;
using MidaLia.RptGeneratorSvc;
using System.Windows.Forms;
using EZCommon;
using System.ServiceModel;
using EZMisc;
using EZResMgr;

namespace MidaLia
{
    public static partial class CStatRpts
    {
        #region xmlIncome_Detailed_GroupByOrder_By
        /// <summary>
        /// Sales segment 0 leaves the segment filter block commented out in the query.
        /// </summary>
        public static string xmlIncome_Detailed_GroupByOrder_By(CInfoToken _Token, RptIncomeDetailed_ByWhat_e eByWhat, bool bHeadOffice,
                            CMdb mdb, short iItemId, string sRptName, DateTime dtStart, DateTime dtEnd, eLang_t eLang)
        {
            return xmlIncome_Detailed_GroupByOrder_By(_Token, eByWhat, bHeadOffice, mdb, iItemId, sRptName, dtStart, dtEnd, eLang, 0, false);
        }


        public static string xmlIncome_Detailed_GroupByOrder_By(CInfoToken _Token, RptIncomeDetailed_ByWhat_e eByWhat, bool bHeadOffice,
                            CMdb mdb, short iItemId, string sRptName, DateTime dtStart, DateTime dtEnd, eLang_t eLang, short iSalesSegment, bool bWithGroupByDepts)
        {
            bool bRptsWithNoVat = false;
            try
            {
                // Only the exact text "True" turns the no-VAT columns on, and a failing GetParam
                // is swallowed, which leaves the VAT-including columns in use.
                bRptsWithNoVat = mdb.GetParam("bRptsWithNoVat") == true.ToString();
            }
            catch
            {
            }
            if (eByWhat == RptIncomeDetailed_ByWhat_e.GroupByOrder_By_FirstNight_Date)
            {
                // The fill below gets the extended end, but the @dtEnd placeholder is written one
                // day back, so the query keeps the caller's end; an end on the 10th fills through
                // the 11th while @dtEnd reads the 10th.
                dtEnd = dtEnd.AddDays(1);
            }
            CData.Fill_tmpIncomeDetailed(_Token, bHeadOffice, mdb, iItemId, dtStart, dtEnd, eByWhat);
            string sQuery = mdb.SQLQuery("Income_Detailed");
            // Index 15 is the only statement used, and the split array must reach it, or the
            // lookup throws.
            string[] sSQLS = sQuery.Split(new char[] { Convert.ToChar("~") });
            if (eByWhat == RptIncomeDetailed_ByWhat_e.GroupByReservation) sQuery = sSQLS[15];
            else if (eByWhat == RptIncomeDetailed_ByWhat_e.GroupByOrder_By_FirstNight_Date)
            {
                // R.dtStart inside min(...) is masked first so that the next replacement, which
                // turns every other R.dtStart into O.dtCreated, leaves the minimum untouched; the
                // third step restores it.
                sQuery = sSQLS[15].Replace("min(R.dtStart)", "min(R.dtXXXStart)");
                sQuery = sQuery.Replace("R.dtStart", "O.dtCreated");
                sQuery = sQuery.Replace("min(R.dtXXXStart)", "min(R.dtStart)");
            }
            // Dates go in as literal yyyy-MM-dd text; in modes other than first-night, @dtEnd is
            // one day before the given end.
            sQuery = sQuery.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            sQuery = sQuery.Replace("@dtEnd", dtEnd.AddDays(-1).ToString("yyyy-MM-dd"));
            sQuery = sQuery.Replace("@iCountryCurrency", _Token.iCountryCurrency.ToString());
            // Rates come from array slots 1 and 2, and a comma is turned into a dot so a
            // comma-decimal culture still yields a valid SQL number.
            sQuery = sQuery.Replace("@cExchangeRate_1", _Token.aExchangeRates.GetValue(1).ToString().Replace(",", "."));
            sQuery = sQuery.Replace("@cExchangeRate_2", _Token.aExchangeRates.GetValue(2).ToString().Replace(",", "."));
            if (iSalesSegment > 0)
            {
                // Deleting both markers uncomments the segment block, so only a positive segment
                // adds it.
                sQuery = sQuery.Replace("/*SalesSegment", "");
                sQuery = sQuery.Replace("SalesSegment*/", "");
                sQuery = sQuery.Replace("@iSalesSegment", iSalesSegment.ToString());
            }
            if (bRptsWithNoVat)
            {
                // T.cLina_NoCoupons is a prefix of T.cLina_NoCoupons_ForiegnCurrency, so the
                // longer name is parked as T.TEMPO; otherwise it would become
                // T.cLina_NoCoupons_NoVat_ForiegnCurrency. After the other renames it is restored
                // and given its own _NoVat suffix.
                sQuery = sQuery.Replace("T.cLina_NoCoupons_ForiegnCurrency", "T.TEMPO");
                sQuery = sQuery.Replace("T.cLina_NoCoupons", "T.cLina_NoCoupons_NoVat");
                sQuery = sQuery.Replace("T.cExtras_NoCoupons", "T.cExtras_NoCoupons_NoVat");
                sQuery = sQuery.Replace("T.cLina_CouponsOnly", "T.cLina_CouponsOnly_NoVat");
                sQuery = sQuery.Replace("T.cExtras_CouponsOnly", "T.cExtras_CouponsOnly_NoVat");
                sQuery = sQuery.Replace("T.TEMPO", "T.cLina_NoCoupons_ForiegnCurrency");
                sQuery = sQuery.Replace("T.cLina_NoCoupons_ForiegnCurrency", "T.cLina_NoCoupons_ForiegnCurrency_NoVat");
            }
            DataSet ds = mdb.ds(sQuery);
            XmlDocument doc = new XmlDocument();
            XmlDeclaration xmldecl;
            xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement node;
            XmlElement nodes = null;
            XmlText text;

            XmlElement root = doc.CreateElement("NewDataSet");
            // The root does not exist yet, so the declaration simply becomes the first node, and
            // the root is appended after it.
            doc.InsertBefore(xmldecl, doc.DocumentElement);
            doc.AppendChild(root);
            node = doc.CreateElement("sRptName");
            text = doc.CreateTextNode(sRptName);
            node.AppendChild(text);
            root.AppendChild(node);
            node = doc.CreateElement("dtNow");
            text = doc.CreateTextNode(dt.Now().ToShortTimeString() + " " + dt.Now().ToShortDateString());
            node.AppendChild(text);
            root.AppendChild(node);
            node = doc.CreateElement("iLang");
            text = doc.CreateTextNode(((int)eLang).ToString());
            node.AppendChild(text);
            root.AppendChild(node);
            node = doc.CreateElement("bHeadOffice");
            // The flag is written as 1 or 0.
            text = doc.CreateTextNode(Convert.ToInt32(bHeadOffice).ToString());
            node.AppendChild(text);
            root.AppendChild(node);
            node = doc.CreateElement("cExchangeRate_1");
            // Unlike the dot-forced values put in the SQL, these rates use the current culture's
            // number format.
            text = doc.CreateTextNode(Convert.ToDecimal(_Token.aExchangeRates.GetValue(1)).ToString());
            node.AppendChild(text);
            root.AppendChild(node);
            node = doc.CreateElement("cExchangeRate_2");
            text = doc.CreateTextNode(Convert.ToDecimal(_Token.aExchangeRates.GetValue(2)).ToString());
            node.AppendChild(text);
            root.AppendChild(node);
            string sDecimalSeparator;
            // 7/2 is integer division, giving 3, which formats as "3.00" or "3,00", so the
            // character at index 1 is the current culture's decimal separator.
            sDecimalSeparator = (Convert.ToDecimal(7 / 2)).ToString("N2").Substring(1, 1);
            decimal dIncome = 0;
            decimal dIncome_LocalCurrency = 0;
            decimal dIncome_WithoutAgent = 0;
            decimal cLina = 0;
            decimal cExtras = 0;
            decimal cLina_Coupon = 0;
            decimal cExtras_Coupon = 0;
            decimal cLina_NoCoupons = 0;
            decimal cAgent = 0;
            decimal cExchangeRate = 1;
            string sQryRows = "";
            // With no rows, the document holds only the header elements.
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    // Totals are reset per row so a row never inherits the previous row's values.
                    cLina = 0;
                    cExtras = 0;
                    cLina_Coupon = 0;
                    cExtras_Coupon = 0;
                    cLina_NoCoupons = 0;
                    cAgent = 0;
                    cExchangeRate = 1;
                    nodes = doc.CreateElement("Table");
                    root.AppendChild(nodes);
                    // iLineIndex is the zero-based row position.
                    node = doc.CreateElement("iLineIndex");
                    text = doc.CreateTextNode(Convert.ToString(i));
                    node.AppendChild(text);
                    nodes.AppendChild(node);
                    sQryRows = "";

                    for (int j = 0; j < ds.Tables[0].Columns.Count; j++)
                    {
                        // A DateTime column adds an "i"-prefixed element holding whole days since
                        // 2001-01-01, so 2001-01-11 gives 10 and earlier dates go negative.
                        if (ds.Tables[0].Columns[j].DataType == Type.GetType("System.DateTime"))
                        {
                            node = doc.CreateElement("i" + ds.Tables[0].Columns[j].ColumnName);
                            TimeSpan ts = Convert.ToDateTime(ds.Tables[0].Rows[i][j]) - Convert.ToDateTime("2001-01-01");
                            text = doc.CreateTextNode(ts.Days.ToString());
                            node.AppendChild(text);
                            nodes.AppendChild(node);
                        }
                        else if (ds.Tables[0].Columns[j].DataType == Type.GetType("System.Decimal"))

                        {
                            // A database value of 1234.56 is parsed with the culture separator. It
                            // is written as N0 text (1,235 in a comma-grouping culture) under "f"
                            // plus the name, and as the integer 1235 under "i" plus the name.
                            dIncome = Convert.ToDecimal(ds.Tables[0].Rows[i][j].ToString().Replace(".", sDecimalSeparator));
                            sQryRows = dIncome.ToString("N0");
                            node = doc.CreateElement("f" + ds.Tables[0].Columns[j].ColumnName);
                            text = doc.CreateTextNode(sQryRows);
                            node.AppendChild(text);
                            nodes.AppendChild(node);
                            node = doc.CreateElement("i" + ds.Tables[0].Columns[j].ColumnName);
                            text = doc.CreateTextNode(Convert.ToInt32(dIncome).ToString());
                            node.AppendChild(text);
                            nodes.AppendChild(node);
                        }


                        // 1 column with information
                        node = doc.CreateElement(ds.Tables[0].Columns[j].ColumnName);
                        // Every column, whatever its type, is also written under its own name as
                        // unformatted text.
                        text = doc.CreateTextNode(ds.Tables[0].Rows[i][j].ToString());
                        node.AppendChild(text);
                        nodes.AppendChild(node);
                    }
                    // These columns are read by name, so the result must contain each of them, or
                    // the row indexer throws.
                    cLina = Convert.ToDecimal(ds.Tables[0].Rows[i]["cLina_NoCoupons_ForiegnCurrency"].ToString().Replace(".", sDecimalSeparator));
                    cExtras = Convert.ToDecimal(ds.Tables[0].Rows[i]["cExtras_NoCoupons"].ToString().Replace(".", sDecimalSeparator));
                    cLina_Coupon = Convert.ToDecimal(ds.Tables[0].Rows[i]["cLina_CouponsOnly"].ToString().Replace(".", sDecimalSeparator));
                    cExtras_Coupon = Convert.ToDecimal(ds.Tables[0].Rows[i]["cExtras_CouponsOnly"].ToString().Replace(".", sDecimalSeparator));
                    cLina_NoCoupons = Convert.ToDecimal(ds.Tables[0].Rows[i]["cLina_NoCoupons"].ToString().Replace(".", sDecimalSeparator));
                    cAgent = Convert.ToDecimal(ds.Tables[0].Rows[i]["cAgent"].ToString().Replace(".", sDecimalSeparator));
                    cExchangeRate = Convert.ToDecimal(ds.Tables[0].Rows[i]["cExchangeRate"].ToString().Replace(".", sDecimalSeparator));
                    dIncome = 0;
                    dIncome_LocalCurrency = 0;
                    dIncome_WithoutAgent = 0;
                    // The foreign-currency room part is kept as is, and the other parts are
                    // divided by the row's rate: cLina 100, cExtras 30, coupons 10 and 0, rate 4
                    // gives 100 + 40/4 = 110. A zero rate makes the division throw.
                    dIncome = cLina + (cExtras + cLina_Coupon + cExtras_Coupon) / cExchangeRate;
                    // The local total adds the parts without conversion, and the agent total then
                    // subtracts cAgent: 50+30+10+0 is 90, and with cAgent 15 that leaves 75.
                    dIncome_LocalCurrency = cLina_NoCoupons + cExtras + cLina_Coupon + cExtras_Coupon;
                    dIncome_WithoutAgent = cLina_NoCoupons + cExtras + cLina_Coupon + cExtras_Coupon - cAgent;
                    // Each total appears twice, as full-precision culture text under the c name
                    // and as N0 text under the fc name.
                    sQryRows = dIncome.ToString();
                    node = doc.CreateElement("cTotalIncome");
                    text = doc.CreateTextNode(sQryRows);
                    node.AppendChild(text);
                    nodes.AppendChild(node);
                    sQryRows = dIncome.ToString("N0");
                    node = doc.CreateElement("fcTotalIncome");
                    text = doc.CreateTextNode(sQryRows);
                    node.AppendChild(text);
                    nodes.AppendChild(node);
                    sQryRows = dIncome_LocalCurrency.ToString();
                    node = doc.CreateElement("cTotalIncome_LocalCurrency");
                    text = doc.CreateTextNode(sQryRows);
                    node.AppendChild(text);
                    nodes.AppendChild(node);
                    sQryRows = dIncome_LocalCurrency.ToString("N0");
                    node = doc.CreateElement("fcTotalIncome_LocalCurrency");
                    text = doc.CreateTextNode(sQryRows);
                    node.AppendChild(text);
                    nodes.AppendChild(node);
                    sQryRows = dIncome_WithoutAgent.ToString();
                    node = doc.CreateElement("cTotalIncome_WithoutAgents");
                    text = doc.CreateTextNode(sQryRows);
                    node.AppendChild(text);
                    nodes.AppendChild(node);
                    sQryRows = dIncome_WithoutAgent.ToString("N0");
                    node = doc.CreateElement("fcTotalIncome_WithoutAgents");
                    text = doc.CreateTextNode(sQryRows);
                    node.AppendChild(text);
                    nodes.AppendChild(node);
                }
            }
            // The returned text includes the utf-8 declaration.
            return doc.OuterXml;
        }
        #endregion
    }
}
