using System;
using System.Text;

namespace EZCommon
{
    /// <summary>The SMS of the program: which numbers can take one.</summary>
    public class CSMS
    {
        /// <summary>True for a mobile number: 05X and 7 digits, or +972 5X and 7 digits, with or without '-', ' ', '(' and ')'.</summary>
        public bool CheckCellNo(string sTel)
        {
            if (sTel == null)
                return false;
            StringBuilder sb = new StringBuilder();
            foreach (char c in sTel)
            {
                if (char.IsDigit(c))
                    sb.Append(c);
                else if (c != '-' && c != ' ' && c != '(' && c != ')' && !(c == '+' && sb.Length == 0))
                    return false;
            }
            string sNo = sb.ToString();
            if (sNo.StartsWith("972"))
                sNo = "0" + sNo.Substring(3);
            return sNo.Length == 10 && sNo.StartsWith("05");
        }
    }
}
