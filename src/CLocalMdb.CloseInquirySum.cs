/*
 * Builds a report data set that summarizes closed inquiries by reason, for one parent item and a
 * date range. A stored query returns a sum for each next-status id. Each id is turned into a
 * description from the status table, or into a translated missing-reason text when the id is zero.
 * The result always holds one table with fixed columns, and that table is empty when the query
 * returns no rows.
 */
namespace MidaLia
{
    public static partial class CLocalMdb
    {
        public enum eDataSource_t
        {
            ALL = 0,
            Reservations = 1,
            CashRegistry = 2,
            /// <summary>
            /// Both has the same value as ALL, so the two names compare equal.
            /// </summary>
            Both = ALL,
        };

        public enum eSendSmsEMailType_t
        {
            All = 0,
            All_But_Activity = 1,
            ActivityOnly = 2
        };

        public static System.Data.DataSet dsRptCloseInquirySum(EZdb.CMdb mdb, EZMisc.CInfoToken Token, System.DateTime dtStart, System.DateTime dtEnd)
        {
            // The query text is the 45th '~'-separated entry of the "Misc" set. Its placeholders
            // take the parent item id and the two dates as yyyy-MM-dd.
            string sQuery = mdb.SQLQuery("Misc").Split('~')[44];
            sQuery = string.Format(sQuery, Token.iParentItemId, dtStart.ToString("yyyy-MM-dd"), dtEnd.ToString("yyyy-MM-dd"));
            System.Data.DataSet dsData = mdb.ds(sQuery);
            System.Data.DataTable dtData = new System.Data.DataTable("Table");
            dtData.Columns.Add("sReason", typeof(string));
            dtData.Columns.Add("iQty", typeof(int));
            dtData.Columns.Add("iReason", typeof(int));
            dtData.Columns.Add("dtStart", typeof(System.DateTime));
            dtData.Columns.Add("dtEnd", typeof(System.DateTime));
            System.Data.DataSet ds = new System.Data.DataSet();
            ds.Tables.Add(dtData);
            if (dsData != null && dsData.Tables != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
            {
                // The reasons are loaded once before the loop, so each row is matched in memory.
                System.Data.DataSet dsReasons = mdb.ds("SELECT iStatusId, sDesc FROM tblStatus where sTblName = 'MarketingLines.Reasons'");
                foreach (System.Data.DataRow r in dsData.Tables[0].Rows)
                {
                    string sReason = string.Empty;
                    // A status of 0 skips the lookup and gets the translated text instead.
                    if (r["iNextStatus"].ToString() == "0")
                    {
                        sReason = Token.Dictionary.Translate("MissingReason", Token.eLang);
                    }
                    else if (dsReasons != null && dsReasons.Tables != null && dsReasons.Tables.Count > 0 && dsReasons.Tables[0].Rows.Count > 0)
                    {
                        System.Data.DataRow[] rr = dsReasons.Tables[0].Select("iStatusId = " + r["iNextStatus"].ToString());
                        // When no status matches, sReason stays empty but the row is still added.
                        if (rr != null && rr.Length > 0)
                            sReason = rr[0]["sDesc"].ToString();
                    }
                    // Every row carries the requested range, and iSum is stored as iQty.
                    dtData.Rows.Add(sReason, r["iSum"], r["iNextStatus"], dtStart, dtEnd);
                }
            }
            return ds;
        }
    } // class CLocalMdb
} // namespace MidaLia
