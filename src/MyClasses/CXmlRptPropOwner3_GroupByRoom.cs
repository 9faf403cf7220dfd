/*
 * Builds a property-owner report's XML with the rows rolled up by owner, item and room. After
 * filtering the first table's default view and handing it back through dvData, it re-sorts the
 * view by owner name, item and room. It then sums each row's local amount into rent, extras,
 * management-fee or expense buckets per key, and gathers owner and room names into lookup tables.
 * A second pass over the summed keys writes one PropOwner element per run of keys with the same
 * owner. Each element holds a Table per room and closes with that owner's total, and grand totals
 * follow at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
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
    public class CXmlRptPropOwner3_GroupByRoom : EZMiscForms.BCXmlRptFactory
    {
        /// <summary>
        /// Returns the finished document as a string. The four filter arrays are read at the same
        /// index, so each needs at least as many entries as abUseFilter.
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
            XmlDocument oXmlDoc = new XmlDocument ();
            XmlDeclaration xmldecl = oXmlDoc.CreateXmlDeclaration ( "1.0" , "utf-8" , null );
            // Points at the PropOwner element being filled. It stays null until the first owner is
            // opened, which tells the output loop whether there is a previous owner to close.
            XmlElement xnDataSet , xnRow , xnTable; XmlElement xnRow_PropOwner = null;
            XmlText xmltxt;
            string s;

            // Grand totals over all rows: local amount and the cPropertyOwner_0 column.
            decimal cSum_Owner = 0;
            decimal cSum_PropOwner = 0;

            // HEADER
            int iX;
            // The table's shared default view, so filter and sort settings stay on the table and
            // reach the caller through dvData.
            DataView dv = ds.Tables[ 0 ].DefaultView;
            string sRptName = "";
            sFilter = "";
            DataRowView rr;
            for ( int i = 0 ; i < abUseFilter.Length ; i++ )
            {
                if ( ( bool ) abUseFilter.GetValue ( i ) )
                {
                    s = asFilterValue.GetValue ( i ).ToString ();
                    // A value that isn't an integer counts as 0 and adds no condition. Here
                    // sRoomId is handled like any numeric filter.
                    try { iX = Convert.ToInt32 ( s ); }
                    catch { iX = 0; }
                    if ( iX > 0 && !asFilterName.GetValue ( i ).Equals ( "SimpleFilter" ) )
                    {
                        if ( sFilter.Length > 0 )
                        {
                            sFilter += " and ";
                        }
                        // With abZeroExists set, the value is shifted down by one: a value of "3"
                        // under zero-exists gives "name=2".
                        sFilter += asFilterName.GetValue ( i ) + "=" + ( Convert.ToBoolean ( abZeroExists.GetValue ( i ) ) ? ( ( Convert.ToInt32 ( s ) ) - 1 ).ToString () : s );
                    }
                }
            }
            dv.RowFilter = sFilter;
            dv.Sort = "iLineType";
            dvData = dv;

            // HEADER
            xnDataSet = oXmlDoc.CreateElement ( "NewDataSet" );
            // The root isn't attached yet, so the declaration goes in as the first child and the
            // root follows it.
            oXmlDoc.InsertBefore ( xmldecl , oXmlDoc.DocumentElement );
            oXmlDoc.AppendChild ( xnDataSet );

            // Date & Time
            xnRow = oXmlDoc.CreateElement ( "sdtNow" );
            xmltxt = oXmlDoc.CreateTextNode ( DateTime.Now.ToShortDateString () + " " + DateTime.Now.ToShortTimeString () );
            xnRow.AppendChild ( xmltxt );
            xnDataSet.AppendChild ( xnRow );

            // Report Name
            xnRow = oXmlDoc.CreateElement ( "sRptName" );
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
                // Each filter is written as iFilter, iFilter2, iFilter3 and so on, with an empty
                // value written as "0".
                xnRow = oXmlDoc.CreateElement ( "iFilter" + ( i > 0 ? ( i + 1 ).ToString () : "" ) );
                xmltxt = oXmlDoc.CreateTextNode ( asFilterValue.GetValue ( i ).ToString () == "" ? "0" : asFilterValue.GetValue ( i ).ToString () );
                xnRow.AppendChild ( xmltxt );
                xnDataSet.AppendChild ( xnRow );
            }

            // BODY
            decimal cOwner , cPropOwner;
            cOwner = new decimal ();
            cPropOwner = new decimal ();

            // 999 stands for "no single currency" and is tested when the header totals are
            // written.
            short iCurrency = 999;
            short iCurrency_IncomeOnly = -1;
            // This sort replaces the iLineType sort on the same view object, so the view the
            // caller got through dvData is sorted this way too. It also keeps each owner's rows
            // together as the keys are first met.
            dv.Sort = "sPropOwnerName, iItemId, iRoomId";

            // Dictionary : key=(item,room,propowner), value=totals
            Dictionary<ST_RoomKey , ST_PTotals> dict_OwnerTotal = new Dictionary<ST_RoomKey , ST_PTotals> ();
            // One key instance is reused. Its fields are overwritten for every row before lookup
            // and store.
            ST_RoomKey m_RoomKey = new ST_RoomKey ();
            ST_PTotals m_Totals;

            // Lookup tables: PropOwner ID ===> PropOwner Name, Room key ===> Room Name
            Dictionary<int , string> dict_PropOwnerName = new Dictionary<int , string> ();
            Dictionary<ST_RoomKey , string> dict_RoomName = new Dictionary<ST_RoomKey , string> ();

            for ( int i = 0 ; i < dv.Count ; i++ )
            {
                rr = dv[ i ];

                // The key combines item, owner and room, so the same room under two owners gives
                // two separate entries.
                m_RoomKey.iItemId = Convert.ToInt16 ( rr[ "iItemId" ] );
                m_RoomKey.iPropOwnerId = Convert.ToInt32 ( rr[ "iPropOwnerId" ] );
                m_RoomKey.iRoomId = Convert.ToInt16 ( rr[ "iRoomId" ] );

                // A new key starts with all five buckets at zero and is added at once. This fixes
                // its place in the dictionary's insertion order.
                if ( dict_OwnerTotal.ContainsKey ( m_RoomKey ) )
                {
                    m_Totals = dict_OwnerTotal[ m_RoomKey ];
                }
                else
                {
                    m_Totals = new ST_PTotals ();
                    m_Totals.cRent = m_Totals.cExtras = m_Totals.cExpense = m_Totals.cMngFee = m_Totals.cPropertyOwner = decimal.Zero;
                    dict_OwnerTotal.Add ( m_RoomKey , m_Totals );
                }

                try
                {
                    // An amount that can't be converted, such as DBNull, counts as 0 in the bucket
                    // and in the grand total.
                    cOwner = Convert.ToDecimal ( rr[ "cLocalAmount" ] );
                }
                catch
                {
                    cOwner = ( decimal ) 0;
                }

                try
                {
                    cPropOwner = Convert.ToDecimal ( rr[ "cPropertyOwner_0" ] );
                }
                catch
                {
                    cPropOwner = default ( decimal );
                }

                eRptPropOwnerLineType_t iLineType = ( eRptPropOwnerLineType_t ) Convert.ToInt32 ( rr[ "iLineType" ] );

                // Line types outside these four add nothing to a bucket. Their owner share still
                // counts toward cPropertyOwner and the grand totals.
                switch ( iLineType )
                {
                    case eRptPropOwnerLineType_t.Lina:
                        m_Totals.cRent += cOwner;
                        break;

                    case eRptPropOwnerLineType_t.Extra:
                        m_Totals.cExtras += cOwner;
                        break;

                    case eRptPropOwnerLineType_t.MngFee:
                        m_Totals.cMngFee += cOwner;
                        break;

                    case eRptPropOwnerLineType_t.Expense:
                        m_Totals.cExpense += cOwner;
                        break;
                }

                m_Totals.cPropertyOwner += cPropOwner;
                cSum_Owner += cOwner;
                cSum_PropOwner += cPropOwner;

                // the lines' currency, in which the owner's total is shown where all the lines have the same one
                short iLineCurrency = Convert.ToInt16 ( rr[ "iCurrency" ] );
                // With rows in currencies 2 and 2 this stays 2. A row in 3 turns it to 999, and a
                // later row never matches 999 unless its own code is 999.
                iCurrency = ( i == 0 || iCurrency == iLineCurrency ) ? iLineCurrency : ( short ) 999;

                // Writes the updated totals back under the key, so the sums reach the dictionary
                // entry.
                dict_OwnerTotal[ m_RoomKey ] = m_Totals;

                // Building lookup table for property owner name
                //
                string s_PropOwnerName = rr[ "sPropOwnerName" ].ToString ();
                string s_RoomName = rr[ "sRoomName" ].ToString ();

                // The first non-empty name met for an owner id is kept, and later rows for that id
                // don't replace it.
                if ( s_PropOwnerName.Length > 0 && !dict_PropOwnerName.ContainsKey ( m_RoomKey.iPropOwnerId ) )
                {
                    dict_PropOwnerName.Add ( m_RoomKey.iPropOwnerId , s_PropOwnerName );
                }

                // Room names are taken only from Lina lines. A key with no such line ends up with
                // an empty sRoomName.
                if ( iLineType == eRptPropOwnerLineType_t.Lina && s_RoomName.Length > 0 && !dict_RoomName.ContainsKey ( m_RoomKey ) )
                {
                    dict_RoomName.Add ( m_RoomKey , s_RoomName );
                }
                //
                // End: Building lookup table for property owner name
            }

            // Putting totals into the XML
            //
            ST_RoomKey oLastKey = new ST_RoomKey ();
            oLastKey.iRoomId = oLastKey.iItemId = ( short ) ( -1 );
            // -1 never equals a read owner id unless the data holds -1, so the first entry always
            // opens a PropOwner element.
            int oLastPropOwnerId = -1;
            decimal cPropOwnerTotal = default ( decimal );
            foreach ( KeyValuePair<ST_RoomKey , ST_PTotals> item in dict_OwnerTotal )
            {
                m_RoomKey = item.Key;
                m_Totals = item.Value;

                // --------> propOwnerId
                // Write total for property owner
                //
                if ( oLastPropOwnerId != m_RoomKey.iPropOwnerId )
                {
                    if ( xnRow_PropOwner != null )
                    {
                        xnRow = oXmlDoc.CreateElement ( "cTotal_ProperyOwner" );
                        // The raw total goes with an "f"-prefixed copy rounded to whole units. For
                        // example, room totals 100 and 250.4 give "350.4" and "350".
                        xmltxt = oXmlDoc.CreateTextNode ( cPropOwnerTotal.ToString () );
                        xnRow.AppendChild ( xmltxt );
                        xnRow_PropOwner.AppendChild ( xnRow );

                        xnRow = oXmlDoc.CreateElement ( "fcTotal_ProperyOwner" );
                        xmltxt = oXmlDoc.CreateTextNode ( cPropOwnerTotal.ToString ( "N0" ) );
                        xnRow.AppendChild ( xmltxt );
                        xnRow_PropOwner.AppendChild ( xnRow );
                    }

                    xnRow_PropOwner = oXmlDoc.CreateElement ( "PropOwner" );
                    xnDataSet.AppendChild ( xnRow_PropOwner );

                    xnRow = oXmlDoc.CreateElement ( "iPropOwnerId" );
                    xmltxt = oXmlDoc.CreateTextNode ( m_RoomKey.iPropOwnerId.ToString () );
                    xnRow.AppendChild ( xmltxt );
                    xnRow_PropOwner.AppendChild ( xnRow );

                    string _sPropOwnerName = "";
                    try
                    {
                        // Owner ids of 0 or less get an empty name. An id with no recorded name
                        // throws, is caught, and also leaves the name empty.
                        _sPropOwnerName = ( m_RoomKey.iPropOwnerId > 0 ? dict_PropOwnerName[ m_RoomKey.iPropOwnerId ] : "" );
                    }
                    catch
                    {
                    }

                    xnRow = oXmlDoc.CreateElement ( "sPropOwnerName" );
                    xmltxt = oXmlDoc.CreateTextNode ( _sPropOwnerName );
                    xnRow.AppendChild ( xmltxt );
                    xnRow_PropOwner.AppendChild ( xnRow );

                    oLastPropOwnerId = m_RoomKey.iPropOwnerId;
                    // Restarts the running sum for the newly opened owner.
                    cPropOwnerTotal = default ( decimal );
                }
                //
                // End: --------> propOwnerId

                // Row Entry
                //
                xnTable = oXmlDoc.CreateElement ( "Table" );
                // Each key becomes one Table under its owner, holding the ids, room name and every
                // bucket in raw and whole-unit forms.
                xnRow_PropOwner.AppendChild ( xnTable );

                xnRow = oXmlDoc.CreateElement ( "iItemId" );
                xmltxt = oXmlDoc.CreateTextNode ( m_RoomKey.iItemId.ToString () );
                xnRow.AppendChild ( xmltxt );
                xnTable.AppendChild ( xnRow );

                xnRow = oXmlDoc.CreateElement ( "iRoomId" );
                xmltxt = oXmlDoc.CreateTextNode ( m_RoomKey.iRoomId.ToString () );
                xnRow.AppendChild ( xmltxt );
                xnTable.AppendChild ( xnRow );

                string _sRoomName = "";
                try
                {
                    // A key with no recorded room name throws here, and the catch leaves the name
                    // empty.
                    _sRoomName = dict_RoomName[ m_RoomKey ];
                }
                catch
                {
                }

                xnRow = oXmlDoc.CreateElement ( "sRoomName" );
                xmltxt = oXmlDoc.CreateTextNode ( _sRoomName );
                xnRow.AppendChild ( xmltxt );
                xnTable.AppendChild ( xnRow );

                xnRow = oXmlDoc.CreateElement ( "cRent" );
                xmltxt = oXmlDoc.CreateTextNode ( m_Totals.cRent.ToString () );
                xnRow.AppendChild ( xmltxt );
                xnTable.AppendChild ( xnRow );

                xnRow = oXmlDoc.CreateElement ( "fcRent" );
                xmltxt = oXmlDoc.CreateTextNode ( m_Totals.cRent.ToString ( "N0" ) );
                xnRow.AppendChild ( xmltxt );
                xnTable.AppendChild ( xnRow );

                xnRow = oXmlDoc.CreateElement ( "cMngFee" );
                xmltxt = oXmlDoc.CreateTextNode ( m_Totals.cMngFee.ToString () );
                xnRow.AppendChild ( xmltxt );
                xnTable.AppendChild ( xnRow );

                xnRow = oXmlDoc.CreateElement ( "fcMngFee" );
                xmltxt = oXmlDoc.CreateTextNode ( m_Totals.cMngFee.ToString ( "N0" ) );
                xnRow.AppendChild ( xmltxt );
                xnTable.AppendChild ( xnRow );

                xnRow = oXmlDoc.CreateElement ( "cExtras" );
                xmltxt = oXmlDoc.CreateTextNode ( m_Totals.cExtras.ToString () );
                xnRow.AppendChild ( xmltxt );
                xnTable.AppendChild ( xnRow );

                xnRow = oXmlDoc.CreateElement ( "fcExtras" );
                xmltxt = oXmlDoc.CreateTextNode ( m_Totals.cExtras.ToString ( "N0" ) );
                xnRow.AppendChild ( xmltxt );
                xnTable.AppendChild ( xnRow );

                xnRow = oXmlDoc.CreateElement ( "cExpense" );
                xmltxt = oXmlDoc.CreateTextNode ( m_Totals.cExpense.ToString () );
                xnRow.AppendChild ( xmltxt );
                xnTable.AppendChild ( xnRow );

                xnRow = oXmlDoc.CreateElement ( "fcExpense" );
                xmltxt = oXmlDoc.CreateTextNode ( m_Totals.cExpense.ToString ( "N0" ) );
                xnRow.AppendChild ( xmltxt );
                xnTable.AppendChild ( xnRow );

                xnRow = oXmlDoc.CreateElement ( "cPropertyOwner" );
                xmltxt = oXmlDoc.CreateTextNode ( m_Totals.cPropertyOwner.ToString () );
                xnRow.AppendChild ( xmltxt );
                xnTable.AppendChild ( xnRow );

                xnRow = oXmlDoc.CreateElement ( "fcPropertyOwner" );
                xmltxt = oXmlDoc.CreateTextNode ( m_Totals.cPropertyOwner.ToString ( "N0" ) );
                xnRow.AppendChild ( xmltxt );
                xnTable.AppendChild ( xnRow );

                // Adds this room to the open owner's total, which is written when the owner
                // changes or after the loop.
                cPropOwnerTotal += m_Totals.cPropertyOwner;
            }

            // Closes the last owner opened in the loop. When there were no rows, no PropOwner was
            // opened and nothing is written.
            if ( xnRow_PropOwner != null )
            {
                xnRow = oXmlDoc.CreateElement ( "cTotal_ProperyOwner" );
                xmltxt = oXmlDoc.CreateTextNode ( cPropOwnerTotal.ToString () );
                xnRow.AppendChild ( xmltxt );
                xnRow_PropOwner.AppendChild ( xnRow );

                xnRow = oXmlDoc.CreateElement ( "fcTotal_ProperyOwner" );
                xmltxt = oXmlDoc.CreateTextNode ( cPropOwnerTotal.ToString ( "N0" ) );
                xnRow.AppendChild ( xmltxt );
                xnRow_PropOwner.AppendChild ( xnRow );
            }

            // UPDATE HEADER VALUES

            // Total Amount
            xnRow = oXmlDoc.CreateElement ( "cTotal_0" );
            // Header grand totals are rounded to whole units with digit grouping.
            xmltxt = oXmlDoc.CreateTextNode ( cSum_Owner.ToString ( "N0" ) );
            xnRow.AppendChild ( xmltxt );
            xnDataSet.AppendChild ( xnRow );

            // Property Owner Total in local currency
            xnRow = oXmlDoc.CreateElement ( "cTotal_ProperyOwner_0" );
            xmltxt = oXmlDoc.CreateTextNode ( cSum_PropOwner.ToString ( "N0" ) );
            xnRow.AppendChild ( xmltxt );
            xnDataSet.AppendChild ( xnRow );

            xnRow = oXmlDoc.CreateElement ( "cTotal_ProperyOwner_1" );
            // "---" is written when the rows don't share one currency, including when there are no
            // rows.
            xmltxt = oXmlDoc.CreateTextNode ( iCurrency == 999 ? "---" : cSum_Owner.ToString ( "N0" ) );
            xnRow.AppendChild ( xmltxt );
            xnDataSet.AppendChild ( xnRow );

            xnRow = oXmlDoc.CreateElement ( "iCountryCurrency" );
            xmltxt = oXmlDoc.CreateTextNode ( _Token.iCountryCurrency.ToString () );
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
            // Empty when the rows don't share one currency.
            xmltxt = oXmlDoc.CreateTextNode ( iCurrency == 999 ? "" : iCurrency.ToString () );
            xnRow.AppendChild ( xmltxt );
            xnDataSet.AppendChild ( xnRow );
            // No confirmation parameters are appended here, so the document ends after the header
            // totals.
            return oXmlDoc.OuterXml;
        }


    }

}
