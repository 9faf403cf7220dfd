/*
 * Keeps the department lines and sums their income plus coupons into a cached total. SetPercents
 * gives each line its share of that total, then sorts the list by percent. The cache is only
 * refilled while it is zero, so once it is nonzero, later changes to Lst do not affect it.
 */
using System;
using System.Collections.Generic;

namespace MidaLia
{
   public class CLstDeptIncome
   {
      public List<CDeptIncomeLine> Lst = new List<CDeptIncomeLine>();
      public CDeptIncomeLine GetDept(Int16 iDeptId)
      {
         return Lst.Find(x => x.iDeptId == iDeptId);
      }
      private void SetTotal()
      {
         for (int ix = 0; ix < Lst.Count; ix++)
         {
            CDeptIncomeLine DeptLine = Lst[ix];
            // Adds onto the existing _cTotal instead of starting from zero, so callers invoke it
            // only while _cTotal is zero.
            _cTotal = _cTotal + DeptLine.cCoupons + DeptLine.cIncome;
         }
      }
      public void SetPercents()
      {
         if (_cTotal == 0.0M)
            SetTotal();
         for (int ix = 0; ix < Lst.Count; ix++)
         {
            CDeptIncomeLine DeptLine = Lst[ix];
            // Example: with income 30, coupons 10 and a total of 200, the share is 100 * 40 / 200
            // = 20. An empty or all-zero list gives 0 instead of dividing by zero.
            DeptLine.cPercent = 100 * ( _cTotal == 0.0M ? 0.0M : (DeptLine.cIncome + DeptLine.cCoupons) / _cTotal);
         }
         // Sort uses CDeptIncomeLine.CompareTo, which orders ascending by cPercent.
         Lst.Sort();
      }
      private decimal _cTotal = 0.0M;
      public decimal cTotal
      {
         get
         {
            // An empty or all-zero list keeps the total at zero, so every read rescans Lst.
            if (_cTotal == 0.0M)
               SetTotal();
            return _cTotal;
         }

      }
      /// <summary>
      /// Summed afresh on each read and not cached, unlike cTotal.
      /// </summary>
      public decimal cTotalCoupons
      {
         get
         {
            decimal cTotal = 0;
            for (int ix = 0; ix < Lst.Count; ix++)
            {
               CDeptIncomeLine DeptLine = Lst[ix];
               cTotal += DeptLine.cCoupons;
            }
            return cTotal;
         }

      }
      public decimal cTotalIncome
      {
         get
         {
            decimal cTotal = 0;
            for (int ix = 0; ix < Lst.Count; ix++)
            {
               CDeptIncomeLine DeptLine = Lst[ix];
               cTotal += DeptLine.cIncome;
            }
            return cTotal;
         }

      }
   }
}
