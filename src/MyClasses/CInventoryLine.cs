using EZCommon;
using EZMisc;

namespace MidaLia.MyClasses
{
    /// <summary>An extra kept in stock, as the open format lists it (M100): its stock at the start, what came in and went out in the period, its cost.</summary>
    class CInventoryLine
    {
        public short iItemId;
        public short iExtraId;
        public string sDesc = "";
        public string sBarcode = "";
        public decimal cUnitCost;
        public int iStock;
        public int iInventoryIn;
        public int iInventoryOut;

        public string sKey
        {
            get { return iItemId.ToString() + "~" + iExtraId.ToString(); }
        }

        /// <summary>The stock record (M100) in the open format's 298 places.</summary>
        public string Format(CInfoToken Token, int iLineCounter, string sHPNumber)
        {
            string sRes = "M100";
            sRes += CStr.Format(iLineCounter, 9, "0");
            sRes += CStr.Format(sHPNumber, 9, "0");
            sRes += CStr.Format(sBarcode, 20, " ");             // universal catalogue number
            sRes += CStr.Format("", 20, " ");                   // supplier's catalogue number
            sRes += CStr.Format(iExtraId.ToString(), 20, " ");  // internal catalogue number
            sRes += CStr.Format(sDesc, 50, " ");
            sRes += CStr.Format("", 10, " ");                   // class code
            sRes += CStr.Format("", 30, " ");                   // class
            sRes += CStr.Format("", 20, " ");                   // unit
            sRes += CStr.Format((decimal)iStock, 12);
            sRes += CStr.Format((decimal)iInventoryIn, 12);
            sRes += CStr.Format((decimal)iInventoryOut, 12);
            sRes += CStr.Format(cUnitCost * (iStock + iInventoryIn - iInventoryOut), 10);
            sRes += CStr.Format(cUnitCost * (iStock + iInventoryIn - iInventoryOut), 10);
            sRes += CStr.Format("", 50, " ");
            return sRes;
        }
    }
}
