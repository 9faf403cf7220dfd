/*
 * Builds the XML for a property-owner report from the first table of the data set. It turns the
 * selected filters into a row-filter expression and applies it, with a sort on iLineType, to the
 * table's default view, which it returns through dvData. It then writes header elements, one Table
 * element holding every column of each visible row, and grand totals at the end. In detailed mode
 * it also writes client and agent names into the rows themselves, so the caller sees those cells
 * changed along with the view.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Xml;

using EZCommon;
using EZBrain;
using EZdb;
using EZMisc;
using EZMiscForms;
using EZResMgr;

namespace MidaLia.MyClasses
{
    public class CXmlRptPropOwner3 : EZMiscForms.BCXmlRptFactory
    {
        /// <summary>
        /// Returns the finished document as a string. abUseFilter, asFilterName, asFilterValue and
        /// abZeroExists are read at the same index, so every one of them needs at least as many
        /// entries as abUseFilter.
        /// </summary>
        public override string sXml (
        CInfoToken _Token ,
        string sRptName_UseForSourceName ,
        string a_sRptName ,
        DataSet ds ,
        DataSet dsData_Prev ,
        ref DataView dvData ,
        ref string sFilter ,
        ref string sSort ,
        Array abUseFilter ,
        Array asFilterName ,
        Array asFilterValue ,
        Array abZeroExists ,
        bool bDetailedRpt )
        {
            // Prepare XML:
            XmlDocument oXmlDoc = new XmlDocument ();
            // This declaration is put in front of the root at the header step, so the output
            // starts with it.
            XmlDeclaration xmldecl = oXmlDoc.CreateXmlDeclaration ( "1.0" , "utf-8" , null );
            XmlElement xnDataSet , xnRow , xnTable;
            XmlText xmltxt;
            string s;

            // Running sums over the visible rows of the local amount and the two owner columns,
            // written after the body as the fcTotal_* elements.
            decimal cSum_Amount = 0;
            decimal cSum_Prop = 0;
            decimal cSum_Owner = 0;

            // HEADER
            int iX;
            // The table's shared default view: the filter and sort set below stay on the table
            // after this call, and the same object goes back to the caller.
            DataView dv = ds.Tables[ 0 ].DefaultView;
            string sRptName = "";
            // The ref filter is cleared so it holds only the conditions built here.
            sFilter = "";
            DataRowView rr;
            for ( int i = 0 ; i < abUseFilter.Length ; i++ )
            {
                if ( ( bool ) abUseFilter.GetValue ( i ) )
                {
                    // An sRoomId filter holds "item^room". With "5^12" the condition " iItemId = 5
                    // and iRoomId = 12" is added, and an item part of "0" adds nothing.
                    s = asFilterValue.GetValue ( i ).ToString ();
                    if ( asFilterName.GetValue ( i ).Equals ( "sRoomId" ) )
                    {
                        string[] ss = s.Split ( Convert.ToChar ( "^" ) );
                        if ( ss[ 0 ] != "0" )
                        {
                            if ( sFilter.Length > 0 )
                            {
                                sFilter += " and ";
                            }
                            sFilter += " iItemId = " + ss[ 0 ] + " and iRoomId = " + ss[ 1 ];
                        }

                    }
                    else
                    {
                        // Text that isn't an integer counts as 0 and adds no condition, so only
                        // positive values filter, and SimpleFilter never does.
                        try {iX = Convert.ToInt32 ( s );} 
                        catch {iX = 0;}
                        if ( iX > 0 && !asFilterName.GetValue ( i ).Equals ( "SimpleFilter" ) )
                        {
                            if ( sFilter.Length > 0 )
                            {
                                sFilter += " and ";
                            }
                            // With abZeroExists set, the value is shifted down by one: "iAgentId"
                            // with value "3" gives "iAgentId=2".
                            sFilter += asFilterName.GetValue ( i ) + "=" + ( Convert.ToBoolean ( abZeroExists.GetValue ( i ) ) ? ( ( Convert.ToInt32 ( s ) ) - 1 ).ToString () : s );
                        }
                    }
                }
            }
            // An empty filter shows every row.
            dv.RowFilter = sFilter;
            dv.Sort = "iLineType";
            dvData = dv;

            // HEADER
            xnDataSet = oXmlDoc.CreateElement ( "NewDataSet" );
            // The root isn't attached yet, so the reference node is null and the declaration is
            // appended as the first child.
            oXmlDoc.InsertBefore ( xmldecl , oXmlDoc.DocumentElement );
            oXmlDoc.AppendChild ( xnDataSet );

            // Date & Time
            xnRow = oXmlDoc.CreateElement ( "sdtNow" );
            // Current local time, in the current culture's short date and time formats.
            xmltxt = oXmlDoc.CreateTextNode ( DateTime.Now.ToShortDateString () + " " + DateTime.Now.ToShortTimeString () );
            xnRow.AppendChild ( xmltxt );
            xnDataSet.AppendChild ( xnRow );

            // Report Name
            xnRow = oXmlDoc.CreateElement ( "sRptName" );
            // sRptName is still empty at this point, so only a_sRptName is written.
            xmltxt = oXmlDoc.CreateTextNode ( a_sRptName + ( sRptName.Length > 0 ? " - " + sRptName : "" ) );
            xnRow.AppendChild ( xmltxt );
            xnDataSet.AppendChild ( xnRow );

            // iLang
            xnRow = oXmlDoc.CreateElement ( "iLang" );
            xmltxt = oXmlDoc.CreateTextNode ( (( int )_Token.eLang).ToString () );
            xnRow.AppendChild ( xmltxt );
            xnDataSet.AppendChild ( xnRow );

            // Dir
            xnRow = oXmlDoc.CreateElement ( "dir" );
            xmltxt = oXmlDoc.CreateTextNode ( _Token.eLangDir.ToString () );
            xnRow.AppendChild ( xmltxt );
            xnDataSet.AppendChild ( xnRow );

            // Head Office
            xnRow = oXmlDoc.CreateElement ( "bHeadOffice" );
            xmltxt = oXmlDoc.CreateTextNode ( _Token.bHeadOffice ? "1" : "0" );
            xnRow.AppendChild ( xmltxt );
            xnDataSet.AppendChild ( xnRow );

            // Filter Values
            for ( int i = 0 ; i < asFilterName.Length ; i++ )
            {
                // Every filter is written, used or not, as iFilter, iFilter2, iFilter3 and so on;
                // the first one carries no number.
                xnRow = oXmlDoc.CreateElement ( "iFilter" + ( i > 0 ? ( i + 1 ).ToString () : "" ) );
                // An empty filter value is written as "0".
                xmltxt = oXmlDoc.CreateTextNode ( asFilterValue.GetValue ( i ).ToString () == "" ? "0" : asFilterValue.GetValue ( i ).ToString () );
                xnRow.AppendChild ( xmltxt );
                xnDataSet.AppendChild ( xnRow );
            }

            // BODY
            decimal cAmount , cPrice_0 , cPrice_1;
            cAmount = new decimal ();
            cPrice_0 = new decimal ();
            cPrice_1 = new decimal ();

            // 999 stands for "no single currency", and the totals and header below test for it. A
            // view with no rows leaves it at 999.
            short iCurrency = 999;
            short iCurrency_IncomeOnly = -1;
            for ( int i = 0 ; i < dv.Count ; i++ )
            {
                rr = dv[ i ];

                // These writes change the cells of the underlying table rows, not just the XML.
                if ( bDetailedRpt )
                {
                    short i2 = Convert.ToInt16(rr["iItemId"]);
                    int i4 = Convert.ToInt32(rr["iClientId"]);
                    short i9 = Convert.ToInt16 ( rr[ "iAgentId" ] );
                    rr[ "sClientName" ] = _mdb.sClientName( _Token.GetItem ( i2 ) , i4 );

                    // An agent id of 0 or less gets an empty name, with no lookup.
                    if ( i9 > 0 )
                    {
                        rr[ "sAgentName" ] = _mdb.sAgentName ( _Token.GetItem ( i2 ) , i9 );
                    }
                    else
                    {
                        rr[ "sAgentName" ] = "";
                    }
                }

                // Reset for each row, so a row whose cLocalAmount can't be converted adds 0 rather
                // than the previous row's amount.
                cAmount = ( decimal ) 0;
                try
                {
                    cAmount = Convert.ToDecimal ( rr[ "cLocalAmount" ] );
                    cPrice_1 = Convert.ToDecimal ( rr[ "cPrice_1" ] );
                    cPrice_0 = Convert.ToDecimal ( rr[ "cPrice_0" ] );
                }
                catch
                {
                    cPrice_1 = cPrice_0 = ( decimal ) 0;
                }

                // Each owner column falls back to 0 on its own when it can't be converted, such as
                // for DBNull.
                try
                {
                    cPrice_0 = Convert.ToDecimal ( rr[ "cPropertyOwner_0" ] );
                }
                catch
                {
                    cPrice_0 = ( decimal ) 0;
                }
                try {
                    cPrice_1 = Convert.ToDecimal ( rr[ "cPropertyOwner_1" ] );
                }
                catch {
                    cPrice_1 = ( decimal ) 0;
                }

                cSum_Amount += cAmount;
                cSum_Prop += cPrice_0;
                cSum_Owner += cPrice_1;

                xnTable = oXmlDoc.CreateElement ( "Table" );
                xnDataSet.AppendChild ( xnTable );

                // Line Index
                xnRow = oXmlDoc.CreateElement ( "iLineIndex" );
                // The position in the filtered, sorted view, not in the table.
                xmltxt = oXmlDoc.CreateTextNode ( i.ToString () );
                xnRow.AppendChild ( xmltxt );
                xnTable.AppendChild ( xnRow );

                // Stays 0 for any row when the table has no iCurrency column.
                short iCurrency_Temp = 0;
                for ( int j = 0 ; j < ds.Tables[ 0 ].Columns.Count ; j++ )
                {
                    ds.Tables[ 0 ].Columns[ j ].DataType.ToString ();

                    // The column's type is matched on its full type name, such as
                    // "System.DateTime".
                    if ( ds.Tables[ 0 ].Columns[ j ].DataType.ToString ().IndexOf ( "DateTime" ) > -1 )
                    {
                        try
                        {
                            s = Convert.ToDateTime ( rr[ j ] ).ToShortDateString ();
                        }
                        catch
                        {
                            // A date cell that can't be converted, such as DBNull, shows the short
                            // date of EZCommon.dt.Now().
                            s = EZCommon.dt.Now().ToShortDateString();
                        }
                    }
                    else
                        if ( ds.Tables[ 0 ].Columns[ j ].DataType.ToString ().IndexOf ( "Decimal" ) > -1 )
                        {
                            // Decimal columns get an extra "f"-prefixed element with two decimals
                            // and digit grouping, such as 1234.5 written as "1,234.50" in an en-US
                            // culture.
                            try
                            {
                                s = Convert.ToDecimal ( rr[ j ] ).ToString ( "N2" );
                            }
                            catch
                            {
                                s = rr[ j ].ToString ();
                            }
                            xnRow = oXmlDoc.CreateElement ( "f" + ds.Tables[ 0 ].Columns[ j ].ColumnName );
                            xmltxt = oXmlDoc.CreateTextNode ( s );
                            xnRow.AppendChild ( xmltxt );
                            xnTable.AppendChild ( xnRow );

                            // The plain element carries the raw cell text instead of the formatted
                            // value.
                            s = rr[ j ].ToString ();
                        }
                        else
                        {
                            s = rr[ j ].ToString ();
                        }

                    xnRow = oXmlDoc.CreateElement ( ds.Tables[ 0 ].Columns[ j ].ColumnName );
                    if ( ds.Tables[ 0 ].Columns[ j ].DataType.ToString ().IndexOf ( "Decimal" ) > -1 )
                    {
                        // Commas become dots, so a culture with a decimal comma still yields a
                        // dot. For example, "1234,5" is written as "1234.5".
                        xmltxt = oXmlDoc.CreateTextNode ( s.Replace(",",".")    );
                    }
                    else
                    {
                        xmltxt = oXmlDoc.CreateTextNode ( s );
                    }
                    xnRow.AppendChild ( xmltxt );
                    xnTable.AppendChild ( xnRow );

                    // Currency Symbol
                    if ( ds.Tables[ 0 ].Columns[ j ].ColumnName == "iCurrency" )
                    {
                        iCurrency_Temp = Convert.ToInt16 ( rr[ "iCurrency" ] );
                        // Only currency codes above 3 add a per-row symbol, looked up in the
                        // token's currency list.
                        if ( iCurrency_Temp > 3 )
                        {
                            xnRow = oXmlDoc.CreateElement ( "sCurrencySymbol" );
                            xmltxt = oXmlDoc.CreateTextNode ( _Token.lstCurrencyInfo.GetCurrencyInfo ( iCurrency_Temp ).sCurrencySymbol );
                            xnRow.AppendChild ( xmltxt );
                            xnTable.AppendChild ( xnRow );
                        }
                    }
                }

                // the lines' currency, in which the owner's total is shown where all the lines have the same one
                iCurrency = ( i == 0 || iCurrency == iCurrency_Temp ) ? iCurrency_Temp : ( short ) 999;
            }

            // UPDATE HEADER VALUES

            // Total Amount
            xnRow = oXmlDoc.CreateElement ( "fcTotal_0" );
            // Grand totals use two decimals with digit grouping.
            xmltxt = oXmlDoc.CreateTextNode ( cSum_Amount.ToString ( "N2" ) );
            xnRow.AppendChild ( xmltxt );
            xnDataSet.AppendChild ( xnRow );

            xnRow = oXmlDoc.CreateElement ( "fcTotal_ProperyOwner_0" );
            xmltxt = oXmlDoc.CreateTextNode ( cSum_Prop.ToString ( "N2" ) );
            xnRow.AppendChild ( xmltxt );
            xnDataSet.AppendChild ( xnRow );

            xnRow = oXmlDoc.CreateElement ( "fcTotal_ProperyOwner_1" );
            // With rows in currencies 2 and 2, the owner total is shown. With 2 and 3, iCurrency
            // is 999 and "---" is written instead of a sum across currencies.
            xmltxt = oXmlDoc.CreateTextNode ( iCurrency == 999 ? "---" : cSum_Owner.ToString ( "N2" ) );
            xnRow.AppendChild ( xmltxt );
            xnDataSet.AppendChild ( xnRow );

            xnRow = oXmlDoc.CreateElement ( "iCountryCurrency" );
            xmltxt = oXmlDoc.CreateTextNode (  _Token.iCountryCurrency.ToString()  );
            xnRow.AppendChild ( xmltxt );
            xnDataSet.AppendChild ( xnRow );

            xnRow = oXmlDoc.CreateElement ( "sCurrencySymbol" );
            xmltxt = oXmlDoc.CreateTextNode ( _Token.sCurrencySymbol );
            xnRow.AppendChild ( xmltxt );
            xnDataSet.AppendChild ( xnRow );

            // Currency Symbol - Income Only
            xnRow = oXmlDoc.CreateElement ( "iCurrency_IncomeOnly" );
            xmltxt = oXmlDoc.CreateTextNode ( iCurrency_IncomeOnly == 999 ? "" : iCurrency_IncomeOnly.ToString () );
            xnRow.AppendChild ( xmltxt );
            xnDataSet.AppendChild ( xnRow );

            // Currency Symbol
            xnRow = oXmlDoc.CreateElement ( "iCurrency" );
            // Empty when the rows have no single currency.
            xmltxt = oXmlDoc.CreateTextNode ( iCurrency == 999 ? "" : iCurrency.ToString () );
            xnRow.AppendChild ( xmltxt );
            xnDataSet.AppendChild ( xnRow );

            try
            {
                // Confirmation parameters for the token's item and branch are loaded and appended
                // under the root.
                ResConfirmationParams m_ResConfirmationParams = new ResConfirmationParams ();
                m_ResConfirmationParams.Fill ( new EZdb.CDBInterface(_mdb) , _Token.iItemId , _Token.iItemBranchId );
                m_ResConfirmationParams.Xml ( ref oXmlDoc , ref xnDataSet , (short)_Token.iLang , _Token.iItemBranchId );
            }
            catch
            {
                ;
            }

            // OuterXml includes the declaration and the whole tree.
            return oXmlDoc.OuterXml;
        }


    }

}
