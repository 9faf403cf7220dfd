using System;

namespace EZInvoice
{
    /// <summary>
    /// A line of a property owner's monthly account that an invoice bills, as the owner's report hands it:
    /// "iItemId^iOrderId^iLineId^cAmount^sDesc" (FromString).
    /// </summary>
    public class CPropertyOwner_ForInvoice_Line
    {
        public short iItemId;
        public int iOrderId;
        public int iLineId;
        public decimal cAmount;
        public string sDesc = "";

        public void FromString(string sLine)
        {
            string[] as1 = (sLine ?? "").Split('^');
            if (as1.Length > 0) short.TryParse(as1[0], out iItemId);
            if (as1.Length > 1) int.TryParse(as1[1], out iOrderId);
            if (as1.Length > 2) int.TryParse(as1[2], out iLineId);
            if (as1.Length > 3) decimal.TryParse(as1[3], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out cAmount);
            if (as1.Length > 4) sDesc = as1[4];
        }
    }
}
