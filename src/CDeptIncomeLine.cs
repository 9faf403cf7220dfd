/*
 * Holds one department's income and coupon amounts plus a percentage share. Equality and hashing
 * use only iDeptId, while ordering uses cPercent, so two lines can be equal yet sort apart.
 */
using System;

namespace MidaLia
{
   public class CDeptIncomeLine : IEquatable<CDeptIncomeLine>, IComparable<CDeptIncomeLine>
   {
      public Int16 iDeptId;
      public string sDeptName;
      public decimal cIncome;
      public decimal cCoupons;
      /// <summary>
      /// Computed on each read, so it always matches the current cIncome and cCoupons.
      /// </summary>
      public decimal cTotal
      {
         get
         {
            return cIncome + cCoupons;
         }
      }
      /// <summary>
      /// Filled in by CLstDeptIncome.SetPercents; until then it keeps its default of zero.
      /// </summary>
      public decimal cPercent;
      public override bool Equals(Object obj)
      {
         if (obj == null) return false;
         CDeptIncomeLine objAsDept = obj as CDeptIncomeLine;
         return Equals(objAsDept);

      }
      public bool Equals(CDeptIncomeLine other)
      {
         if ( other == null ) return false;
         return (this.iDeptId.Equals(other.iDeptId));
      }
      public override int GetHashCode()
      {
         // Built from the id alone, so it stays consistent with Equals.
         return Convert.ToInt32(iDeptId);
      }

      public int CompareTo(CDeptIncomeLine CompareDept)
      {
         // A null value means that this object is greater.
         if (CompareDept == null)
            return 1;

         // Orders ascending by percent, so the lowest share sorts first.
         return cPercent.CompareTo(CompareDept.cPercent);
      }

   }
}
