/*
 * Holds a single exported movement line with up to two debit and two credit accounts, each with a
 * local and a foreign amount.
 */
using System;

namespace MidaLia
{
    public class CMoveInLine
    {
        public string sLineCode;
        public string sRef1;
        public string sRef2;
        public DateTime dtRef;
        public string sCurrency;
        public string sDetails;
        public string sAccDebit1;
        public string sAccDebit2;
        public string sAccCredit1;
        public string sAccCredit2;
        /// <summary>
        /// CMoveIn_Totals.Add adds the debit amounts and subtracts the credit amounts. It skips any
        /// amount that is zero.
        /// </summary>
        public decimal cAccDebit1;
        public decimal cAccDebit2;
        public decimal cAccCredit1;
        public decimal cAccCredit2;
        public decimal cAccDebit1_Forign;
        public decimal cAccDebit2_Forign;
        public decimal cAccCredit1_Forign;
        public decimal cAccCredit2_Forign;
        public Int16 iQty;

     }
}
