using System;

namespace MidaLia.MyClasses
{
    /// <summary>
    /// One column of a report whose columns the user picks: its table alias, its column, its width,
    /// and whether its name is a metadata code (a prefix letter before the code's name).
    /// Kept in ParamsLong as "sTbl;sCol;iWidth;bMetaDataCode;sDisplayName", the columns split by '~' (CRptCols).
    /// </summary>
    public class CRptCol
    {
        public string sTbl = "";
        public string sCol = "";
        public int iWidth;
        public bool bMetaDataCode;
        public string sDisplayName = "";

        public override string ToString()
        {
            return sTbl + ";" + sCol + ";" + iWidth.ToString() + ";" + (bMetaDataCode ? "1" : "0") + ";" + sDisplayName;
        }

        public void FromString(string sValue)
        {
            string[] a = sValue.Split(Convert.ToChar(";"));
            sTbl = a[0];
            sCol = a.Length > 1 ? a[1] : "";
            try { iWidth = a.Length > 2 ? Convert.ToInt32(a[2]) : 0; }
            catch { iWidth = 0; }
            bMetaDataCode = a.Length > 3 && a[3] == "1";
            sDisplayName = a.Length > 4 ? a[4] : "";
        }
    }
}
