using System;

namespace EZMisc
{
    public static class CMisc
    {
        /// <summary>The program's "no date": 2000-01-01.</summary>
        public static DateTime dt20000101()
        {
            return new DateTime(2000, 1, 1);
        }

        public static decimal ToDecimal(object o)
        {
            try
            {
                if (o == null || o == DBNull.Value || o.ToString().Trim() == "") return 0;
                return Convert.ToDecimal(o);
            }
            catch { return 0; }
        }

        /// <summary>A date as the whole number yyyyMMdd.</summary>
        public static int ToInt32(DateTime dtDate)
        {
            return dtDate.Year * 10000 + dtDate.Month * 100 + dtDate.Day;
        }
    }
}
