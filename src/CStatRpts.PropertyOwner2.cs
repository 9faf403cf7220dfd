/*
 * Builds one XML document of property-owner income, extras, expenses and room maintenance for a
 * date range, and returns it as a string. The composite "PropertyOwnerRpt2" SQL text is split on
 * '~' into numbered queries. Section 0 gives reservation lines and section 1 gives monthly lines;
 * both are written as "Table" elements and share one running iLineIndex counter. Sections 2 and 3
 * give extras, written as "ExtrasList" elements that share a second counter. Payment lookups come
 * from sections 4 to 8, and separate queries add "TableExpenses" and "RoomMaintenance" elements.
 * Every section appends to the same document under the "NewDataSet" root, in that order.
 */
using System;
using System.Data;
using System.Xml;
using System.Collections;
using EZCommon;
using EZMisc;
using EZdb;
using MidaLia;
using System.Windows.Forms;
using EZResMgr;
using System.Data.SqlClient;

namespace MidaLia
{
    public static partial class CStatRpts
    {
        /// <summary>
        /// Builds the report for one item. A positive iPropertyOwnerId or a_iRoomId narrows every
        /// section by putting an extra condition after each "WHERE" in its SQL; zero or a negative
        /// value leaves that filter off. dtEnd is exclusive in the income and extras queries, which
        /// receive dtEnd minus one day. The expense and maintenance queries receive dtEnd itself,
        /// and their rows are then kept only when dtValue is strictly before dtEnd. eLang is
        /// written out only as its integer value.
        /// </summary>
        public static string xmlIncome_Detailed_PropertyOwner2(CInfoToken _Token, bool bHeadOffice, CMdb mdb,
            Int16 iItemId, string sRptName, DateTime dtStart, DateTime dtEnd, eLang_t eLang
            , int iPropertyOwnerId, Int16 a_iRoomId)
        {
            try
            {
                bool bRptsWithNoVat = mdb.GetParam("bRptsWithNoVat") == true.ToString();
            }
            catch { }
            string sSql, sSql2;
            string[] aQueries;
            DataSet ds, ds2;
            DataRow dr;
            string sData;
            decimal cAmount;
            DateTime dtCell;
            // Sets how a positive cPropertyOwnerFixed is read. With the default PropOwner_Amount,
            // the fixed value replaces the owner's percentage share. When the item parameter is
            // exactly "1", Galvarex_amount is used and the fixed value stands in for the revenue
            // amount before any split. Any other parameter text, empty included, keeps the
            // default.
            MyClasses.eFixedField_t eFixedField = MyClasses.eFixedField_t.PropOwner_Amount;
            if (mdb.GetParam(_Token.iItemId, "iPropMng_FixedAmountType") == "1")
            {
                eFixedField = MyClasses.eFixedField_t.Galvarex_amount;
            }
            // True only when the item parameter equals "1". In the monthly section it moves each
            // period's start back to the first day of its month before the period is clamped to
            // the reservation.
            bool bUseStartMonthDate = mdb.GetParam(_Token.iItemId, "MnthlyPay_CoordinatePayments") == 1.ToString();
            decimal cManagementFee = new decimal(0.0);
            decimal cPropertyOwner = new decimal(0.0);
            decimal cPropertyOwnerFixed = new decimal(0.0);
            decimal cPropertyOwnerPercent = new decimal();
            decimal cAgent = new decimal();
            decimal cGalvarex_NoCoupons = 0;
            decimal cGalvarex_CouponsOnly = 0;
            decimal cGalvarex_NoCoupons_ForiegnCurrency = 0;
            decimal cGalvarex_CouponsOnly_ForiegnCurrency = 0;
            decimal cAgentFixed = 0;
            decimal cAgent_ForiegnCurrency = 0;
            decimal cExchangeRate = 0;
            decimal cExchange2 = 0, cExchange3 = 0;
            decimal cLocalAmount = 0;
            Int16 iMonthIndex = 0;
            Int16 iRoomId = 0;
            Int16 iCurrency = 0;
            int iOrderId = 0;
            int iLineIndex = 0;
            int iHPLineIndex = 0;
            DateTime dtReservStart, dtReservEnd;
            bool bPaid;
            // 3.5 formatted with "N2" in the current culture gives text such as "3.50" or "3,50",
            // so the character at index 1 is the culture's decimal separator. Later parses swap
            // '.' in database text for this character so that Convert.ToDecimal reads the fraction
            // under the current culture.
            var cHalf = Convert.ToDecimal(3.5);
            string cHalfOne = (cHalf).ToString("N2").Substring(1,1);
            // The declaration is inserted before DocumentElement while the document is still
            // empty, so the reference node is null and the declaration becomes the first child.
            // The "NewDataSet" root is appended after it and receives every element the method
            // writes.
            XmlDocument doc = new XmlDocument();
            XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement root = null, parent;
            XmlText text;
            XmlElement Root_NewDataSet = doc.CreateElement("NewDataSet");
            doc.InsertBefore(dec, doc.DocumentElement);
            doc.AppendChild(Root_NewDataSet);
            root = doc.CreateElement("sRptName");
            text = doc.CreateTextNode(sRptName);
            root.AppendChild(text);
            Root_NewDataSet.AppendChild(root);
            root = doc.CreateElement("dtNow");
            text = doc.CreateTextNode(dt.Now().ToShortTimeString() + " "
                + dt.Now().ToShortDateString());
            root.AppendChild(text);
            Root_NewDataSet.AppendChild(root);
            root = doc.CreateElement("iLang");
            text = doc.CreateTextNode(((int)eLang).ToString());
            root.AppendChild(text);
            Root_NewDataSet.AppendChild(root);
            root = doc.CreateElement("bHeadOffice");
            text = doc.CreateTextNode(bHeadOffice ? "1" : "0");
            root.AppendChild(text);
            Root_NewDataSet.AppendChild(root);
            // Indices 1 and 2 of the token's exchange-rate array are written as header fields. The
            // monthly section uses the same two entries as fallback rates for currency codes 1 and
            // 2.
            root = doc.CreateElement("cExchangeRate_1");
            text = doc.CreateTextNode(Convert.ToDecimal(_Token.aExchangeRates.GetValue(1)).ToString());
            root.AppendChild(text);
            Root_NewDataSet.AppendChild(root);
            root = doc.CreateElement("cExchangeRate_2");
            text = doc.CreateTextNode(Convert.ToDecimal(_Token.aExchangeRates.GetValue(2)).ToString());
            root.AppendChild(text);
            Root_NewDataSet.AppendChild(root);

            // Six digits for the start date, two each for year, month and day, written as a header
            // key.
            root = doc.CreateElement("sdtKey");
            text = doc.CreateTextNode(dtStart.ToString("yyMMdd"));
            root.AppendChild(text);
            Root_NewDataSet.AppendChild(root);

            // Runs before any report query is loaded or executed.
            UpdOrdes_CalcColumns(_Token, bHeadOffice, mdb, iItemId);
            // Placeholders are filled in by plain text replacement before the split on '~'.
            // Because of that, every section already carries these values, and section 1 later
            // gets no replacement of its own. @dtEnd receives the day before dtEnd, so the SQL
            // range ends on the last included day. Exchange rates have ',' turned into '.' so the
            // SQL numeric literal does not depend on the culture.
            sSql = mdb.SQLQuery("PropertyOwnerRpt2");
            sSql = sSql.Replace("@iItemId", iItemId.ToString());
            sSql = sSql.Replace("@iInvoiceItemId", _Token.GetItem(iItemId).iInvoiceItemId.ToString());
            sSql = sSql.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            sSql = sSql.Replace("@dtEnd", (dtEnd.AddDays(-1)).ToString("yyyy-MM-dd"));
            sSql = sSql.Replace("@iCountryCurrency", _Token.iCountryCurrency.ToString());
            sSql = sSql.Replace("@cExchangeRate_1", _Token.aExchangeRates.GetValue(1).ToString().Replace(",", "."));
            sSql = sSql.Replace("@cExchangeRate_2", _Token.aExchangeRates.GetValue(2).ToString().Replace(",", "."));
            sSql = sSql.Replace("@bByInvoices", "0");
            // cVat stays 0 when the parameter is missing or does not convert, and 0 is then
            // substituted. The value is written with a '.' decimal point for the SQL text. In the
            // extras detail section the variable is overwritten per row from the cVat column.
            decimal cVat = 0;
            try
            {
                cVat = Convert.ToDecimal(mdb.GetParam(_Token.iInvoiceItemId, "cVat"));
            }
            catch { }
            sSql = sSql.Replace("@cVat", cVat.ToString().Replace(",", "."));
            // The sections are read by index: 0 reservation lines, 1 monthly lines, 2 extras list,
            // 3 extras detail, 4 and 5 client payments for lines, 6 and 7 client payments for
            // extras, 8 paid amount. The split result must have at least nine entries, or the
            // first access past its end throws.
            aQueries = sSql.Split('~');
            sSql = aQueries[0];
            // string.Replace is case-sensitive and replaces every occurrence, so each upper-case
            // "WHERE" in the section, subqueries included, gets the condition in front of its own.
            // The room filter is applied second, so with both filters the text reads "WHERE
            // R.iRoomId = r and J3_POwner.iLeftId = o and ...". A lower-case "where" is left
            // unfiltered.
            if (iPropertyOwnerId > 0)
            {
                sSql = sSql.Replace("WHERE", "WHERE J3_POwner.iLeftId = " + iPropertyOwnerId + " and ");
            }
            if (a_iRoomId > 0)
            {
                sSql = sSql.Replace("WHERE", "WHERE R.iRoomId = " + a_iRoomId + " and ");
            }
            string sRecieptsOnly = mdb.GetParam(_Token.GetItem(iItemId).iInvoiceItemId, "bRecieptsOnly");
            ds = mdb.ds(sSql);
            // One "Table" element per reservation line. The per-row totals are reset at the top so
            // that a column which fails to convert leaves 0 rather than the previous row's value.
            // cAgent_ForiegnCurrency is not reset, but both agent branches assign it before it is
            // read.
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    iMonthIndex = -1;
                    iRoomId = 0;
                    iOrderId = 0;
                    cGalvarex_CouponsOnly = 0;
                    cAgent = 0;
                    cPropertyOwnerFixed = 0;
                    cGalvarex_NoCoupons = 0;
                    cExchangeRate = 0;
                    cManagementFee = 0;
                    cPropertyOwnerPercent = 0;
                    cAgentFixed = 0;
                    cGalvarex_NoCoupons_ForiegnCurrency = 0;
                    cGalvarex_CouponsOnly_ForiegnCurrency = 0;
                    root = doc.CreateElement("Table");
                    Root_NewDataSet.AppendChild(root);
                    parent = doc.CreateElement("iLineIndex");
                    text = doc.CreateTextNode((iLineIndex++).ToString());
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    decimal cPaid;
                    cPaid = 0;
                    // Section 8 returns the paid amount for this reservation line and month. When
                    // iMonthIndex could not be read it stays -1, and 0 is sent instead. A positive
                    // result is written back into the row's cPaid column before the column loop,
                    // so the emitted cPaid is the recomputed figure. Zero, null or a failed query
                    // leaves the column unchanged. The write-back needs the result table to have a
                    // cPaid column.
                    sSql2 = aQueries[8];
                    sSql2 = sSql2.Replace("@iRefId", ds.Tables[0].Rows[i]["iReservationLineId"].ToString());
                    try
                    {
                        iMonthIndex = Convert.ToInt16(ds.Tables[0].Rows[i]["iMonthIndex"]);
                    }
                    catch { }
                    sSql2 = sSql2.Replace("@iMonthIndex", (iMonthIndex == -1 ? 0 : iMonthIndex).ToString());
                    try
                    {
                        cPaid = Convert.ToDecimal(mdb.ExecuteScaler(sSql2));
                    }
                    catch { }
                    if (cPaid > decimal.Zero)
                    {
                        ds.Tables[0].Rows[i]["cPaid"] = cPaid;
                    }
                    decimal cPaid_ByClient;
                    cPaid_ByClient = 0;
                    // Section 4 gives what the client paid for this reservation line and order.
                    // The same write-back rule applies to the cPaid_ByClient column. The local
                    // variable is also kept for the paid-by-client test after the totals are
                    // computed.
                    sSql2 = aQueries[4];
                    sSql2 = sSql2.Replace("@iReservationsLineId", ds.Tables[0].Rows[i]["iReservationLineId"].ToString());
                    sSql2 = sSql2.Replace("@iOrderId", ds.Tables[0].Rows[i]["iOrderId"].ToString());
                    try
                    {
                        cPaid_ByClient = Convert.ToDecimal(mdb.ExecuteScaler(sSql2));
                    }
                    catch { }
                    if (cPaid_ByClient > decimal.Zero)
                    {
                        ds.Tables[0].Rows[i]["cPaid_ByClient"] = cPaid_ByClient;
                    }
                    // Each column is handled twice. The switch first copies the figures the
                    // calculation needs into locals, and a failed conversion keeps the reset
                    // value. The column is then written to the XML by its data type. iRoomId,
                    // iOrderId and iMonthIndex fall back to 0 explicitly on failure, so a bad
                    // month index here becomes 0 rather than -1.
                    for (int k = 0; k < ds.Tables[0].Columns.Count; k++)
                    {
                        switch (ds.Tables[0].Columns[k].ColumnName)
                        {
                            case "cExchangeRate":
                                try
                                {
                                    cExchangeRate = Convert.ToDecimal(ds.Tables[0].Rows[i][k].ToString());
                                }
                                catch { }
                                break;
                            case "cAgentFixed":
                                try
                                {
                                    cAgentFixed = Convert.ToDecimal(ds.Tables[0].Rows[i][k].ToString());
                                }
                                catch { }
                                break;
                            case "cGalvarex_NoCoupons":
                                try
                                {
                                    cGalvarex_NoCoupons = Convert.ToDecimal(ds.Tables[0].Rows[i][k].ToString());
                                }
                                catch { }
                                break;
                            case "cGalvarex_CouponsOnly_ForiegnCurrency":
                                try
                                {
                                    cGalvarex_CouponsOnly_ForiegnCurrency = Convert.ToDecimal(ds.Tables[0].Rows[i][k].ToString());
                                }
                                catch { }
                                break;
                            case "cGalvarex_NoCoupons_ForiegnCurrency":
                                try
                                {
                                    cGalvarex_NoCoupons_ForiegnCurrency = Convert.ToDecimal(ds.Tables[0].Rows[i][k].ToString());
                                }
                                catch { }
                                break;
                            case "cPropertyOwnerPercent":
                                try
                                {
                                    cPropertyOwnerPercent = Convert.ToDecimal(ds.Tables[0].Rows[i][k].ToString());
                                }
                                catch { }
                                break;
                            case "cAgentPercent":
                                try
                                {
                                    cAgent = Convert.ToDecimal(ds.Tables[0].Rows[i][k].ToString());
                                }
                                catch { }
                                break;
                            case "cManagementFee":
                                try
                                {
                                    cManagementFee = Convert.ToDecimal(ds.Tables[0].Rows[i][k].ToString());
                                }
                                catch { }
                                break;
                            case "cPropertyOwnerFixed":
                                try
                                {
                                    cPropertyOwnerFixed = Convert.ToDecimal(ds.Tables[0].Rows[i][k].ToString());
                                }
                                catch { }
                                break;
                            case "dtStart":
                                try
                                {
                                    dtReservStart = Convert.ToDateTime(ds.Tables[0].Rows[i][k].ToString());
                                }
                                catch { }
                                break;
                            case "dtEnd":
                                try
                                {
                                    dtReservEnd = Convert.ToDateTime(ds.Tables[0].Rows[i][k].ToString());
                                }
                                catch { }
                                break;
                            case "iRoomId":
                                try
                                {
                                    iRoomId = Convert.ToInt16(ds.Tables[0].Rows[i][k].ToString());
                                }
                                catch
                                {
                                    iRoomId = 0;
                                }
                                break;
                            case "iOrderId":
                                try
                                {
                                    iOrderId = Convert.ToInt32(ds.Tables[0].Rows[i][k].ToString());
                                }
                                catch
                                {
                                    iOrderId = 0;
                                }
                                break;
                            case "iMonthIndex":
                                try
                                {
                                    iMonthIndex = Convert.ToInt16(ds.Tables[0].Rows[i][k].ToString());
                                }
                                catch
                                {
                                    iMonthIndex = 0;
                                }
                                break;
                        }
                        // A DateTime column yields two elements: "i"+name holds whole days since a
                        // fixed base date, for example "10" for a value ten days after that base,
                        // and the plain name holds the short date string. The value is converted
                        // without a guard, so the column must hold a date.
                        if (ds.Tables[0].Columns[k].DataType == typeof(DateTime))
                        {
                            parent = doc.CreateElement("i" + ds.Tables[0].Columns[k].ColumnName);
                            dtCell = System.Convert.ToDateTime(ds.Tables[0].Rows[i][k]);
                            TimeSpan span = dtCell - Convert.ToDateTime("2001-01-01");
                            text = doc.CreateTextNode(span.Days.ToString());
                            parent.AppendChild(text);
                            root.AppendChild(parent);
                            sData = dtCell.ToShortDateString();
                        }
                        else if (ds.Tables[0].Columns[k].DataType == typeof(decimal))
                        {
                            if (ds.Tables[0].Columns[k].ColumnName == "cGalvarex_NoCoupons")
                            {
                                sData = "DoNot";
                            }
                            else if (ds.Tables[0].Columns[k].ColumnName == "cGalvarex_NoCoupons_ForiegnCurrency")
                            {
                                sData = "DoNot";
                            }
                            else if (ds.Tables[0].Columns[k].ColumnName == "cPropertyOwnerFixed")
                            {
                                sData = "DoNot";
                            }
                            else
                            {
                                parent = doc.CreateElement("f" + ds.Tables[0].Columns[k].ColumnName);
                                cAmount = Convert.ToDecimal(ds.Tables[0].Rows[i][k].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator));
                                text = doc.CreateTextNode(cAmount.ToString("N2"));
                                parent.AppendChild(text);
                                root.AppendChild(parent);
                                sData = cAmount.ToString();
                            }
                        }
                        else
                        {
                            sData = ds.Tables[0].Rows[i][k].ToString();
                        }
                        if (sData != "DoNot")
                        {
                            parent = doc.CreateElement(ds.Tables[0].Columns[k].ColumnName);
                            text = doc.CreateTextNode(sData);
                            parent.AppendChild(text);
                            root.AppendChild(parent);
                        }
                    }
                    // In Galvarex_amount mode a positive fixed value becomes the foreign amount
                    // without coupons. The local equivalent is then always recomputed from the
                    // foreign amount and the row rate. Example: a fixed value of 500 at a rate of
                    // 3.6 gives a local cGalvarex_NoCoupons of 1800.
                    if (cPropertyOwnerFixed > 0 && eFixedField == MyClasses.eFixedField_t.Galvarex_amount)
                    {
                        cGalvarex_NoCoupons_ForiegnCurrency = cPropertyOwnerFixed;
                    }
                    cGalvarex_NoCoupons = cGalvarex_NoCoupons_ForiegnCurrency * cExchangeRate;
                    // A positive fixed agent amount wins. Otherwise cAgent holds a percentage of
                    // the foreign total with and without coupons. Example: 1000 + 200 at 10
                    // percent gives an agent amount of 120 in foreign currency.
                    if (cAgentFixed > decimal.Zero)
                    {
                        cAgent_ForiegnCurrency = cAgentFixed;
                    }
                    else
                    {
                        cAgent_ForiegnCurrency = (cGalvarex_NoCoupons_ForiegnCurrency + cGalvarex_CouponsOnly_ForiegnCurrency) * (cAgent / System.Convert.ToDecimal(100));
                    }
                    cLocalAmount = 0;
                    // Both columns are converted without a guard, so each result row must carry a
                    // non-null iCurrency and iReservationLineId.
                    iCurrency = Convert.ToInt16(ds.Tables[0].Rows[i]["iCurrency"]);
                    int iReservationLineId = Convert.ToInt32(ds.Tables[0].Rows[i]["iReservationLineId"]);
                    // For a line priced in the country currency, the local amount is the row rate
                    // times (foreign total minus agent). Example: rate 1, 1000 + 200 - 120 gives
                    // 1080.
                    if (iCurrency == _Token.iCountryCurrency)
                    {
                        cLocalAmount = cExchangeRate
                            * (cGalvarex_NoCoupons_ForiegnCurrency + cGalvarex_CouponsOnly_ForiegnCurrency - cAgent_ForiegnCurrency);
                    }
                    else
                    {
                        // For a foreign-currency line, invoice lines of this order in the same
                        // foreign currency are checked. A line counts as invoiced when it refers
                        // to this reservation line (iRefType 1 and a matching iRefId), or when the
                        // order has exactly one counted reservation line. Each invoiced amount is
                        // added at the invoice line's own rate, and invoice type 3 is subtracted.
                        // Invoice lines that do not count only pull cMinimumExchangeRate down, and
                        // it starts at the row rate.
                        decimal cLocalAmount_ByInvoice;
                        cLocalAmount_ByInvoice = 0;
                        decimal cCouponsOnly_ByInvoice;
                        cCouponsOnly_ByInvoice = 0;
                        sSql = string.Format("select IH.iInvoiceType, IL.cAmount, IL.cExchangeRate, IL.iCurrency, IL.iRefType, IL.iRefId from InvoiceHeader as IH inner join InvoiceLines as IL on IH.iItemId = IL.iItemId and IH.iInvoiceInternalKey = IL.iInvoiceInternalKey where IH.iItemId = {0} and IH.iResItemId = {1} and IH.iOrderId = {2} "
                            , _Token.GetItem(iItemId).iInvoiceItemId, iItemId, iOrderId);
                        ds2 = mdb.ds(sSql);
                        int iCountNumberOfItems = -1;
                        decimal cMinimumExchangeRate = cExchangeRate;
                        bool bMinimumExchangeRate = false;
                        foreach (DataRow dr2 in ds2.Tables[0].Rows)
                        {
                            Int16 iInvoiceType = Convert.ToInt16(dr2["iInvoiceType"]);
                            Int16 iCurrency2 = Convert.ToInt16(dr2["iCurrency"]);
                            Int16 iRefType = Convert.ToInt16(dr2["iRefType"]);
                            int iRefId = Convert.ToInt32(dr2["iRefId"]);
                            if (iCurrency2 != _Token.iCountryCurrency
                                && iCurrency2 == iCurrency)
                            {
                                if (!(iRefType == 1 && iRefId == iReservationLineId))
                                {
                                    // The order's line count is fetched lazily, at most once per
                                    // successful query. A failed query leaves -1, so the count is
                                    // tried again on the next invoice line that needs it. The
                                    // count is not fetched when every invoice line refers to this
                                    // reservation line.
                                    if (iCountNumberOfItems == -1)
                                    {
                                        sSql = string.Format("select count(iLineId) from Reservations where iItemId = {0} and iOrderId = {1} and iLineType = 0 and iLineStatus = 1", iItemId, iOrderId);
                                        try
                                        {
                                            iCountNumberOfItems = mdb.ExecuteIntScalar(sSql);
                                        }
                                        catch { }
                                    }
                                }
                                if (iCountNumberOfItems == 1 || (iRefType == 1 && iRefId == iReservationLineId))
                                {
                                    decimal cLineAmount = System.Convert.ToDecimal(iInvoiceType == 3 ? -1 : 1)
                                        * System.Convert.ToDecimal(dr2["cAmount"]);
                                    decimal cExchangeRate2 = System.Convert.ToDecimal(dr2["cExchangeRate"]);
                                    cLocalAmount_ByInvoice += cLineAmount * cExchangeRate2;
                                    cCouponsOnly_ByInvoice += cLineAmount;
                                }
                                else
                                {
                                    bMinimumExchangeRate = true;
                                    if (System.Convert.ToDecimal(dr2["cExchangeRate"]) < cMinimumExchangeRate)
                                    {
                                        cMinimumExchangeRate = Convert.ToDecimal(dr2["cExchangeRate"]);
                                    }
                                }
                            }
                        }
                        // The local amount is the invoiced part at its invoice rates plus the part
                        // not yet invoiced at the lowest rate seen, or at the row rate if no other
                        // line was seen. Example: net foreign 1080, with 600 invoiced at 3.5
                        // giving 2100. The remaining 480 at 3.6 gives 1728, for a total of 3828.
                        cLocalAmount = cLocalAmount_ByInvoice;
                        cLocalAmount += (bMinimumExchangeRate ? cMinimumExchangeRate : cExchangeRate) * (cGalvarex_NoCoupons_ForiegnCurrency + cGalvarex_CouponsOnly_ForiegnCurrency - cAgent_ForiegnCurrency - cCouponsOnly_ByInvoice);
                    }
                    // The owner's share is the local amount times the percentage over 100. A fixed
                    // owner amount in PropOwner_Amount mode overrides that share and zeroes the
                    // fee and tariff. At 100 percent, the tariff is the fixed management fee from
                    // the row. Otherwise the fee is the remainder and the tariff is the
                    // complementary percentage, flagged as a percentage. Example: 3828 at 70
                    // percent gives an owner share of 2679.6, a fee of 1148.4 and a tariff of 30.
                    cPropertyOwner = System.Convert.ToDecimal(cLocalAmount)
                        * System.Convert.ToDecimal(cPropertyOwnerPercent / 100);
                    decimal cLineTarrif = 0;
                    bool bLineTarrifPercent = false;
                    if (cPropertyOwnerFixed > decimal.Zero && (int)eFixedField == (int)MyClasses.eFixedField_t.PropOwner_Amount)
                    {
                        cPropertyOwner = cPropertyOwnerFixed;
                        cManagementFee = 0;
                        cLineTarrif = 0;
                    }
                    else
                    {
                        if (cPropertyOwnerPercent == 100)
                        {
                            cLineTarrif = cManagementFee;
                        }
                        else
                        {
                            cManagementFee = cLocalAmount - cPropertyOwner;
                            cLineTarrif = (decimal)100 - cPropertyOwnerPercent;
                            bLineTarrifPercent = true;
                        }
                    }

                    // These computed elements replace the three decimal columns that were held
                    // back earlier. cGalvarex_NoCoupons is the local value, and "fc" forms are
                    // formatted "N2".
                    parent = doc.CreateElement("cGalvarex_NoCoupons");
                    text = doc.CreateTextNode(cGalvarex_NoCoupons.ToString());
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("cGalvarex_NoCoupons_ForiegnCurrency");
                    text = doc.CreateTextNode(cGalvarex_NoCoupons_ForiegnCurrency.ToString());
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("fcGalvarex_NoCoupons_ForiegnCurrency");
                    cAmount = Convert.ToDecimal(cGalvarex_NoCoupons_ForiegnCurrency.ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator));
                    text = doc.CreateTextNode(cAmount.ToString("N2"));
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("cPropertyOwnerFixed");
                    text = doc.CreateTextNode(cPropertyOwnerFixed.ToString());
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("cPropertyOwner");
                    text = doc.CreateTextNode(cPropertyOwner.ToString());
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    // The fee element is written only when the fee is positive, so rows with a
                    // zero or negative fee have no cManagementFee_ForRpt element.
                    if (cManagementFee > decimal.Zero)
                    {
                        parent = doc.CreateElement("cManagementFee_ForRpt");
                        text = doc.CreateTextNode(Math.Round(cManagementFee, 2).ToString());
                        parent.AppendChild(text);
                        root.AppendChild(parent);
                    }
                    // cAgent is the agent amount converted to local at the row rate. Both
                    // cAgentForignCurrency and cAgent_div_cExchangeRate carry the foreign-currency
                    // agent amount itself, not a quotient.
                    parent = doc.CreateElement("cAgent");
                    text = doc.CreateTextNode((cExchangeRate * cAgent_ForiegnCurrency).ToString());
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("cAgentForignCurrency");
                    text = doc.CreateTextNode(cAgent_ForiegnCurrency.ToString());
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("fcAgent");
                    text = doc.CreateTextNode((cExchangeRate * cAgent_ForiegnCurrency).ToString("N2"));
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("cAgent_div_cExchangeRate");
                    text = doc.CreateTextNode(cAgent_ForiegnCurrency.ToString());
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("fcAgent_div_cExchangeRate");
                    text = doc.CreateTextNode(cAgent_ForiegnCurrency.ToString("N2"));
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("cLocalAmount");
                    text = doc.CreateTextNode(cLocalAmount.ToString());
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("fcLocalAmount");
                    text = doc.CreateTextNode(cLocalAmount.ToString("N2"));
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("sCountryCurrencySymbol");
                    text = doc.CreateTextNode(_Token.sCurrencySymbol);
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    bool payedWithAgent = false;
                    // The line counts as paid by the client when the client payment plus 1 plus 2
                    // percent of that payment reaches the local amount. Example: against 3828, a
                    // payment of 3750 gives 3826, which is "0", and a payment of 3753 gives
                    // 3829.06, which is "1". A zero local amount with nothing paid gives 1 ≥ 0, so
                    // it is "1".
                    payedWithAgent = (cPaid_ByClient + 1 + cPaid_ByClient * Convert.ToDecimal(0.02) >= cLocalAmount); //2%
                    parent = doc.CreateElement("bPaidByClient");
                    text = doc.CreateTextNode(payedWithAgent ? "1" : "0");
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("cLineTarrif");
                    text = doc.CreateTextNode(bLineTarrifPercent ? cLineTarrif.ToString() : cLineTarrif.ToString());
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("fcLineTarrif");
                    // A percentage tariff is left unformatted in the "fc" form, while a fixed
                    // amount is formatted "N2". The raw element is the plain value either way.
                    text = doc.CreateTextNode(bLineTarrifPercent ? cLineTarrif.ToString() : cLineTarrif.ToString("N2"));
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("bLineTarrifPercent");
                    text = doc.CreateTextNode(bLineTarrifPercent ? "1" : "0");
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                }
            }
            // Section 2 lists extras with the same placeholders and filters. The iExtrasList count
            // is written before the items even when it is zero, and the second extras section
            // later writes another iExtrasList element.
            sSql = aQueries[2];
            sSql = sSql.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
            sSql = sSql.Replace("@iItemId", iItemId.ToString());
            sSql = sSql.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            sSql = sSql.Replace("@dtEnd", (dtEnd.AddDays(-1)).ToString("yyyy-MM-dd"));
            sSql = sSql.Replace("@iCountryCurrency", _Token.iCountryCurrency.ToString());
            sSql = sSql.Replace("@cExchangeRate_1", _Token.aExchangeRates.GetValue(1).ToString().Replace(",", "."));
            sSql = sSql.Replace("@cExchangeRate_2", _Token.aExchangeRates.GetValue(2).ToString().Replace(",", "."));
            if (iPropertyOwnerId > 0)
            {
                sSql = sSql.Replace("WHERE", "WHERE J3_POwner.iLeftId = " + iPropertyOwnerId + " and ");
            }
            if (a_iRoomId > 0)
            {
                sSql = sSql.Replace("WHERE", "WHERE R.iRoomId = " + a_iRoomId + " and ");
            }
            ds = mdb.ds(sSql);
            parent = doc.CreateElement("iExtrasList");
            text = doc.CreateTextNode(ds.Tables[0].Rows.Count.ToString());
            parent.AppendChild(text);
            Root_NewDataSet.AppendChild(parent);
            // Each row becomes an "ExtrasList" element numbered by iHPLineIndex, which the extras
            // detail section continues. cExtras_PropertyOwner and cPaid_ByClient are captured for
            // the paid test, and either one stays 0 if it does not convert.
            decimal cAmount2 = 0;
            decimal cPaid_ByClient2 = 0;
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    cPaid_ByClient2 = 0;
                    cAmount2 = 0;
                    root = doc.CreateElement("ExtrasList");
                    Root_NewDataSet.AppendChild(root);
                    parent = doc.CreateElement("iLineIndex");
                    text = doc.CreateTextNode((iHPLineIndex++).ToString());
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    for (int k = 0; k < ds.Tables[0].Columns.Count; k++)
                    {
                        switch (ds.Tables[0].Columns[k].ColumnName)
                        {
                            case "cExtras_PropertyOwner":
                                try
                                {
                                    cAmount2 = Convert.ToDecimal(ds.Tables[0].Rows[i][k].ToString().Replace(".", cHalfOne));
                                }
                                catch { }
                                break;
                            case "cPaid_ByClient":
                                try
                                {
                                    cPaid_ByClient2 = Convert.ToDecimal(ds.Tables[0].Rows[i][k].ToString().Replace(".", cHalfOne));
                                }
                                catch { }
                                break;
                        }
                        // Decimal columns get an "f"+name "N2" element, or "0" when conversion
                        // fails, for example on a database null. Every column, decimal or not,
                        // then also gets a raw element with its text as read.
                        if (ds.Tables[0].Columns[k].DataType == typeof(decimal))
                        {
                            parent = doc.CreateElement("f" + ds.Tables[0].Columns[k].ColumnName);
                            try
                            {
                                text = doc.CreateTextNode(System.Convert.ToDecimal(ds.Tables[0].Rows[i][k]).ToString("N2"));
                            }
                            catch
                            {
                                text = doc.CreateTextNode("0");
                            }
                            parent.AppendChild(text);
                            root.AppendChild(parent);
                        }
                        parent = doc.CreateElement(ds.Tables[0].Columns[k].ColumnName);
                        text = doc.CreateTextNode(ds.Tables[0].Rows[i][k].ToString());
                        parent.AppendChild(text);
                        root.AppendChild(parent);
                    }
                    bool payedWithAgent = false;
                    // Same paid test as for reservation lines, measured against the owner's extras
                    // amount. Example: owner extras 100 and client paid 98 gives 98 + 1 + 1.96 =
                    // 100.96, which is "1".
                    payedWithAgent = (cPaid_ByClient2 + 1 + cPaid_ByClient2 * Convert.ToDecimal(0.02) >= cAmount2); //2%
                    parent = doc.CreateElement("bPaidByClient");
                    text = doc.CreateTextNode(payedWithAgent ? "1" : "0");
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                }
            }
            // Section 1, the monthly lines, takes only the filters, since its placeholders were
            // replaced before the split. aRooms and aMonths are parallel lists. Together they
            // record each room and calendar-month pair that has already been charged a fixed
            // management fee in this report.
            sSql = aQueries[1];
            if (iPropertyOwnerId > 0)
            {
                sSql = sSql.Replace("WHERE", "WHERE J3_POwner.iLeftId = " + iPropertyOwnerId + " and ");
            }
            if (a_iRoomId > 0)
            {
                sSql = sSql.Replace("WHERE", "WHERE R.iRoomId = " + a_iRoomId + " and ");
            }
            ds = mdb.ds(sSql);
            ArrayList aMonths;
            ArrayList aRooms;
            aRooms = new ArrayList();
            aMonths = new ArrayList();
            bool bAvoidCalc;
            decimal cExtras;
            bool bCoupon;
            bool bNoPrice;
            decimal cDiscount;
            decimal cAdds;
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    // Per-row resets. The chained assignment sets cGalvarex_NoCoupons and
                    // cPropertyOwnerPercent to 0 through cManagementFee, which was just cleared.
                    // The reservation dates default to the same base date used for day counts.
                    iRoomId = 0;
                    iMonthIndex = -1;
                    cManagementFee = 0;
                    cGalvarex_NoCoupons = cPropertyOwnerPercent = cManagementFee;
                    dtReservStart = dtReservEnd = Convert.ToDateTime("2001-01-01");
                    root = doc.CreateElement("Table");
                    Root_NewDataSet.AppendChild(root);
                    parent = doc.CreateElement("iLineIndex");
                    text = doc.CreateTextNode((iLineIndex++).ToString());
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    // Read without a guard, so every monthly row must have a non-null iMonthIndex.
                    // The value feeds the paid query before the column loop can read it again.
                    iMonthIndex = Convert.ToInt16(ds.Tables[0].Rows[i]["iMonthIndex"]);
                    {
                        // The braces scope cPaid to this block. It is the same section 8 lookup
                        // and write-back as for reservation lines, keyed by line and month.
                        decimal cPaid;
                        cPaid = 0;
                        sSql2 = aQueries[8];
                        sSql2 = sSql2.Replace("@iRefId", ds.Tables[0].Rows[i]["iReservationLineId"].ToString());
                        sSql2 = sSql2.Replace("@iMonthIndex", (iMonthIndex == -1 ? 0 : iMonthIndex).ToString());
                        try
                        {
                            cPaid = Convert.ToDecimal(mdb.ExecuteScaler(sSql2));
                        }
                        catch { }
                        if (cPaid > decimal.Zero)
                        {
                            ds.Tables[0].Rows[i]["cPaid"] = cPaid;
                        }
                    }
                    decimal cPaid_ByClient;
                    cPaid_ByClient = 0;
                    // Section 5 looks up client payments by reservation line and month. The raw
                    // column text is substituted for @iMonthIndex, not the -1 to 0 mapping used
                    // for the paid query.
                    sSql2 = aQueries[5];
                    sSql2 = sSql2.Replace("@iReservationsLineId", ds.Tables[0].Rows[i]["iReservationLineId"].ToString());
                    sSql2 = sSql2.Replace("@iMonthIndex", ds.Tables[0].Rows[i]["iMonthIndex"].ToString());
                    try
                    {
                        cPaid_ByClient = Convert.ToDecimal(mdb.ExecuteScaler(sSql2));
                    }
                    catch { }
                    if (cPaid_ByClient > decimal.Zero)
                    {
                        ds.Tables[0].Rows[i]["cPaid_ByClient"] = cPaid_ByClient;
                    }
                    // The flag is reset for every column. It becomes true only when the
                    // cPropertyOwnerFixed column converts, and that column alone is then kept out
                    // of the raw output because a rounded value is written after the calculation.
                    // If the conversion fails the flag stays false, and the column is written like
                    // any other.
                    bool bFixedAmountOrCoupons = false;
                    for (int k = 0; k < ds.Tables[0].Columns.Count; k++)
                    {
                        bFixedAmountOrCoupons = false;
                        switch (ds.Tables[0].Columns[k].ColumnName)
                        {
                            case "cGalvarex_NoCoupons":
                                try
                                {
                                    cGalvarex_NoCoupons = Convert.ToDecimal(ds.Tables[0].Rows[i][k].ToString().Replace(".", cHalfOne));
                                }
                                catch { }
                                break;
                            case "cPropertyOwnerPercent":
                                try
                                {
                                    cPropertyOwnerPercent = Convert.ToDecimal(ds.Tables[0].Rows[i][k].ToString().Replace(".", cHalfOne));
                                }
                                catch { }
                                break;
                            case "cPropertyOwnerFixed":
                                try
                                {
                                    cPropertyOwnerFixed = Convert.ToDecimal(ds.Tables[0].Rows[i][k].ToString().Replace(".", cHalfOne));
                                    bFixedAmountOrCoupons = true;
                                }
                                catch { }
                                break;
                            case "cManagementFee":
                                try
                                {
                                    cManagementFee = Convert.ToDecimal(ds.Tables[0].Rows[i][k].ToString().Replace(".", cHalfOne));
                                }
                                catch { }
                                break;
                            case "dtStart":
                                try
                                {
                                    dtReservStart = Convert.ToDateTime(ds.Tables[0].Rows[i][k].ToString());
                                }
                                catch { }
                                break;
                            case "dtEnd":
                                try
                                {
                                    dtReservEnd = Convert.ToDateTime(ds.Tables[0].Rows[i][k].ToString());
                                }
                                catch { }
                                break;
                            case "iRoomId":
                                try
                                {
                                    iRoomId = Convert.ToInt16(ds.Tables[0].Rows[i][k].ToString());
                                }
                                catch
                                {
                                    iRoomId = 0;
                                }
                                break;
                            case "iMonthIndex":
                                try
                                {
                                    iMonthIndex = Convert.ToInt16(ds.Tables[0].Rows[i][k].ToString());
                                }
                                catch
                                {
                                    iMonthIndex = 0;
                                }
                                break;
                        }
                        if (!bFixedAmountOrCoupons)
                        {
                            if (ds.Tables[0].Columns[k].DataType == typeof(DateTime))
                            {
                                parent = doc.CreateElement("i" + ds.Tables[0].Columns[k].ColumnName);
                                TimeSpan span = System.Convert.ToDateTime(ds.Tables[0].Rows[i][k]) - Convert.ToDateTime("2001-01-01");
                                text = doc.CreateTextNode(span.Days.ToString());
                                parent.AppendChild(text);
                                root.AppendChild(parent);
                                try
                                {
                                    dtCell = Convert.ToDateTime(ds.Tables[0].Rows[i][k].ToString());
                                    sData = dtCell.ToShortDateString();
                                }
                                catch
                                {
                                    sData = "";
                                }
                            }
                            else if (ds.Tables[0].Columns[k].DataType == typeof(decimal))
                            {
                                parent = doc.CreateElement("f" + ds.Tables[0].Columns[k].ColumnName);
                                cAmount = Convert.ToDecimal(ds.Tables[0].Rows[i][k].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator));
                                text = doc.CreateTextNode(cAmount.ToString("N2"));
                                parent.AppendChild(text);
                                root.AppendChild(parent);
                                sData = cAmount.ToString();
                            }
                            else
                            {
                                sData = ds.Tables[0].Rows[i][k].ToString();
                            }
                            parent = doc.CreateElement(ds.Tables[0].Columns[k].ColumnName);
                            text = doc.CreateTextNode(sData);
                            parent.AppendChild(text);
                            root.AppendChild(parent);
                        }
                    }
                    iOrderId = Convert.ToInt32(ds.Tables[0].Rows[i]["iOrderId"]);
                    // The period runs from the reservation start plus iMonthIndex months to one
                    // month later, capped at the reservation end. The snapped start is not allowed
                    // to fall before the reservation start. Example: a stay starting on day 15
                    // with index 0 and snapping on moves the start back to day 1. The end becomes
                    // day 1 of the next month, and the start is then clamped back to day 15.
                    parent = doc.CreateElement("dtStart_ForRpt");
                    DateTime dt1, dt2;
                    dt1 = dtReservStart.AddMonths(iMonthIndex);
                    if (bUseStartMonthDate)
                    {
                        dt1 = dt1.AddDays(((dt1.Day - 1) * (-1)));
                    }
                    dt2 = dt1.AddMonths(1);
                    if (dt2 > dtReservEnd)
                    {
                        dt2 = dtReservEnd;
                    }
                    if (dt1 < dtReservStart)
                    {
                        dt1 = dtReservStart;
                    }
                    text = doc.CreateTextNode(dt1.ToShortDateString());
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("dtEnd_ForRpt");
                    text = doc.CreateTextNode(dt2.ToShortDateString());
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    cGalvarex_CouponsOnly = System.Convert.ToDecimal(ds.Tables[0].Rows[i]["cGalvarex_CouponsOnly"].ToString().Replace(".", cHalfOne));
                    cAgent = System.Convert.ToDecimal(ds.Tables[0].Rows[i]["cAgent"].ToString().Replace(".", cHalfOne));
                    cExchangeRate = System.Convert.ToDecimal(ds.Tables[0].Rows[i]["cExchangeRate"].ToString().Replace(".", cHalfOne));
                    // Any failure inside this block sets the currency code to 0, which falls to
                    // the local default below. It also zeroes the foreign amounts, the agent and
                    // the token rates, and sets the row rate to 1. cGalvarex_NoCoupons keeps
                    // whatever the column loop read.
                    try
                    {
                        iCurrency = Convert.ToInt16(ds.Tables[0].Rows[i]["iCurrency"]);
                        cExchange2 = Convert.ToDecimal(_Token.aExchangeRates.GetValue(1));
                        cExchange3 = Convert.ToDecimal(_Token.aExchangeRates.GetValue(2));
                        cGalvarex_NoCoupons_ForiegnCurrency = Convert.ToDecimal(ds.Tables[0].Rows[i]["cGalvarex_NoCoupons_ForiegnCurrency"].ToString().Replace(".", cHalfOne));
                        cPropertyOwnerFixed = 0;
                        // In Galvarex_amount mode a positive fixed value replaces the unit price,
                        // and the foreign amount is scaled by the number of units. Example: a
                        // fixed value of 90, a foreign amount of 300 and a unit price of 100 give
                        // 3 units, so the foreign amount becomes 270 and the local amount 270
                        // times the rate. The fixed value is then zeroed so it is not also
                        // reported, and that happens even when the unit price is 0 and no scaling
                        // took place.
                        if (eFixedField == MyClasses.eFixedField_t.Galvarex_amount)
                        {
                            try
                            {
                                cPropertyOwnerFixed = Convert.ToDecimal(ds.Tables[0].Rows[i]["cPropertyOwnerFixed"]);
                            }
                            catch { }
                            if (cPropertyOwnerFixed > decimal.Zero)
                            {
                                decimal cUnitPrice = 0;
                                try
                                {
                                    cUnitPrice = Convert.ToDecimal(ds.Tables[0].Rows[i]["cUnitPrice"]);
                                }
                                catch { }
                                if (cUnitPrice > decimal.Zero)
                                {
                                    cGalvarex_NoCoupons_ForiegnCurrency = cPropertyOwnerFixed * (cGalvarex_NoCoupons_ForiegnCurrency / cUnitPrice);
                                    cGalvarex_NoCoupons = cGalvarex_NoCoupons_ForiegnCurrency * cExchangeRate;
                                }
                                cPropertyOwnerFixed = 0;
                            }


                        }
                        cGalvarex_CouponsOnly = System.Convert.ToDecimal(ds.Tables[0].Rows[i]["cGalvarex_CouponsOnly"].ToString().Replace(".", cHalfOne));
                        cAgent = System.Convert.ToDecimal(ds.Tables[0].Rows[i]["cAgent"].ToString().Replace(".", cHalfOne));
                        cExchangeRate = System.Convert.ToDecimal(ds.Tables[0].Rows[i]["cExchangeRate"].ToString().Replace(".", cHalfOne));
                    }
                    catch { iCurrency = 0; cAgent = decimal.Zero; cGalvarex_CouponsOnly = cGalvarex_NoCoupons_ForiegnCurrency = cExchange3 = cExchange2 = 0; cExchangeRate = (decimal)1; }
                    cLocalAmount = decimal.Zero;
                    // For currency codes 1 and 2, a row rate of exactly 1 is replaced by the token
                    // rate for that code, and cAgent is a local figure divided back by the row
                    // rate. Example: code 1, row rate 1, token rate 3.6, amounts 1000 + 200 and
                    // agent 120 give 3.6 × 1080 = 3888. Any other code sums the local columns
                    // directly.
                    switch (iCurrency)
                    {
                        case 1:
                            cLocalAmount = ((cExchangeRate == (decimal)1 ? cExchange2 : cExchangeRate) * (cGalvarex_NoCoupons_ForiegnCurrency + cGalvarex_CouponsOnly - cAgent / cExchangeRate));
                            break;
                        case 2:
                            cLocalAmount = ((cExchangeRate == (decimal)1 ? cExchange3 : cExchangeRate) * (cGalvarex_NoCoupons_ForiegnCurrency + cGalvarex_CouponsOnly - cAgent / cExchangeRate));
                            break;
                        default:
                            cLocalAmount = (cGalvarex_NoCoupons + cGalvarex_CouponsOnly - cAgent);
                            break;
                    }
                    cPropertyOwner = System.Convert.ToDecimal(cLocalAmount)
                        * System.Convert.ToDecimal(cPropertyOwnerPercent / 100);
                    parent = doc.CreateElement("cPropertyOwner");
                    text = doc.CreateTextNode(cPropertyOwner.ToString());
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    decimal cLineTarrif = 0;
                    bool bLineTarrifPercent = false;
                    // A positive fixed fee is charged once per room and calendar month. Every
                    // earlier entry for the room is scanned, and a matching month zeroes the fee
                    // for this row. The key holds only the month number, 1 to 12, with no year.
                    // Without a fixed fee, the 100 percent and remainder rules apply as for
                    // reservation lines. At 100 percent the tariff is therefore 0 in this branch.
                    if (cManagementFee > decimal.Zero)
                    {
                        bAvoidCalc = false;
                        int iIndex = aRooms.IndexOf(iRoomId);
                        while (!bAvoidCalc && iIndex > -1)
                        {
                            int iMonth = Convert.ToInt32(aMonths[iIndex]);
                            if (iMonth == dtReservStart.AddMonths(iMonthIndex).Month)
                            {
                                bAvoidCalc = true;
                            }
                            else
                            {
                                iIndex = aRooms.IndexOf(iRoomId, iIndex + 1);
                            }
                        }
                        if (!bAvoidCalc)
                        {
                            aRooms.Add(iRoomId);
                            aMonths.Add(dtReservStart.AddMonths(iMonthIndex).Month);
                        }
                        else
                        {
                            cManagementFee = decimal.Zero;
                        }
                        cLineTarrif = cManagementFee;
                        bLineTarrifPercent = false;
                    }
                    else if (cPropertyOwnerPercent == 100)
                    {
                        cLineTarrif = cManagementFee;
                    }
                    else
                    {
                        cManagementFee = cLocalAmount - cPropertyOwner;
                        cLineTarrif = (decimal)100 - cPropertyOwnerPercent;
                        bLineTarrifPercent = true;
                    }
                    // The fixed value written here is 0 whenever the Galvarex_amount branch
                    // consumed it. Otherwise it is whatever the column loop read, rounded to two
                    // places.
                    parent = doc.CreateElement("cPropertyOwnerFixed");
                    text = doc.CreateTextNode(Math.Round(cPropertyOwnerFixed, 2).ToString());
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("fcPropertyOwnerFixed");
                    text = doc.CreateTextNode(cPropertyOwnerFixed.ToString("N2"));
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("cManagementFee_ForRpt");
                    text = doc.CreateTextNode(Math.Round(cManagementFee, 2).ToString());
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("cLineTarrif");
                    text = doc.CreateTextNode(bLineTarrifPercent ? cLineTarrif.ToString() : cLineTarrif.ToString());
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("fcLineTarrif");
                    text = doc.CreateTextNode(bLineTarrifPercent ? cLineTarrif.ToString() : cLineTarrif.ToString("N2"));
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("bLineTarrifPercent");
                    text = doc.CreateTextNode(bLineTarrifPercent ? "1" : "0");
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("cLocalAmount");
                    text = doc.CreateTextNode(cLocalAmount.ToString());
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("fcLocalAmount");
                    text = doc.CreateTextNode(cLocalAmount.ToString("N2"));
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("fcGalvarex_NoCoupons_ForiegnCurrency");
                    text = doc.CreateTextNode(cGalvarex_NoCoupons_ForiegnCurrency.ToString("N2"));
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("fcGalvarex_CouponsOnly_ForiegnCurrency");
                    text = doc.CreateTextNode(cGalvarex_CouponsOnly.ToString("N2"));
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    // Unlike the reservation section, this value really is the agent amount
                    // divided by the row rate.
                    parent = doc.CreateElement("fcAgent_div_cExchangeRate");
                    text = doc.CreateTextNode((cAgent / cExchangeRate).ToString("N2"));
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    parent = doc.CreateElement("sCountryCurrencySymbol");
                    text = doc.CreateTextNode(_Token.sCurrencySymbol);
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                    bool payedWithAgent = false;
                    payedWithAgent = (cPaid_ByClient + 1 + cPaid_ByClient * Convert.ToDecimal(0.02) >= cLocalAmount); //2%
                    parent = doc.CreateElement("bPaidByClient");
                    text = doc.CreateTextNode(payedWithAgent ? "1" : "0");
                    parent.AppendChild(text);
                    root.AppendChild(parent);
                }
            }
            // Section 3 gives one row per extra, with the same placeholders and filters. The
            // iExtrasList count written here covers every returned row, including rows the date
            // window below then skips.
            sSql = aQueries[3];
            sSql = sSql.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
            sSql = sSql.Replace("@iItemId", iItemId.ToString());
            sSql = sSql.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            sSql = sSql.Replace("@dtEnd", (dtEnd.AddDays(-1)).ToString("yyyy-MM-dd"));
            sSql = sSql.Replace("@iCountryCurrency", _Token.iCountryCurrency.ToString());
            sSql = sSql.Replace("@cExchangeRate_1", _Token.aExchangeRates.GetValue(1).ToString().Replace(",", "."));
            sSql = sSql.Replace("@cExchangeRate_2", _Token.aExchangeRates.GetValue(2).ToString().Replace(",", "."));
            sSql = sSql.Replace("@bByInvoices", "0");
            if (iPropertyOwnerId > 0)
            {
                sSql = sSql.Replace("WHERE", "WHERE J3_POwner.iLeftId = " + iPropertyOwnerId + " and ");
            }
            if (a_iRoomId > 0)
            {
                sSql = sSql.Replace("WHERE", "WHERE R.iRoomId = " + a_iRoomId + " and ");
            }
            ds = mdb.ds(sSql);
            parent = doc.CreateElement("iExtrasList");
            text = doc.CreateTextNode(ds.Tables[0].Rows.Count.ToString());
            parent.AppendChild(text);
            Root_NewDataSet.AppendChild(parent);
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    dr = ds.Tables[0].Rows[i];
                    dtReservStart = System.Convert.ToDateTime(dr["dtValue"]);
                    bPaid = System.Convert.ToBoolean(dr["bPaid"]);
                    // A row is kept when its dtValue is on or after dtStart, or when it is unpaid
                    // and no more than three months earlier. It must also be strictly before
                    // dtEnd. Example: an unpaid extra two months before dtStart is kept, a paid
                    // one is skipped, and one four months before is skipped whether paid or not.
                    if (dtReservStart >= dtStart
                        || (dtReservStart >= dtStart.AddMonths(-3) && !bPaid))
                    {
                        if (dtReservStart < dtEnd)
                        {
                            iMonthIndex = Convert.ToInt16(dr["iMonthIndex"]);
                            int iAddsLineId = System.Convert.ToInt32(dr["iAddsLineId"]);
                            decimal cPaid_ByClient;
                            cPaid_ByClient = 0;
                            // Section 7 is used for rows with a month index of zero or more, and
                            // section 6 for negative indexes. Both take the extras line id and the
                            // month index.
                            sSql2 = iMonthIndex >= 0 ? aQueries[7] : aQueries[6];
                            sSql2 = sSql2.Replace("@iAddsLineId", ds.Tables[0].Rows[i]["iAddsLineId"].ToString());
                            sSql2 = sSql2.Replace("@iMonthIndex", ds.Tables[0].Rows[i]["iMonthIndex"].ToString());
                            try
                            {
                                cPaid_ByClient = Convert.ToDecimal(mdb.ExecuteScaler(sSql2));
                            }
                            catch { }
                            if (cPaid_ByClient > decimal.Zero)
                            {
                                ds.Tables[0].Rows[i]["cPaid_ByClient"] = cPaid_ByClient;
                            }
                            // These columns are converted without a guard and must be present and
                            // non-null. cVat is overwritten here with the row's own rate,
                            // replacing the parameter value.
                            bCoupon = System.Convert.ToBoolean(dr["bCoupon"]);
                            bNoPrice = System.Convert.ToBoolean(dr["bPriceWithNoVat"]);
                            cDiscount = System.Convert.ToDecimal(dr["cDiscount"].ToString().Replace(".", cHalfOne));
                            cAdds = System.Convert.ToDecimal(dr["cAdds"].ToString().Replace(".", cHalfOne));
                            cExchangeRate = System.Convert.ToDecimal(dr["cExchangeRate"].ToString().Replace(".", cHalfOne));
                            cVat = System.Convert.ToDecimal(dr["cVat"].ToString().Replace(".", cHalfOne));
                            cPropertyOwnerPercent = System.Convert.ToDecimal(dr["cPropertyOwnerPercent"].ToString().Replace(".", cHalfOne));
                            root = doc.CreateElement("ExtrasList");
                            Root_NewDataSet.AppendChild(root);

                            // Four owner amounts are computed from the same net price. The first
                            // is foreign with VAT, the second foreign without VAT, the third local
                            // with VAT and the fourth local without VAT. Coupon lines are 0
                            // throughout. bPriceWithNoVat means the stored price excludes VAT, so
                            // the with-VAT forms multiply by (1 + VAT / 100) and the without-VAT
                            // forms divide only when the price includes VAT. Example: 200 less 10
                            // percent is 180, with VAT 17 that is 210.6, and 60 percent of it is
                            // 126.36.
                            if (bCoupon)
                            {
                                cExtras = 0;
                            }
                            else
                            {
                                cExtras = cAdds - cAdds * cDiscount / 100;
                                if (bNoPrice)
                                {
                                    cExtras = cExtras * (System.Convert.ToDecimal(1) + cVat / System.Convert.ToDecimal(100));
                                }
                            }
                            cExtras = cExtras * cPropertyOwnerPercent / 100;

                            parent = doc.CreateElement("cExtras_ForiegnCurrency_PropertyOwner");
                            text = doc.CreateTextNode(cExtras.ToString());
                            parent.AppendChild(text);
                            root.AppendChild(parent);
                            sData = cExtras.ToString("N2");
                            parent = doc.CreateElement("fcExtras_ForiegnCurrency_PropertyOwner");
                            text = doc.CreateTextNode(sData);
                            parent.AppendChild(text);
                            root.AppendChild(parent);


                            if (bCoupon)
                            {
                                cExtras = 0;
                            }
                            else
                            {
                                cExtras = cAdds - cAdds * cDiscount / 100;
                                if (!bNoPrice)
                                {
                                    cExtras = cExtras / (System.Convert.ToDecimal(1) + cVat / System.Convert.ToDecimal(100));
                                }
                            }
                            cExtras = cExtras * cPropertyOwnerPercent / 100;

                            parent = doc.CreateElement("cExtras_ForiegnCurrency_PropertyOwner_NoVat");
                            text = doc.CreateTextNode(cExtras.ToString());
                            parent.AppendChild(text);
                            root.AppendChild(parent);
                            sData = cExtras.ToString("N2");
                            parent = doc.CreateElement("fcExtras_ForiegnCurrency_PropertyOwner_NoVat");
                            text = doc.CreateTextNode(sData);
                            parent.AppendChild(text);
                            root.AppendChild(parent);




                            if (bCoupon)
                            {
                                cExtras = 0;
                            }
                            else
                            {
                                cExtras = cAdds - cAdds * cDiscount / 100;
                                if (bNoPrice)
                                {
                                    cExtras = cExtras * (System.Convert.ToDecimal(1) + cVat / System.Convert.ToDecimal(100));
                                }
                            }
                            // The local form with VAT, continuing the example: 210.6 × 3.6 =
                            // 758.16, and 60 percent of that is 454.896. Despite its name, the
                            // saved variable holds this converted value and is the amount the paid
                            // test compares against.
                            cExtras = cExtras * cExchangeRate;
                            cExtras = cExtras * cPropertyOwnerPercent / 100;
                            var cExtras_NoExchangeRatePropertyOwner = cExtras;
                            parent = doc.CreateElement("cExtras_PropertyOwner");
                            text = doc.CreateTextNode(cExtras.ToString());
                            parent.AppendChild(text);
                            root.AppendChild(parent);
                            sData = cExtras.ToString("N2");
                            parent = doc.CreateElement("fcExtras_PropertyOwner");
                            text = doc.CreateTextNode(sData);
                            parent.AppendChild(text);
                            root.AppendChild(parent);


                            if (bCoupon)
                            {
                                cExtras = 0;
                            }
                            else
                            {
                                cExtras = cAdds - cAdds * cDiscount / 100;
                                if (!bNoPrice)
                                {
                                    cExtras = cExtras / (System.Convert.ToDecimal(1) + cVat / System.Convert.ToDecimal(100));
                                }
                            }
                            cExtras = cExtras * cExchangeRate;
                            cExtras = cExtras * cPropertyOwnerPercent / 100;
                            sData = cExtras.ToString("N2");
                            parent = doc.CreateElement("cExtras_PropertyOwner_NoVat");
                            text = doc.CreateTextNode(cExtras.ToString());
                            parent.AppendChild(text);
                            root.AppendChild(parent);
                            parent = doc.CreateElement("fcExtras_PropertyOwner_NoVat");
                            text = doc.CreateTextNode(sData);
                            parent.AppendChild(text);
                            root.AppendChild(parent);

                            // The index element comes after the computed amounts and continues the
                            // numbering from the extras list section. The counter advances only
                            // for rows that pass the date window.
                            parent = doc.CreateElement("iLineIndex");
                            text = doc.CreateTextNode((iHPLineIndex++).ToString());
                            parent.AppendChild(text);
                            root.AppendChild(parent);
                            // A null iPaid_InvoiceInternalKey leaves the key at 0. Date and
                            // decimal columns that do not convert are written as empty text.
                            int iInvoiceInternalKey = 0;
                            for (int k = 0; k < ds.Tables[0].Columns.Count; k++)
                            {
                                if (ds.Tables[0].Columns[k].ColumnName == "iPaid_InvoiceInternalKey")
                                {
                                    try
                                    {
                                        if (!ds.Tables[0].Rows[i].IsNull(k))
                                            iInvoiceInternalKey = Convert.ToInt32(ds.Tables[0].Rows[i][k]);
                                    }
                                    catch { }
                                }
                                if (ds.Tables[0].Columns[k].DataType == typeof(DateTime))
                                {
                                    try
                                    {
                                        dtCell = Convert.ToDateTime(ds.Tables[0].Rows[i][k].ToString());
                                        sData = dtCell.ToShortDateString();
                                    }
                                    catch
                                    {
                                        sData = "";
                                    }
                                }
                                else if (ds.Tables[0].Columns[k].DataType == typeof(decimal))
                                {
                                    try
                                    {
                                        cAmount = Convert.ToDecimal(ds.Tables[0].Rows[i][k].ToString());
                                        sData = cAmount.ToString();
                                    }
                                    catch
                                    {
                                        sData = "";
                                    }
                                }
                                else
                                {
                                    sData = ds.Tables[0].Rows[i][k].ToString();
                                }
                                parent = doc.CreateElement(ds.Tables[0].Columns[k].ColumnName);
                                text = doc.CreateTextNode(sData);
                                parent.AppendChild(text);
                                root.AppendChild(parent);
                            }
                            // The amount test is tried first. If it fails, a positive key or -1
                            // still marks the extra as paid. bForcePaidByClient is "1" only when
                            // the key alone decided it.
                            cPropertyOwner = cExtras_NoExchangeRatePropertyOwner;
                            bool payedWithAgent = false;
                            payedWithAgent = (cPaid_ByClient + 1 + cPaid_ByClient * Convert.ToDecimal(0.02) >= cPropertyOwner); //2%
                            bool payedWithAgent2 = false;
                            if (!payedWithAgent)
                            {
                                payedWithAgent2 = iInvoiceInternalKey > 0 || iInvoiceInternalKey == -1;
                                //printed payment but not yet paid, paid with iInvoiceInternalKey = -1
                            }
                            parent = doc.CreateElement("bPaidByClient");
                            text = doc.CreateTextNode(payedWithAgent || payedWithAgent2 ? "1" : "0");
                            parent.AppendChild(text);
                            root.AppendChild(parent);
                            parent = doc.CreateElement("bForcePaidByClient");
                            text = doc.CreateTextNode(payedWithAgent2 ? "1" : "0");
                            parent.AppendChild(text);
                            root.AppendChild(parent);
                        }
                    }
                }
            }
            // Expenses come from the first section of a separate query set, with a single sub-item
            // value and an index of -1. Unlike the income sections, dtEnd is passed unchanged. The
            // extra condition limiting rows to sub-items with no parent line is inserted at every
            // "WHERE" before the owner and room filters, so those filters end up ahead of it.
            sSql = mdb.SQLQuery("RptExpensesGroupByRoom");
            aQueries = sSql.Split('~');
            sSql = aQueries[0];
            sSql = sSql.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
            sSql = sSql.Replace("@iItemId", iItemId.ToString());
            sSql = sSql.Replace("@iSubItemId", "0");
            sSql = sSql.Replace("@iHPIndex", (-1).ToString());
            sSql = sSql.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            sSql = sSql.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));
            sSql = sSql.Replace("WHERE", "WHERE E.iSubItemId > 0 and E.iParentLineId = 0 and ");
            if (iPropertyOwnerId > 0)
            {
                sSql = sSql.Replace("WHERE", "WHERE J3_POwner.iLeftId = " + iPropertyOwnerId + " and ");
            }
            if (a_iRoomId > 0)
            {
                sSql = sSql.Replace("WHERE", "WHERE E.iRoomId = " + a_iRoomId + " and ");
            }
            ds = mdb.ds(sSql);
            // The same date window as for extras applies. iLineIndex uses the query row position,
            // so rows skipped by the window leave gaps in the numbering. Date and decimal columns
            // that do not convert are written as empty text.
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    dr = ds.Tables[0].Rows[i];
                    dtReservStart = System.Convert.ToDateTime(dr["dtValue"]);
                    bPaid = System.Convert.ToBoolean(dr["bPaid"]);
                    if (dtReservStart >= dtStart
                        || (dtReservStart >= dtStart.AddMonths(-3) && !bPaid))
                    {
                        if (dtReservStart < dtEnd)
                        {
                            root = doc.CreateElement("TableExpenses");
                            Root_NewDataSet.AppendChild(root);
                            parent = doc.CreateElement("iLineIndex");
                            text = doc.CreateTextNode(i.ToString());
                            parent.AppendChild(text);
                            root.AppendChild(parent);
                            for (int k = 0; k < ds.Tables[0].Columns.Count; k++)
                            {
                                if (ds.Tables[0].Columns[k].DataType == typeof(DateTime))
                                {
                                    try
                                    {
                                        dtCell = Convert.ToDateTime(ds.Tables[0].Rows[i][k].ToString());
                                        sData = dtCell.ToShortDateString();
                                    }
                                    catch
                                    {
                                        sData = "";
                                    }
                                }
                                else if (ds.Tables[0].Columns[k].DataType == typeof(decimal))
                                {
                                    try
                                    {
                                        cAmount = Convert.ToDecimal(ds.Tables[0].Rows[i][k].ToString());
                                        sData = cAmount.ToString();
                                    }
                                    catch
                                    {
                                        sData = "";
                                    }
                                }
                                else
                                {
                                    sData = ds.Tables[0].Rows[i][k].ToString();
                                }
                                parent = doc.CreateElement(ds.Tables[0].Columns[k].ColumnName);
                                text = doc.CreateTextNode(sData);
                                parent.AppendChild(text);
                                root.AppendChild(parent);
                            }
                        }
                    }
                }
            }
            //RoomMaintenance
            sSql = mdb.SQLQuery("RoomMaintenance");
            aQueries = sSql.Split('~');
            sSql = aQueries[4];
            sSql = sSql.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
            sSql = sSql.Replace("@iItemId", iItemId.ToString());
            sSql = sSql.Replace("@iSubItemId", "0");
            sSql = sSql.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            sSql = sSql.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));
            if (iPropertyOwnerId > 0)
            {
                sSql = sSql.Replace("WHERE", "WHERE J3_POwner.iLeftId = " + iPropertyOwnerId + " and ");
            }
            if (a_iRoomId > 0)
            {
                sSql = sSql.Replace("WHERE", "WHERE RN.iRoomId = " + a_iRoomId + " and ");
            }
            ds = mdb.ds(sSql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    dr = ds.Tables[0].Rows[i];
                    dtReservStart = System.Convert.ToDateTime(dr["dtValue"]);
                    bPaid = System.Convert.ToBoolean(dr["bPaid"]);
                    if (dtReservStart >= dtStart
                        || (dtReservStart >= dtStart.AddMonths(-3) && !bPaid))
                    {
                        if (dtReservStart < dtEnd)
                        {
                            root = doc.CreateElement("RoomMaintenance");
                            Root_NewDataSet.AppendChild(root);
                            parent = doc.CreateElement("iLineIndex");
                            text = doc.CreateTextNode(i.ToString());
                            parent.AppendChild(text);
                            root.AppendChild(parent);
                            for (int k = 0; k < ds.Tables[0].Columns.Count; k++)
                            {
                                if (ds.Tables[0].Columns[k].DataType == typeof(DateTime))
                                {
                                    try
                                    {
                                        dtCell = Convert.ToDateTime(ds.Tables[0].Rows[i][k].ToString());
                                        sData = dtCell.ToShortDateString();
                                    }
                                    catch
                                    {
                                        sData = "";
                                    }
                                }
                                else
                                {
                                    sData = ds.Tables[0].Rows[i][k].ToString();
                                }
                                parent = doc.CreateElement(ds.Tables[0].Columns[k].ColumnName);
                                text = doc.CreateTextNode(sData);
                                parent.AppendChild(text);
                                root.AppendChild(parent);
                            }
                        }
                    }
                }
            }
            // OuterXml includes the declaration, followed by every element in the order the
            // sections appended them.
            return doc.OuterXml;
        }
    }
}
