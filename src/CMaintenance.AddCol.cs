namespace MidaLia
{
    partial class CMaintenance
    {
        /// <summary>
        /// The maintenance of a new version (or of a first run, or of one that failed): the schema is the version's own
        /// (Blank.sdf), so what is left is the fixed data that a database lacks (months, countries, expense types), put in once.
        /// </summary>
        public bool AddCol(string sVer, Form1 Frm)
        {
            bool bRetVal = FillUpSomeData(sVer, Frm);
            // The progress message is cleared whether or not the fill succeeded; only a failure is
            // logged.
            Frm.DisplaySimpleProgressMsg("", false);
            if (!bRetVal)
                EZMisc.CLogger.LogErr("CMaintenance.AddCol " + sVer + ": FillUpSomeData failed");
            return bRetVal;
        }
    }
}
