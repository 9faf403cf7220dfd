/*
 * Every overload here forwards, directly or through the private ones, to an eight-argument OpenRpt
 * that takes a token, a database, the report name, a has-dates flag, start and end dates,
 * open-args text and a line id. The overloads taking CSettings pull Token and mdb out of it. Each
 * overload fills in any argument its caller leaves out: the current time for dates, an empty
 * string for open args, and zero for the line id.
 */
using System;
using EZdb;
using EZInvoice;
using EZMisc;

namespace MidaLia.MyClasses
{
    public static partial class COpenRpts
    {
        /// <summary>
        /// Passes the has-dates flag as false, with DateTime.Now for both dates.
        /// </summary>
        public static void OpenRpt(CSettings _Settings, string a_sRpt)
        {
            OpenRpt(_Settings, a_sRpt, false, DateTime.Now, DateTime.Now);
        } // OpenRpt

        public static void OpenRpt(
                            CSettings _Settings,
                            string a_sRpt,
                            DateTime a_dtStart,
                            DateTime a_dtEnd
                        )
        {
            OpenRpt(_Settings, a_sRpt, true, a_dtStart, a_dtEnd);
        } // OpenRpt

        /// <summary>
        /// The only public CSettings overload that lets the caller supply open args.
        /// </summary>
        public static void OpenRpt(
                            CSettings _Settings,
                            string a_sRpt,
                            DateTime a_dtStart,
                            DateTime a_dtEnd,
                            string sOpenArgs
                        )
        {
            OpenRpt(_Settings, a_sRpt, true, a_dtStart, a_dtEnd, sOpenArgs);
        } // OpenRpt

        /// <summary>
        /// Fills open args with an empty string, then hands on to the CSettings unpacking overload.
        /// </summary>
        private static void OpenRpt(
                         CSettings _Settings,
                         string a_sRpt,
                         bool bHasDates,
                         DateTime dtStart,
                         DateTime dtEnd
                     )
        {
            OpenRpt(_Settings, a_sRpt, bHasDates, dtStart, dtEnd, "");
        } // OpenRpt

        /// <summary>
        /// Reads Token and mdb from the settings and passes a line id of 0.
        /// </summary>
        private static void OpenRpt(
                                 CSettings _Settings,
                                 string a_sRpt,
                                 bool bHasDates,
                                 DateTime dtStart,
                                 DateTime dtEnd,
                                 string sOpenArgs
                             )
        {
            OpenRpt(
                _Settings.Token, _Settings.mdb,
                a_sRpt, bHasDates, dtStart, dtEnd, sOpenArgs, 0);
        } // OpenRpt

        /// <summary>
        /// For callers holding a token and database but no CSettings.
        /// </summary>
        public static void OpenRpt(
                                 CInfoToken _Token, CMdb _mdb, string a_sRpt
                             )
        {
            OpenRpt(
                _Token, _mdb,
                a_sRpt, false, DateTime.Now, DateTime.Now, "", 0);
        } // OpenRpt

        public static void OpenRpt(
                                 CInfoToken _Token, CMdb _mdb, string a_sRpt,
                                 DateTime dtStart, DateTime dtEnd
                             )
        {
            OpenRpt(
                _Token, _mdb,
                a_sRpt, true, dtStart, dtEnd, "", 0);
        } // OpenRpt

        /// <summary>
        /// Unlike the other overloads without dates, this passes the has-dates flag as true, with
        /// DateTime.Now as both start and end.
        /// </summary>
        public static void OpenRpt(
                                 CSettings _Settings,
                                 string a_sRpt, int a_iAddsLineId
                             )
        {
            OpenRpt(
                _Settings.Token, _Settings.mdb,
                a_sRpt, true, DateTime.Now, DateTime.Now, "", a_iAddsLineId);
        } // OpenRpt
    }
}
