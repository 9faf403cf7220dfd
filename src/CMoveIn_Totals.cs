/*
 * Sums signed balances per account from movement lines: debits count as positive and credits as
 * negative.
 */
using System;
using System.Collections;

namespace MidaLia
{
    public class CMoveIn_Totals
    {
        /// <summary>
        /// These two lists are parallel: the amount at each index belongs to the account name at
        /// the same index.
        /// </summary>
        public ArrayList lstsAcc = new ArrayList();
        public ArrayList lstcAcc = new ArrayList();

        /// <summary>
        /// IndexOf uses string equality. A new account gets a boxed 0, and Convert.ToDecimal turns
        /// it into a decimal before each addition. Example: a debit of 100 and then a credit of 30
        /// on one account leave 70.
        /// </summary>
        private void Add(string sAcc, decimal cAcc)
        {
            int iIdx = -1;
            iIdx = lstsAcc.IndexOf(sAcc);
            if(iIdx == -1)
            {
                lstsAcc.Add(sAcc);
                lstcAcc.Add(0);
                iIdx = lstsAcc.Count - 1;
            }

            lstcAcc[iIdx] = System.Convert.ToDecimal(lstcAcc[iIdx]) + cAcc;
        }
        /// <summary>
        /// Zero amounts are skipped, so an unused account slot never adds an entry.
        /// </summary>
        public void Add(CMoveInLine Line)
        {
            if(Line.cAccDebit1 != 0)
                Add(Line.sAccDebit1, Line.cAccDebit1);
            
            if (Line.cAccDebit2 != 0)
                Add(Line.sAccDebit2, Line.cAccDebit2);
            
            if (Line.cAccCredit1 != 0)
                Add(Line.sAccCredit1, -1 * Line.cAccCredit1);
            
            if (Line.cAccCredit2 != 0)
                Add(Line.sAccCredit2, -1 * Line.cAccCredit2);
        }
    }
}
