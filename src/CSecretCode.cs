/*
 * Builds a token by joining its inputs into one string, hashing the UTF-16 bytes with MD5, and
 * writing each of the 16 hash bytes as an unpadded decimal number.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace MidaLia
{
    public static class CSecretCode
    {
        public static string CreateToken(string sAccessCode, string sUsrName, string sPwd, string sServiceName)
        {
            return _CreateToken(sAccessCode + sUsrName + sPwd + sServiceName);
        }

        public static string CreateToken(short iItemId, bool bOnLine, string sUsrName, string sPwd, string sServiceName)
        {
            // Online adds 1 before the remainder mod 7 is taken. Example: item 20 online becomes
            // 21, remainder 0, prefix "021".
            if (bOnLine)
                iItemId += 1;

            int Rest;
            Math.DivRem(iItemId, 7, out Rest);

            return _CreateToken(Rest.ToString() + iItemId.ToString() + sUsrName + sPwd + sServiceName);
        }

        static string _CreateToken(string sPreToken)
        {
            Encoder enc = System.Text.Encoding.Unicode.GetEncoder();

            byte[] unicodeText = new byte[sPreToken.Length * 2];
            enc.GetBytes(sPreToken.ToCharArray(), 0, sPreToken.Length, unicodeText, 0, true);

            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] Token = md5.ComputeHash(unicodeText);

            StringBuilder s = new StringBuilder();

            // Each byte gives 1 to 3 digits, so the token is 16 to 48 characters long.
            for (int i = 0; i < Token.Length; i++)
                s.Append(Token[i].ToString());

            return s.ToString();
        }
    }
}
