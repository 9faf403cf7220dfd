/*
 * Keeps report columns keyed by sCol and turns the set into one "~"-joined string of each column's
 * text, then parses it back column by column.
 */
using System;
using System.Collections.Generic;

namespace MidaLia.MyClasses
{
    public class CRptCols
    {
        public Dictionary<string, CRptCol> lstColls = new Dictionary<string, CRptCol>();

        public override string ToString()
        {
            string sOut = "";

            foreach (KeyValuePair<string, CRptCol> oCol in lstColls)
            {
                // The tilde goes only between entries, so an empty dictionary yields "".
                if (sOut.Length > 0)
                {
                    sOut +="~";
                }
                sOut += oCol.Value.ToString();
            }
            return sOut;
        }
        public void FromString(string sValue)
        {
            CRptCol oCol;
            // Empty segments are dropped, so "a~~b" gives two columns.
            string[] asCols = sValue.Split(new char[] { Convert.ToChar("~") }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < asCols.Length; i++)
            {
                oCol = new CRptCol();
                oCol.FromString(asCols[i]);
                // Add throws on a repeated sCol, and existing entries stay, so parsing appends to
                // them.
                lstColls.Add(oCol.sCol, oCol);
            }
        }

    }
}
