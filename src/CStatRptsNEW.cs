/*
 * Builds the data for a property-owner income report as one XML string under a root element named
 * NewDataSet. It starts with header elements, then fills Table and ExtrasList elements in one of
 * two modes. The non-monthly mode copies query columns almost as they come. The monthly mode also
 * works out, per row, the owner's share, a management fee counted once per room value and month, a
 * report period, an amount in local currency and paid flags. Both modes then append TableExpenses
 * and RoomMaintenance elements. Every query is a segment of a stored query text split on '~', with
 * its @ placeholders filled by plain string replacement.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using EZCommon;
using EZdb;
using EZMisc;
using EZResMgr;
using EZBrain;
using System.Xml;
using System.Xml.Serialization;
using System.Data.Common;
using MidaLia.MyClasses;
using EZInvoice;

namespace MidaLia
{
    public static partial class CStatRpts
    {
        public static String xmlIncome_Detailed_PropertyOwner(CInfoToken _Token, bool bHeadOffice, CMdb mdb, bool bMonthly, short iItemId, string sRptName, DateTime dtStart, DateTime dtEnd, eLang_t eLang, int iPropertyOwnerId)
        {
            String sSQL;
            String[] asSQLs; DataSet ds; String sJ0_Field, sJ1_Field;

            // Set only when the stored parameter text equals "True", which is bool.ToString(). If
            // reading the parameter throws, it stays false and the reported amounts keep their
            // VAT-inclusive columns.
            bool bRptsWithNoVat = false;
            {
                try
                { bRptsWithNoVat = mdb.GetParam("bRptsWithNoVat") == true.ToString(); }
                catch { }
            }

            // PriceNight is reused to hold the cPropertyOwnerPercent value of a row, not a nightly
            // price. Amount holds cLina_NoCoupons.
            Decimal PriceNight, Amount, rManagementFee, cPropertyOwnerIncome;
            PriceNight = Amount = rManagementFee = cPropertyOwnerIncome = 0;
            DateTime dtTmpStart, dtTmpEnd;
            Int16 iMonthIndex = 0;

            DateTime dtBlockedFrom;
            DataRow dr; bool bPaid;

            // 7 / 2 is 3.5, and "N2" formats it as "3.50" or "3,50" depending on the current
            // culture. Substring(1, 1) takes the second character, so FigureSeperator ends up as
            // the current culture's decimal separator, for example "." or ",".
            Decimal rThousand = (Decimal)7 / (Decimal)2; String FigureSeperator = rThousand.ToString("N2").Substring(1, 1);
            bool bCoordinatePayments = mdb.GetParam(_Token.iItemId, "MnthlyPay_CoordinatePayments") == "1";
            MyClasses.eFixedField_t eFixedFieldLina = MyClasses.eFixedField_t.PropOwner_Amount;
            if (mdb.GetParam(_Token.iItemId, "iPropMng_FixedAmountType") == "1") eFixedFieldLina = MyClasses.eFixedField_t.Lina_amount;

            XmlDocument xDoc = new XmlDocument();
            XmlDeclaration xDec = xDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement xms, xRoot = null; XmlText xText;
            XmlElement xNewDataSet = xDoc.CreateElement("NewDataSet");
            // At this point the document has no element yet, so DocumentElement is null.
            // InsertBefore with a null reference node appends, which puts the declaration first.
            // NewDataSet is appended after it on the next line.
            xDoc.InsertBefore(xDec, xDoc.DocumentElement);
            xDoc.AppendChild(xNewDataSet);

            #region -- oMain --
            // Header values sit directly under NewDataSet, before any row element, so a consumer
            // can read them without walking the row lists.
            xms = xDoc.CreateElement("sRptName");
            xText = xDoc.CreateTextNode(sRptName);
            xms.AppendChild(xText);
            xNewDataSet.AppendChild(xms);

            xms = xDoc.CreateElement("dtNow");
            // Writes the time first and then the date, each in the current culture's short format.
            xText = xDoc.CreateTextNode(dt.Now().ToShortTimeString() + " " + dt.Now().ToShortDateString());
            xms.AppendChild(xText);
            xNewDataSet.AppendChild(xms);

            xms = xDoc.CreateElement("iLang");
            // The language is written as the integer value of the enum, not as its name.
            xText = xDoc.CreateTextNode(((Int32)eLang).ToString());
            xms.AppendChild(xText);
            xNewDataSet.AppendChild(xms);

            xms = xDoc.CreateElement("bHeadOffice");
            xText = xDoc.CreateTextNode(bHeadOffice ? "1" : "0");
            xms.AppendChild(xText);
            xNewDataSet.AppendChild(xms);

            xms = xDoc.CreateElement("cExchangeRate_1");
            // Slots 1 and 2 of aExchangeRates are written as decimals here. The SQL placeholders
            // further down use the same slots.
            xText = xDoc.CreateTextNode(Convert.ToDecimal(_Token.aExchangeRates.GetValue(1)).ToString());   // cExchangeRate_1
            xms.AppendChild(xText);
            xNewDataSet.AppendChild(xms);

            xms = xDoc.CreateElement("cExchangeRate_2");
            xText = xDoc.CreateTextNode(Convert.ToDecimal(_Token.aExchangeRates.GetValue(2)).ToString());   // cExchangeRate_2
            xms.AppendChild(xText);
            xNewDataSet.AppendChild(xms);

            xms = xDoc.CreateElement("sdtKey");
            // Two-digit year, month and day of the period start, so a start on the 5th of March in
            // a year ending in 24 gives "240305".
            xText = xDoc.CreateTextNode(dtStart.ToString("yyMMdd"));
            xms.AppendChild(xText);
            xNewDataSet.AppendChild(xms);
            #endregion

            if (!bMonthly)
            {
                // Both calls run before the query text is read. They receive the same token, item
                // and period that the query below uses.
                UpdOrdes_CalcColumns(_Token, bHeadOffice, mdb, iItemId);
                EZResMgr.CData.Fill_tmpIncomeDetailed(_Token, bHeadOffice, mdb, iItemId, dtStart, dtEnd, RptIncomeDetailed_ByWhat_e.PropMng_MonthlyPayments);
                sSQL = mdb.SQLQuery("Income_Detailed");
                // The stored query text holds several statements separated by '~', and each is
                // picked by its fixed position. Segment 15 serves the non-monthly rows and segment
                // 20 its extras.
                asSQLs = sSQL.Split(Convert.ToChar("~"));
                sSQL = asSQLs[15];
                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                // The period end is exclusive, so the query gets the day before it. An end on the
                // first of a month becomes the last day of the previous month.
                sSQL = sSQL.Replace("@dtEnd", dtEnd.AddDays(-1).ToString("yyyy-MM-dd"));
                sSQL = sSQL.Replace("@iCountryCurrency", _Token.iCountryCurrency.ToString());
                // Any comma in the rate text becomes a dot, so a rate written as "3,5" under a
                // comma culture reaches the SQL as the literal 3.5.
                sSQL = sSQL.Replace("@cExchangeRate_1", _Token.aExchangeRates.GetValue(1).ToString().Replace(",", "."));
                sSQL = sSQL.Replace("@cExchangeRate_2", _Token.aExchangeRates.GetValue(2).ToString().Replace(",", "."));

                // String.Replace rewrites every "WHERE" in the statement, so each WHERE clause the
                // text contains gets the iSubItemId > 0 condition.
                sSQL = sSQL.Replace("WHERE", "WHERE T.iSubItemId > 0 and ");

                if (bRptsWithNoVat)
                {
                    sSQL = sSQL.Replace("T.cLina_NoCoupons_ForiegnCurrency", "T.TEMPO");
                    sSQL = sSQL.Replace("T.cLina_NoCoupons", "T.cLina_NoCoupons_NoVat");
                    sSQL = sSQL.Replace("T.cExtras_NoCoupons", "T.cExtras_NoCoupons_NoVat");
                    sSQL = sSQL.Replace("T.cLina_CouponsOnly", "T.cLina_CouponsOnly_NoVat");
                    sSQL = sSQL.Replace("T.cExtras_CouponsOnly", "T.cExtras_CouponsOnly_NoVat");
                    sSQL = sSQL.Replace("T.cExtras_PropertyOwner", "T.cExtras_PropertyOwner_NoVat");
                    sSQL = sSQL.Replace("T.TEMPO", "T.cLina_NoCoupons_ForiegnCurrency");
                    sSQL = sSQL.Replace("T.cLina_NoCoupons_ForiegnCurrency", "T.cLina_NoCoupons_ForiegnCurrency_NoVat");
                }


                ds = mdb.ds(sSQL);

                ds.Tables[0].Columns.Add("sClientName", typeof(string));
                ds.Tables[0].Columns.Add("sAgentName", typeof(string));

                int iClientId2 = 0;

                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int iReservationLines = 0; iReservationLines < ds.Tables[0].Rows.Count; iReservationLines++)
                    {
                        // The client name is looked up under the parent item of iItemId, using the
                        // row's iClientId.
                        ds.Tables[0].Rows[iReservationLines]["sClientName"] = mdb.sClientName(_Token.GetItem(iItemId).iParentItemId, Convert.ToInt32(ds.Tables[0].Rows[iReservationLines]["iClientId"]));
                        // The agent's own client id comes from the Agents table. Only a result
                        // above zero gets a name; otherwise sAgentName stays DBNull, and that is
                        // written as empty text.
                        sSQL = string.Format("select iClientId from Agents where iItemId = {0} and iAgentId = {1}", _Token.GetItem(iItemId).iParentItemId, Convert.ToInt32(ds.Tables[0].Rows[iReservationLines]["iAgentId"]));
                        iClientId2 = mdb.ExecuteIntScalar(sSQL);
                        if (iClientId2 > 0)
                            ds.Tables[0].Rows[iReservationLines]["sAgentName"] = mdb.sClientName(_Token.GetItem(iItemId).iParentItemId, iClientId2);

                        // Each reservation row becomes one Table element whose first child is its
                        // zero-based position in the result.
                        xRoot = xDoc.CreateElement("Table");
                        xNewDataSet.AppendChild(xRoot);

                        xms = xDoc.CreateElement("iLineIndex");
                        xText = xDoc.CreateTextNode(iReservationLines.ToString());
                        xms.AppendChild(xText);
                        xRoot.AppendChild(xms);

                        for (int iColumnIndex = 0; iColumnIndex < ds.Tables[0].Columns.Count; iColumnIndex++)
                        {
                            // A date column produces an extra element named "i" plus the column
                            // name. It holds whole days since the fixed base date in the code, so
                            // a date 30 days after that base is written as 30. The plain column
                            // element still follows below.
                            if (ds.Tables[0].Columns[iColumnIndex].DataType == typeof(DateTime))
                            {
                                xms = xDoc.CreateElement("i" + ds.Tables[0].Columns[iColumnIndex].ColumnName);
                                TimeSpan ts = Convert.ToDateTime(ds.Tables[0].Rows[iReservationLines][iColumnIndex]) - Convert.ToDateTime("2001-01-01");
                                xText = xDoc.CreateTextNode(ts.Days.ToString());   // iJ0_Field Id
                                xms.AppendChild(xText);
                                xRoot.AppendChild(xms);
                            }

                            xms = xDoc.CreateElement(ds.Tables[0].Columns[iColumnIndex].ColumnName);
                            if (ds.Tables[0].Columns[iColumnIndex].DataType == typeof(decimal))  // convert decimal values to have a string seperator, not a decimal seperator!
                            {
                                Decimal DummyDecimal = Convert.ToDecimal(ds.Tables[0].Rows[iReservationLines][iColumnIndex].ToString());
                                // Decimal text has any "." swapped for the culture's decimal
                                // separator, so the number reads the same way under the current
                                // culture.
                                xText = xDoc.CreateTextNode(ds.Tables[0].Rows[iReservationLines][iColumnIndex].ToString().Replace(".", FigureSeperator));   // sJ0_Field Value
                            }
                            else
                                xText = xDoc.CreateTextNode(ds.Tables[0].Rows[iReservationLines][iColumnIndex].ToString());   // sJ0_Field Value

                            xms.AppendChild(xText);
                            xRoot.AppendChild(xms);
                        }
                    }

                }
                #region -- oExtrasList --
                // The extras rows for the non-monthly path come from segment 20 and are filled
                // with the same period and currency values as the rows above.
                sSQL = asSQLs[20];
                sSQL = sSQL.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
                sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                sSQL = sSQL.Replace("@dtEnd", dtEnd.AddDays(-1).ToString("yyyy-MM-dd"));
                sSQL = sSQL.Replace("@iCountryCurrency", _Token.iCountryCurrency.ToString());
                sSQL = sSQL.Replace("@cExchangeRate_1", _Token.aExchangeRates.GetValue(1).ToString().Replace(",", "."));
                sSQL = sSQL.Replace("@cExchangeRate_2", _Token.aExchangeRates.GetValue(2).ToString().Replace(",", "."));
                ds = mdb.ds(sSQL);

                // The count of all extras rows returned is written before the rows themselves.
                xms = xDoc.CreateElement("iExtrasList");
                xText = xDoc.CreateTextNode(ds.Tables[0].Rows.Count.ToString());
                xms.AppendChild(xText);
                xNewDataSet.AppendChild(xms);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int iExtrasListLines = 0; iExtrasListLines < ds.Tables[0].Rows.Count; iExtrasListLines++)
                    {
                        // In this path every extras row is written with every column, with no date
                        // filter.
                        xRoot = xDoc.CreateElement("ExtrasList");
                        xNewDataSet.AppendChild(xRoot);

                        xms = xDoc.CreateElement("iLineIndex");
                        xText = xDoc.CreateTextNode(iExtrasListLines.ToString());
                        xms.AppendChild(xText);
                        xRoot.AppendChild(xms);

                        for (int iColumnIndex = 0; iColumnIndex < ds.Tables[0].Columns.Count; iColumnIndex++)
                        {
                            xms = xDoc.CreateElement(ds.Tables[0].Columns[iColumnIndex].ColumnName);
                            if (ds.Tables[0].Columns[iColumnIndex].DataType == typeof(decimal))  // convert decimal values to have a string seperator, not a decimal seperator!
                                xText = xDoc.CreateTextNode(ds.Tables[0].Rows[iExtrasListLines][iColumnIndex].ToString().Replace(".", FigureSeperator));   // sJ0_Field Value
                            else
                                xText = xDoc.CreateTextNode(ds.Tables[0].Rows[iExtrasListLines][iColumnIndex].ToString());   // sJ0_Field Value

                            xms.AppendChild(xText);
                            xRoot.AppendChild(xms);
                        }
                    }

                }
                #endregion
            }
            else
            {
                {
                    sSQL = mdb.SQLQuery("Income_Detailed");
                    asSQLs = sSQL.Split(Convert.ToChar("~"));

                    // The monthly rows come from segment 21. @bByInvoices is always "0" in this
                    // method.
                    sSQL = asSQLs[21];
                    sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                    sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                    sSQL = sSQL.Replace("@dtEnd", dtEnd.AddDays(-1).ToString("yyyy-MM-dd"));
                    sSQL = sSQL.Replace("@iCountryCurrency", _Token.iCountryCurrency.ToString());
                    sSQL = sSQL.Replace("@cExchangeRate_1", _Token.aExchangeRates.GetValue(1).ToString().Replace(",", "."));
                    sSQL = sSQL.Replace("@cExchangeRate_2", _Token.aExchangeRates.GetValue(2).ToString().Replace(",", "."));
                    sSQL = sSQL.Replace("@bByInvoices", "0".ToString());
                    sSQL = sSQL.Replace("@eFixedFieldLina", eFixedFieldLina == MyClasses.eFixedField_t.Lina_amount ? "1" : "0");


                    bool bAnnual = dtStart.AddYears(1) == dtEnd;
                    sSQL = sSQL.Replace("@bAnnual", bAnnual ? "1" : "0");

                    if (iPropertyOwnerId > 0)
                    {
                        // The owner condition is put in front of the existing conditions of every
                        // WHERE in the statement. The statement has to contain J3_POwner for the
                        // filter to be valid.
                        sSQL = sSQL.Replace("WHERE", "WHERE J3_POwner.iLeftId = " + iPropertyOwnerId.ToString() + " and ");
                    }

                    ds = mdb.ds(sSQL);

                    Int16 iMMonth;
                    // These two parallel lists record which pairs of iRoomId value and calendar
                    // month have already been charged a management fee. Entry n of one list goes
                    // with entry n of the other.
                    ArrayList sPropLineIds = new ArrayList();
                    ArrayList sMMonthIds = new ArrayList();

                    Int16 iCurrency; Decimal cExchangeRate_1, cExchangeRate_2, cLina_NoCoupons_ForiegnCurrency, cLina_CouponsOnly, cAgentComm, cExchangeRate;
                    bool bPriceWithNoVat, bCoupon;
                    Decimal cDiscount, cAdds, cVat;

                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int iReservationLines = 0; iReservationLines < ds.Tables[0].Rows.Count; iReservationLines++)
                        {
                            // Per-row values are reset first, so a column missing from this row
                            // cannot carry over the previous row's amount, percent, dates or fee.
                            iMonthIndex = -1; iMMonth = 0; rManagementFee = 0;
                            Amount = PriceNight = 0; dtTmpStart = dtTmpEnd = Convert.ToDateTime("2001-01-01");
                            xRoot = xDoc.CreateElement("Table");
                            xNewDataSet.AppendChild(xRoot);

                            xms = xDoc.CreateElement("iLineIndex");
                            xText = xDoc.CreateTextNode(iReservationLines.ToString());
                            xms.AppendChild(xText);
                            xRoot.AppendChild(xms);

                            Decimal cPaid;
                            // Segment 25 returns the amount paid for this reservation line and
                            // month index. It is filled fresh for each row from the untouched
                            // segment.
                            string __sSQL = asSQLs[25];
                            __sSQL = __sSQL.Replace("@bByInvoices", "0".ToString());
                            __sSQL = __sSQL.Replace("@iInvoiceItemId", _Token.iInvoiceItemId.ToString());
                            __sSQL = __sSQL.Replace("@iCountryCurrency", _Token.iCountryCurrency.ToString());
                            __sSQL = __sSQL.Replace("@iReservationsLineId", ds.Tables[0].Rows[iReservationLines]["iReservationLineId"].ToString());
                            __sSQL = __sSQL.Replace("@iMonthIndex", ds.Tables[0].Rows[iReservationLines]["iMonthIndex"].ToString());

                            cPaid = 0;

                            // If the result cannot be converted to a decimal, for example a
                            // DBNull, the exception is swallowed and cPaid stays 0.
                            try
                            { cPaid = Convert.ToDecimal(mdb.ExecuteScaler(__sSQL)); }
                            catch { }
                            // The paid amount is stored into the row before the column loop below,
                            // so the cPaid_ByClient element written by that loop shows it. A zero
                            // result leaves the query's own value in place.
                            if (cPaid > 0)
                                ds.Tables[0].Rows[iReservationLines]["cPaid_ByClient"] = cPaid;

                            // One pass over the columns does two jobs: the switch captures the
                            // values needed for the calculations after the loop, and every column
                            // is also written out as an element.
                            for (int iColumnIndex = 0; iColumnIndex < ds.Tables[0].Columns.Count; iColumnIndex++)
                            {
                                switch (ds.Tables[0].Columns[iColumnIndex].ColumnName)
                                {
                                    case "cLina_NoCoupons":
                                        try
                                        {
                                            // Any "." in the text is swapped for the culture's
                                            // separator before Convert.ToDecimal parses it with
                                            // the current culture. A parse failure leaves Amount
                                            // at 0.
                                            sJ0_Field = ds.Tables[0].Rows[iReservationLines][iColumnIndex].ToString();
                                            if (FigureSeperator != ".")
                                                sJ0_Field = sJ0_Field.Replace(".", FigureSeperator);
                                            Amount = Convert.ToDecimal(sJ0_Field);
                                        }
                                        catch { }
                                        break;

                                    case "cPropertyOwnerPercent":
                                        try
                                        {
                                            sJ0_Field = ds.Tables[0].Rows[iReservationLines][iColumnIndex].ToString();
                                            if (FigureSeperator != ".")
                                                sJ0_Field = sJ0_Field.Replace(".", FigureSeperator);
                                            // The row's percentage is kept in PriceNight, for
                                            // example 30 for a 30 percent owner share.
                                            PriceNight = Convert.ToDecimal(sJ0_Field);
                                        }
                                        catch { }
                                        break;

                                    case "cManagementFee":
                                        try
                                        {
                                            sJ0_Field = ds.Tables[0].Rows[iReservationLines][iColumnIndex].ToString();
                                            if (FigureSeperator != ".")
                                                sJ0_Field = sJ0_Field.Replace(".", FigureSeperator);
                                            rManagementFee = Convert.ToDecimal(sJ0_Field);
                                        }
                                        catch { }
                                        break;

                                    case "dtStart":
                                        try
                                        { dtTmpStart = Convert.ToDateTime(ds.Tables[0].Rows[iReservationLines][iColumnIndex].ToString()); }
                                        catch { }
                                        break;

                                    case "dtEnd":
                                        try
                                        { dtTmpEnd = Convert.ToDateTime(ds.Tables[0].Rows[iReservationLines][iColumnIndex].ToString()); }
                                        catch { }
                                        break;

                                    case "iRoomId":
                                        try
                                        { iMMonth = Convert.ToInt16(ds.Tables[0].Rows[iReservationLines][iColumnIndex].ToString()); }
                                        catch { iMMonth = 0; }
                                        break;

                                    case "iMonthIndex":
                                        try
                                        { iMonthIndex = Convert.ToInt16(ds.Tables[0].Rows[iReservationLines][iColumnIndex].ToString()); }
                                        catch { iMonthIndex = 0; }
                                        break;
                                }

                                if (ds.Tables[0].Columns[iColumnIndex].DataType == typeof(DateTime))
                                {
                                    xms = xDoc.CreateElement("i" + ds.Tables[0].Columns[iColumnIndex].ColumnName);
                                    TimeSpan ts = Convert.ToDateTime(ds.Tables[0].Rows[iReservationLines][iColumnIndex]) - Convert.ToDateTime("2001-01-01");
                                    xText = xDoc.CreateTextNode(ts.Days.ToString());   // iJ0_Field Id
                                    xms.AppendChild(xText);
                                    xRoot.AppendChild(xms);
                                }
                                // Date columns are written in the current culture's short date
                                // format, and an unparsable value gives empty text. Every other
                                // type is written with plain ToString.
                                if (ds.Tables[0].Columns[iColumnIndex].DataType == typeof(DateTime))
                                {
                                    try
                                    { sJ0_Field = Convert.ToDateTime(ds.Tables[0].Rows[iReservationLines][iColumnIndex].ToString()).ToShortDateString(); }
                                    catch { sJ0_Field = ""; }
                                }
                                else
                                    sJ0_Field = ds.Tables[0].Rows[iReservationLines][iColumnIndex].ToString();

                                xms = xDoc.CreateElement(ds.Tables[0].Columns[iColumnIndex].ColumnName);
                                xText = xDoc.CreateTextNode(sJ0_Field);   // sJ0_Field Value
                                xms.AppendChild(xText);
                                xRoot.AppendChild(xms);
                            }

                            // The owner's income is the amount times the percentage over 100. For
                            // example, 1000 at 30 percent gives 300.
                            cPropertyOwnerIncome = Convert.ToDecimal(Amount) * Convert.ToDecimal(PriceNight / (Decimal)100);

                            xms = xDoc.CreateElement("cPropertyOwner");  // כמות הכנסה
                            xText = xDoc.CreateTextNode(cPropertyOwnerIncome.ToString());
                            xms.AppendChild(xText);
                            xRoot.AppendChild(xms);

                            // A positive fee is reported only the first time its pair of iRoomId
                            // value and month is seen. Two rows with room value 5 whose months
                            // both land in March give the fee on the first row and 0 on the
                            // second. Only the month number (1 to 12) is compared, not the year.
                            if (rManagementFee > 0)
                            {
                                bool _bFound = false;
                                // ArrayList.IndexOf compares boxed Int16 values with Equals, and
                                // the search restarts just after each earlier hit until the month
                                // matches or no entry is left.
                                int _IndexOf = sPropLineIds.IndexOf(iMMonth);
                                while (!_bFound && _IndexOf > -1)
                                {
                                    if (Convert.ToInt32(sMMonthIds[_IndexOf]) == dtTmpStart.AddMonths(iMonthIndex).Month)
                                    {
                                        _bFound = true;
                                    }
                                    else
                                    {
                                        _IndexOf = sPropLineIds.IndexOf(iMMonth, _IndexOf + 1);
                                    }
                                }

                                if (!_bFound)
                                {
                                    sPropLineIds.Add(iMMonth);
                                    sMMonthIds.Add(dtTmpStart.AddMonths(iMonthIndex).Month);
                                }
                                else
                                    rManagementFee = 0;

                                // This element is written only for rows with a positive fee. A
                                // repeated pair gets the element with the value 0.
                                xms = xDoc.CreateElement("cManagementFee_ForRpt");
                                xText = xDoc.CreateTextNode(rManagementFee.ToString());
                                xms.AppendChild(xText);
                                xRoot.AppendChild(xms);
                            }

                            DateTime dtRptStart, dtRptEnd;
                            if (!bAnnual)
                            {
                                // For a non-annual period, a stay that starts inside the report
                                // period keeps its own start. Otherwise the start moves
                                // iMonthIndex months on, and with coordinated payments it snaps
                                // back to the first day of that month. For example, the 15th plus
                                // AddDays(-15 + 1) gives the 1st.
                                if (dtTmpStart > dtStart)
                                    dtRptStart = dtTmpStart;
                                else
                                {
                                    dtRptStart = dtTmpStart.AddMonths(iMonthIndex);
                                    if (bCoordinatePayments)
                                        dtRptStart = dtRptStart.AddDays(((-1) * dtRptStart.Day) + 1);
                                }

                                // The slice lasts one month. With coordinated payments it is cut
                                // at the period end, and in all cases it is cut at the stay's end
                                // and never starts before the stay's start.
                                dtRptEnd = dtRptStart.AddMonths(1);

                                if (bCoordinatePayments && dtRptEnd > dtEnd)
                                    dtRptEnd = dtEnd;

                                if (dtRptEnd > dtTmpEnd)
                                    dtRptEnd = dtTmpEnd;

                                if (dtRptStart < dtTmpStart)
                                    dtRptStart = dtTmpStart;
                            }
                            else
                            {
                                // For an annual report the slice is always the stay start moved
                                // iMonthIndex months on, one month long, and cut at the stay's
                                // end. The report period does not clamp it.
                                dtRptStart = dtTmpStart.AddMonths(iMonthIndex);

                                dtRptEnd = dtRptStart.AddMonths(1);
                                if (dtRptEnd > dtTmpEnd)
                                    dtRptEnd = dtTmpEnd;
                            }

                            xms = xDoc.CreateElement("dtStart_ForRpt");
                            xText = xDoc.CreateTextNode(dtRptStart.ToShortDateString());
                            xms.AppendChild(xText);
                            xRoot.AppendChild(xms);

                            xms = xDoc.CreateElement("dtEnd_ForRpt");
                            xText = xDoc.CreateTextNode(dtRptEnd.ToShortDateString());
                            xms.AppendChild(xText);
                            xRoot.AppendChild(xms);

                            try
                            {
                                // If any of these values cannot be read or converted, all of them
                                // fall back to zero, with the row rate set to 1. The divisions
                                // below then have a nonzero divisor and the amount works out to 0.
                                iCurrency = Convert.ToInt16(ds.Tables[0].Rows[iReservationLines]["iCurrency"]);
                                cExchangeRate_1 = Convert.ToDecimal(_Token.aExchangeRates.GetValue(1));
                                cExchangeRate_2 = Convert.ToDecimal(_Token.aExchangeRates.GetValue(2));
                                cLina_NoCoupons_ForiegnCurrency = Convert.ToDecimal(ds.Tables[0].Rows[iReservationLines]["cLina_NoCoupons_ForiegnCurrency"]);
                                cLina_CouponsOnly = Convert.ToDecimal(ds.Tables[0].Rows[iReservationLines]["cLina_CouponsOnly"]);
                                cAgentComm = Convert.ToDecimal(ds.Tables[0].Rows[iReservationLines]["cAgent"]);
                                cExchangeRate = Convert.ToDecimal(ds.Tables[0].Rows[iReservationLines]["cExchangeRate"]);
                            }
                            catch
                            {
                                iCurrency = 0;
                                cAgentComm = cLina_CouponsOnly = cLina_NoCoupons_ForiegnCurrency = cExchangeRate_2 = cExchangeRate_1 = 0;
                                cExchangeRate = 1;
                            }

                            Decimal LocalAmount = 0;
                            // For Shekel and USD rows the foreign amount plus coupons, minus the
                            // agent commission divided by the row's rate, is multiplied by rate
                            // slot 1 or slot 2. For example, rate 3.5, 100 foreign, 20 coupons and
                            // an agent commission of 35 at row rate 3.5 give 3.5 × (100 + 20 − 10)
                            // = 385. Any other currency uses Amount plus coupons minus commission
                            // unchanged.
                            switch (iCurrency)
                            {
                                case (Int16)ECurrency.Shekel:
                                    LocalAmount = cExchangeRate_1 * (cLina_NoCoupons_ForiegnCurrency + cLina_CouponsOnly - cAgentComm / cExchangeRate); break;
                                case (Int16)ECurrency.USD:
                                    LocalAmount = cExchangeRate_2 * (cLina_NoCoupons_ForiegnCurrency + cLina_CouponsOnly - cAgentComm / cExchangeRate); break;
                                default:
                                    LocalAmount = Amount + cLina_CouponsOnly - cAgentComm; break;
                            }
                            xms = xDoc.CreateElement("cLocalAmount");
                            xText = xDoc.CreateTextNode(LocalAmount.ToString());
                            xms.AppendChild(xText);
                            xRoot.AppendChild(xms);

                            // The paid check allows a margin of 1 plus 2 percent of the paid
                            // amount. With cPaid 100, the row counts as paid when the local amount
                            // is 103 or less.
                            bool bPaidByClient = cPaid + 1 + cPaid * Convert.ToDecimal(.02d) >= LocalAmount;
                            xms = xDoc.CreateElement("bPaidByClient");
                            xText = xDoc.CreateTextNode(bPaidByClient ? "1" : "0");
                            xms.AppendChild(xText);
                            xRoot.AppendChild(xms);
                        }
                    }

                    #region -- oExtrasList --
                    // The monthly extras come from segment 22, which takes the same annual flag
                    // and owner filter as the rows above.
                    sSQL = asSQLs[22];
                    sSQL = sSQL.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
                    sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                    sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                    sSQL = sSQL.Replace("@dtEnd", dtEnd.AddDays(-1).ToString("yyyy-MM-dd"));
                    sSQL = sSQL.Replace("@iCountryCurrency", _Token.iCountryCurrency.ToString());
                    sSQL = sSQL.Replace("@cExchangeRate_1", _Token.aExchangeRates.GetValue(1).ToString().Replace(",", "."));
                    sSQL = sSQL.Replace("@cExchangeRate_2", _Token.aExchangeRates.GetValue(2).ToString().Replace(",", "."));
                    sSQL = sSQL.Replace("@bByInvoices", "0".ToString());
                    sSQL = sSQL.Replace("@bAnnual", bAnnual ? "1" : "0");

                    if (iPropertyOwnerId > 0)
                    {
                        sSQL = sSQL.Replace("WHERE", "WHERE J3_POwner.iLeftId = " + iPropertyOwnerId.ToString() + " and ");
                    }

                    ds = mdb.ds(sSQL);

                    xms = xDoc.CreateElement("iExtrasList");
                    xText = xDoc.CreateTextNode(ds.Tables[0].Rows.Count.ToString());
                    xms.AppendChild(xText);
                    xNewDataSet.AppendChild(xms);

                    // Segments 23 and 24 are filled once with the shared values and stored back
                    // into the array. Each extras row then only has to replace @iAddsLineId and
                    // @iMonthIndex in a copy, because Replace returns a new string and leaves the
                    // stored text unchanged.
                    sSQL = asSQLs[23];
                    sSQL = sSQL.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
                    sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                    sSQL = sSQL.Replace("@iInvoiceItemId", _Token.GetItem(iItemId).iInvoiceItemId.ToString());
                    sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                    sSQL = sSQL.Replace("@dtEnd", dtEnd.AddDays(-1).ToString("yyyy-MM-dd"));
                    sSQL = sSQL.Replace("@iCountryCurrency", _Token.iCountryCurrency.ToString());
                    sSQL = sSQL.Replace("@cExchangeRate_1", _Token.aExchangeRates.GetValue(1).ToString().Replace(",", "."));
                    sSQL = sSQL.Replace("@cExchangeRate_2", _Token.aExchangeRates.GetValue(2).ToString().Replace(",", "."));
                    sSQL = sSQL.Replace("@bByInvoices", "0".ToString());
                    asSQLs[23] = sSQL;

                    sSQL = asSQLs[24];
                    sSQL = sSQL.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
                    sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                    sSQL = sSQL.Replace("@iInvoiceItemId", _Token.GetItem(iItemId).iInvoiceItemId.ToString());
                    sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                    sSQL = sSQL.Replace("@dtEnd", dtEnd.AddDays(-1).ToString("yyyy-MM-dd"));
                    sSQL = sSQL.Replace("@iCountryCurrency", _Token.iCountryCurrency.ToString());
                    sSQL = sSQL.Replace("@cExchangeRate_1", _Token.aExchangeRates.GetValue(1).ToString().Replace(",", "."));
                    sSQL = sSQL.Replace("@cExchangeRate_2", _Token.aExchangeRates.GetValue(2).ToString().Replace(",", "."));
                    sSQL = sSQL.Replace("@bByInvoices", "0".ToString());
                    asSQLs[24] = sSQL;

                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int iExtrasListLines = 0; iExtrasListLines < ds.Tables[0].Rows.Count; iExtrasListLines++)
                        {
                            dr = ds.Tables[0].Rows[iExtrasListLines];
                            dtBlockedFrom = Convert.ToDateTime(dr["dtValue"]);
                            bPaid = Convert.ToBoolean(dr["bPaid"]);

                            // && binds tighter than ||, so a row passes when it falls on or after
                            // the period start, or when it is unpaid and no more than three months
                            // earlier. Together with the check against dtEnd, this carries unpaid
                            // items from the previous three months into the report.
                            if (dtBlockedFrom >= dtStart || dtBlockedFrom >= dtStart.AddMonths(-3) && !bPaid)
                            {
                                if (dtBlockedFrom < dtEnd)
                                {
                                    iMonthIndex = Convert.ToInt16(dr["iMonthIndex"]);
                                    int iItemLineId = Convert.ToInt32(dr["iAddsLineId"]);

                                    decimal cPaid_ByClient = 0;

                                    // A row with a month index of zero or more uses segment 24. A
                                    // negative month index uses segment 23.
                                    string _sSQL = iMonthIndex >= 0 ? asSQLs[24] : asSQLs[23];

                                    _sSQL = _sSQL.Replace("@iAddsLineId", ds.Tables[0].Rows[iExtrasListLines]["iAddsLineId"].ToString());
                                    _sSQL = _sSQL.Replace("@iMonthIndex", ds.Tables[0].Rows[iExtrasListLines]["iMonthIndex"].ToString());

                                    // If the paid amount cannot be converted, it stays 0 and the
                                    // row keeps the query's own cPaid_ByClient.
                                    try
                                    { cPaid_ByClient = Convert.ToDecimal(mdb.ExecuteScaler(_sSQL)); }
                                    catch { }

                                    if (cPaid_ByClient > 0)
                                        ds.Tables[0].Rows[iExtrasListLines]["cPaid_ByClient"] = cPaid_ByClient;

                                    bCoupon = Convert.ToBoolean(dr["bCoupon"]);
                                    bPriceWithNoVat = Convert.ToBoolean(dr["bPriceWithNoVat"]);
                                    cDiscount = Convert.ToDecimal(dr["cDiscount"].ToString().Replace(".", FigureSeperator));
                                    cAdds = Convert.ToDecimal(dr["cAdds"].ToString().Replace(".", FigureSeperator));
                                    cExchangeRate = Convert.ToDecimal(dr["cExchangeRate"].ToString().Replace(".", FigureSeperator));
                                    cVat = Convert.ToDecimal(dr["cVat"].ToString().Replace(".", FigureSeperator));
                                    PriceNight = Convert.ToDecimal(dr["cPropertyOwnerPercent"].ToString().Replace(".", FigureSeperator));

                                    xRoot = xDoc.CreateElement("ExtrasList");
                                    xNewDataSet.AppendChild(xRoot);

                                    //"המחיר שגובים מהבעלים בהתחשב בהנחה ומע"מ , מהתוספות בשקלים cExtras_ForiegnCurrency_PropertyOwner
                                    Decimal cPropertyOwner;
                                    // Four owner amounts follow: with and without VAT, first in
                                    // the row's currency and then multiplied by the row's exchange
                                    // rate. Coupon rows give 0 in all four. For example, adds of
                                    // 200 with a 10 percent discount give 180; a price entered
                                    // without VAT at 17 percent becomes 210.6, and a 50 percent
                                    // owner share gives 105.3.
                                    if (bCoupon)
                                        cPropertyOwner = 0;
                                    else
                                    {
                                        cPropertyOwner = cAdds - cAdds * cDiscount / 100;
                                        if (bPriceWithNoVat)
                                            cPropertyOwner = cPropertyOwner * (Convert.ToDecimal(1) + (cVat / 100));
                                    }
                                    cPropertyOwner = cPropertyOwner * PriceNight / 100;
                                    xms = xDoc.CreateElement("cExtras_ForiegnCurrency_PropertyOwner");
                                    xText = xDoc.CreateTextNode(cPropertyOwner.ToString());
                                    xms.AppendChild(xText);
                                    xRoot.AppendChild(xms);
                                    // The "N2" variants are rounded to two decimals and include
                                    // the current culture's group separators, while the plain
                                    // elements keep full precision.
                                    sJ1_Field = cPropertyOwner.ToString("N2");
                                    xms = xDoc.CreateElement("fcExtras_ForiegnCurrency_PropertyOwner");
                                    xText = xDoc.CreateTextNode(sJ1_Field);
                                    xms.AppendChild(xText);
                                    xRoot.AppendChild(xms);

                                    if (bCoupon)
                                        cPropertyOwner = 0;
                                    else
                                    {
                                        // The no-VAT figure takes VAT out only when the price was
                                        // entered with VAT. For example, 180 at 17 percent becomes
                                        // about 153.85 before the owner share is applied.
                                        cPropertyOwner = cAdds - cAdds * cDiscount / 100;
                                        if (!bPriceWithNoVat)
                                            cPropertyOwner = cPropertyOwner / (Convert.ToDecimal(1) + (cVat / 100));
                                    }
                                    cPropertyOwner = cPropertyOwner * PriceNight / 100;
                                    xms = xDoc.CreateElement("cExtras_ForiegnCurrency_PropertyOwner_NoVat");
                                    xText = xDoc.CreateTextNode(cPropertyOwner.ToString());
                                    xms.AppendChild(xText);
                                    xRoot.AppendChild(xms);
                                    sJ1_Field = cPropertyOwner.ToString("N2");
                                    xms = xDoc.CreateElement("fcExtras_ForiegnCurrency_PropertyOwner_NoVat");
                                    xText = xDoc.CreateTextNode(sJ1_Field);
                                    xms.AppendChild(xText);
                                    xRoot.AppendChild(xms);

                                    //"המחיר שגובים מהבעלים בהתחשב בהנחה ומע"מ , מהתוספות בשקלים cExtras_PropertyOwner
                                    if (bCoupon)
                                        cPropertyOwner = 0;
                                    else
                                    {
                                        cPropertyOwner = cAdds - cAdds * cDiscount / 100;
                                        if (bPriceWithNoVat)
                                            cPropertyOwner = cPropertyOwner * (Convert.ToDecimal(1) + (cVat / 100));
                                    }
                                    // Multiplying by the row's exchange rate turns the discounted,
                                    // VAT-inclusive figure into local currency before the owner
                                    // share is taken.
                                    cPropertyOwner = cPropertyOwner * cExchangeRate;
                                    cPropertyOwner = cPropertyOwner * PriceNight / 100;
                                    Decimal cExtras_PropertyOwner_ForCompare = cPropertyOwner;

                                    xms = xDoc.CreateElement("cExtras_PropertyOwner");
                                    xText = xDoc.CreateTextNode(cPropertyOwner.ToString());
                                    xms.AppendChild(xText);
                                    xRoot.AppendChild(xms);
                                    sJ1_Field = cPropertyOwner.ToString("N2");
                                    xms = xDoc.CreateElement("fcExtras_PropertyOwner");
                                    xText = xDoc.CreateTextNode(sJ1_Field);
                                    xms.AppendChild(xText);
                                    xRoot.AppendChild(xms);

                                    if (bCoupon)
                                        cPropertyOwner = 0;
                                    else
                                    {
                                        cPropertyOwner = cAdds - cAdds * cDiscount / 100;
                                        if (!bPriceWithNoVat)
                                            cPropertyOwner = cPropertyOwner / (Convert.ToDecimal(1) + (cVat / 100));
                                    }
                                    cPropertyOwner = cPropertyOwner * cExchangeRate;
                                    cPropertyOwner = cPropertyOwner * PriceNight / 100;
                                    sJ1_Field = cPropertyOwner.ToString("N2");
                                    xms = xDoc.CreateElement("cExtras_PropertyOwner_NoVat");
                                    xText = xDoc.CreateTextNode(cPropertyOwner.ToString());
                                    xms.AppendChild(xText);
                                    xRoot.AppendChild(xms);
                                    xms = xDoc.CreateElement("fcExtras_PropertyOwner_NoVat");
                                    xText = xDoc.CreateTextNode(sJ1_Field);
                                    xms.AppendChild(xText);
                                    xRoot.AppendChild(xms);

                                    xms = xDoc.CreateElement("iLineIndex");
                                    xText = xDoc.CreateTextNode(iExtrasListLines.ToString());
                                    xms.AppendChild(xText);
                                    xRoot.AppendChild(xms);

                                    int iPaid_InvoiceInternalKey = 0;
                                    for (int iColumnIndex = 0; iColumnIndex < ds.Tables[0].Columns.Count; iColumnIndex++)
                                    {
                                        // The invoice key is captured during the same column pass
                                        // that writes the elements. A null or unconvertible value
                                        // leaves it at 0.
                                        if (ds.Tables[0].Columns[iColumnIndex].ColumnName == "iPaid_InvoiceInternalKey")
                                        {
                                            try
                                            {
                                                if (!ds.Tables[0].Rows[iExtrasListLines].IsNull(iColumnIndex))
                                                    iPaid_InvoiceInternalKey = Convert.ToInt32(ds.Tables[0].Rows[iExtrasListLines][iColumnIndex]);
                                            }
                                            catch { }
                                        }

                                        if (ds.Tables[0].Columns[iColumnIndex].DataType == typeof(DateTime))
                                        {
                                            try
                                            { sJ0_Field = Convert.ToDateTime(ds.Tables[0].Rows[iExtrasListLines][iColumnIndex].ToString()).ToShortDateString(); }
                                            catch { sJ0_Field = ""; }
                                        }
                                        else
                                            sJ0_Field = ds.Tables[0].Rows[iExtrasListLines][iColumnIndex].ToString();

                                        xms = xDoc.CreateElement(ds.Tables[0].Columns[iColumnIndex].ColumnName);
                                        xText = xDoc.CreateTextNode(sJ0_Field);
                                        xms.AppendChild(xText);
                                        xRoot.AppendChild(xms);
                                    }

                                    Decimal cPaidByClient = cPaid_ByClient;
                                    bool bForceRed = false;
                                    bool bPaidByClient = cPaidByClient + 1 + cPaidByClient * Convert.ToDecimal(.02d) >= cExtras_PropertyOwner_ForCompare;
                                    if (!bPaidByClient)
                                        bForceRed = iPaid_InvoiceInternalKey > 0 || iPaid_InvoiceInternalKey == -1;

                                    xms = xDoc.CreateElement("bPaidByClient");
                                    xText = xDoc.CreateTextNode(bPaidByClient || bForceRed ? "1" : "0");
                                    xms.AppendChild(xText);
                                    xRoot.AppendChild(xms);

                                    xms = xDoc.CreateElement("bForcePaidByClient");
                                    xText = xDoc.CreateTextNode(bForceRed ? "1" : "0");
                                    xms.AppendChild(xText);
                                    xRoot.AppendChild(xms);
                                }
                            }
                        }
                    }
                    #endregion                
                }
            }

            #region -- Expenses --
            // Expenses come from segment 0 of a separate stored query text. @iSubItemId is "0" and
            // @iHPIndex is "-1".
            sSQL = mdb.SQLQuery("RptExpensesGroupByRoom");
            asSQLs = sSQL.Split(Convert.ToChar("~"));
            sSQL = asSQLs[0];
            sSQL = sSQL.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
            sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
            sSQL = sSQL.Replace("@iSubItemId", "0");
            sSQL = sSQL.Replace("@iHPIndex", "-1");


            if (!bMonthly)
                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            else
                sSQL = sSQL.Replace("@dtStart", dtStart.AddMonths(-3).ToString("yyyy-MM-dd"));

            sSQL = sSQL.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));

            sSQL = sSQL.Replace("WHERE", "WHERE E.iSubItemId > 0 and E.iParentLineId = 0 and ");

            if (iPropertyOwnerId > 0)
            {
                sSQL = sSQL.Replace("WHERE", "WHERE J3_POwner.iLeftId = " + iPropertyOwnerId.ToString() + " and ");
            }

            ds = mdb.ds(sSQL);

            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int iExpensesLines = 0; iExpensesLines < ds.Tables[0].Rows.Count; iExpensesLines++)
                {
                    dr = ds.Tables[0].Rows[iExpensesLines];
                    dtBlockedFrom = Convert.ToDateTime(dr["dtValue"]);
                    bPaid = Convert.ToBoolean(dr["bPaid"]);

                    if (dtBlockedFrom >= dtStart || dtBlockedFrom >= dtStart.AddMonths(-3) && !bPaid)
                    {
                        if (dtBlockedFrom < dtEnd)
                        {
                            xRoot = xDoc.CreateElement("TableExpenses");
                            xNewDataSet.AppendChild(xRoot);

                            // iLineIndex is the row's position in the query result, so gaps appear
                            // where rows were skipped.
                            xms = xDoc.CreateElement("iLineIndex");
                            xText = xDoc.CreateTextNode(iExpensesLines.ToString());
                            xms.AppendChild(xText);
                            xRoot.AppendChild(xms);

                            for (int iColumnIndex = 0; iColumnIndex < ds.Tables[0].Columns.Count; iColumnIndex++)
                            {
                                if (ds.Tables[0].Columns[iColumnIndex].DataType == typeof(DateTime))
                                {
                                    try
                                    { sJ0_Field = Convert.ToDateTime(ds.Tables[0].Rows[iExpensesLines][iColumnIndex].ToString()).ToShortDateString(); }
                                    catch { sJ0_Field = ""; }
                                }
                                else if (ds.Tables[0].Columns[iColumnIndex].DataType == typeof(decimal))
                                {
                                    Decimal DummyDecimal = Convert.ToDecimal(ds.Tables[0].Rows[iExpensesLines][iColumnIndex].ToString().Replace(".", FigureSeperator));
                                    sJ0_Field = DummyDecimal.ToString();
                                }
                                else
                                    sJ0_Field = ds.Tables[0].Rows[iExpensesLines][iColumnIndex].ToString();

                                xms = xDoc.CreateElement(ds.Tables[0].Columns[iColumnIndex].ColumnName);
                                xText = xDoc.CreateTextNode(sJ0_Field);
                                xms.AppendChild(xText);
                                xRoot.AppendChild(xms);
                            }
                        }
                    }
                }
            }
            #endregion


            #region -- Maintanence --
            // Maintenance rows come from segment 4 of another stored query text and use the same
            // date window and owner filter as the expenses.
            sSQL = mdb.SQLQuery("RoomMaintenance");
            asSQLs = sSQL.Split(Convert.ToChar("~"));
            sSQL = asSQLs[4];
            sSQL = sSQL.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
            sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
            sSQL = sSQL.Replace("@iSubItemId", "0");
            if (!bMonthly)
                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            else
                sSQL = sSQL.Replace("@dtStart", dtStart.AddMonths(-3).ToString("yyyy-MM-dd"));
            sSQL = sSQL.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));

            if (iPropertyOwnerId > 0)
            {
                sSQL = sSQL.Replace("WHERE", "WHERE J3_POwner.iLeftId = " + iPropertyOwnerId.ToString() + " and ");
            }

            ds = mdb.ds(sSQL);

            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int iMaintenanceLines = 0; iMaintenanceLines < ds.Tables[0].Rows.Count; iMaintenanceLines++)
                {
                    dr = ds.Tables[0].Rows[iMaintenanceLines];
                    dtBlockedFrom = Convert.ToDateTime(dr["dtValue"]);
                    bPaid = Convert.ToBoolean(dr["bPaid"]);

                    // Maintenance rows follow the same carry-over rule as expenses and extras.
                    if (dtBlockedFrom >= dtStart || dtBlockedFrom >= dtStart.AddMonths(-3) && !bPaid)
                    {
                        if (dtBlockedFrom < dtEnd)
                        {
                            xRoot = xDoc.CreateElement("RoomMaintenance");
                            xNewDataSet.AppendChild(xRoot);

                            xms = xDoc.CreateElement("iLineIndex");
                            xText = xDoc.CreateTextNode(iMaintenanceLines.ToString());
                            xms.AppendChild(xText);
                            xRoot.AppendChild(xms);

                            for (int iColumnIndex = 0; iColumnIndex < ds.Tables[0].Columns.Count; iColumnIndex++)
                            {
                                if (ds.Tables[0].Columns[iColumnIndex].DataType == typeof(DateTime))
                                {
                                    try
                                    { sJ0_Field = Convert.ToDateTime(ds.Tables[0].Rows[iMaintenanceLines][iColumnIndex].ToString()).ToShortDateString(); }
                                    catch { sJ0_Field = ""; }
                                }
                                else if (ds.Tables[0].Columns[iColumnIndex].DataType == typeof(decimal))
                                {
                                    // Maintenance decimals are rounded to two places with the
                                    // culture's group separators, so a value of 1234.5 is written
                                    // as "1,234.50" under a culture using those separators.
                                    sJ0_Field = Convert.ToDecimal(ds.Tables[0].Rows[iMaintenanceLines][iColumnIndex].ToString().Replace(".", FigureSeperator)).ToString("N2");
                                }
                                else
                                    sJ0_Field = ds.Tables[0].Rows[iMaintenanceLines][iColumnIndex].ToString();

                                xms = xDoc.CreateElement(ds.Tables[0].Columns[iColumnIndex].ColumnName);
                                xText = xDoc.CreateTextNode(sJ0_Field);
                                xms.AppendChild(xText);
                                xRoot.AppendChild(xms);
                            }
                        }
                    }
                }

            }
            #endregion

            return xDoc.OuterXml;
        }

    }
}
