/*
 * Builds fixed-width text records from invoice tender data. The header classes give a record code
 * and the number passed to their constructors to the shared CTaxDocHeader base. CTaxTenderLine is
 * filled from one row of data through Fill, and Format then turns it into a single line. Format
 * appends one field after another, padding each to a set width, so the order of the appends fixes
 * where each field sits in the line.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Data;
using EZCommon;

namespace MidaLia.MyClasses
{
    /// <summary>
    /// Each of the three header classes sets the same "C100" record code and differs from the
    /// others only by its type.
    /// </summary>
    class CTaxInvoiceHeader :CTaxDocHeader
    {
        public CTaxInvoiceHeader(string a_sHPNumber)
        {
            this.sHPNumber = a_sHPNumber;
            this.sRecordCode = "C100";
        }
    }

    class CTaxDepositHeader : CTaxDocHeader
    {
        public CTaxDepositHeader(string a_sHPNumber)
        {
            this.sHPNumber = a_sHPNumber;
            this.sRecordCode = "C100";
        }
    }

    class CInventoryHeader : CTaxDocHeader
    {
        public CInventoryHeader(string a_sHPNumber)
        {
            this.sHPNumber = a_sHPNumber;
            this.sRecordCode = "C100";
        }
    }
    class CTaxTenderLine
    {
        public short iItemId;
        public int iTenderId;
        public decimal cAmount;
        public string sDetails;
        public DateTime dtInvoice;
        public int iInvoiceInternalKey;
        public short iCurrency;
        /// <summary>
        /// Neither Fill overload writes iStatus, so it keeps this default of 1.
        /// </summary>
        public short iStatus = 1;
        public decimal _cExchangeRate; 

        public CTaxTenderLine()
        {  }

        /// <summary>
        /// Copies the row's columns by name. A missing column or a value that can't be converted
        /// throws. Unlike the DataRowView overload, this one keeps cAmount's sign.
        /// </summary>
        public void Fill(DataRow dr, decimal cVat)
        {
            this.iItemId = Convert.ToInt16(dr["iItemId"]);
            this.iTenderId = Convert.ToInt32(dr["iTenderId"]);
            this.cAmount = Convert.ToDecimal(dr["cAmount"]);
            this.sDetails = Convert.ToString(dr["sDetails"]);
            this.dtInvoice = Convert.ToDateTime(dr["dtInvoice"]);
            this.iInvoiceInternalKey = Convert.ToInt32(dr["iInvoiceInternalKey"]);
            this.iCurrency = Convert.ToInt16(dr["iCurrency"]);
            this._cExchangeRate = Convert.ToDecimal(dr["cExchangeRate"]);
        }
        public void Fill(DataRowView dr, decimal cVat)
        {
            this.iItemId = Convert.ToInt16(dr["iItemId"]);
            this.iTenderId = Convert.ToInt32(dr["iTenderId"]);
            Int16 iInvoiceType = 0;
            iInvoiceType = Convert.ToInt16(dr["iInvoiceType"]);
            // When iInvoiceType is 3, the amount is stored without its sign, so -150.00 becomes
            // 150.00. Any other type keeps the value as read.
            this.cAmount = iInvoiceType == 3 ? (Math.Abs(Convert.ToDecimal(dr["cAmount"]))) :
            Convert.ToDecimal(dr["cAmount"]);
            this.sDetails = Convert.ToString(dr["sDetails"]);
            this.dtInvoice = Convert.ToDateTime(dr["dtInvoice"]);
            this.iInvoiceInternalKey = Convert.ToInt32(dr["iInvoiceInternalKey"]);
            this.iCurrency = Convert.ToInt16(dr["iCurrency"]);
            this._cExchangeRate = Convert.ToDecimal(dr["cExchangeRate"]);
        }
        /// <summary>
        /// Appends the fields in a fixed order. The first is the literal "D120", then counter,
        /// number, type code, invoice id and line number follow, each zero-padded to its width.
        /// Next come the tender code, the cheque fields, the amount, the card fields, the item,
        /// date and key, and finally 60 spaces.
        /// </summary>
        public string Format(int iLineCounter, int iLine, string sHPNumber, int iInvoiceId, int iInvoiceType, decimal cVat)
        {
            string sRes = "";

            // Split always returns at least one element, so aDetails[0] exists even when sDetails
            // is empty. Higher indexes may not exist.
            string[] aDetails = this.sDetails.Split(Convert.ToChar(";"));

            sRes += "D120";
            sRes += EZCommon.CStr.Format(iLineCounter, 9, "0");
            sRes += EZCommon.CStr.Format(sHPNumber, 9, "0");
            // The value -2 is checked before the enum switch and gives "420". Any type not matched
            // below adds nothing here.
            if (iInvoiceType == -2)
                sRes += "420";
            else
            {
                switch ((EZCommon.eInvoiceType_t)iInvoiceType)
                {
                    case eInvoiceType_t.InvoiceFS:
                        {
                            sRes += "305";
                            break;
                        }
                    case eInvoiceType_t.CreditNote:
                        {
                            sRes += "330";
                            break;
                        }
                    case eInvoiceType_t.CashSale:
                        {
                            sRes += "400";
                            break;
                        }
                    case eInvoiceType_t.T:
                        {
                            sRes += "320";
                            break;
                        }

                }
            }
            sRes += EZCommon.CStr.Format(iInvoiceId, 20, "0");
            sRes += EZCommon.CStr.Format(iLine, 4, "0");
            // The stored tender id is read as the enum. Any value other than the four listed is
            // written as "9".
            switch ((EZCommon.eTenderType_t)iTenderId)
            {
                case EZCommon.eTenderType_t.Cash:
                    {
                        sRes += "1";
                        break;
                    }
                case eTenderType_t.Cheque:
                    {
                        sRes += "2";
                        break;
                    }
                case eTenderType_t.Card:
                    {
                        sRes += "3";
                        break;
                    }
                case eTenderType_t.Credit:
                    {
                        sRes += "4";
                        break;
                    }
                default:
                    {
                        sRes += "9";
                        break;

                    }
            }

            // Details parts 1, 2, 0 and 3 are written in that order. A part that is empty or
            // missing, where the index throws, is replaced by "1".
            if (iTenderId == (short)EZCommon.eTenderType_t.Cheque)
            {
                string strDetailsPart;
                try
                {
                    strDetailsPart = aDetails[1];
                    if (strDetailsPart == "")
                        strDetailsPart = "1";
                }
                catch { strDetailsPart = "1"; }
                sRes += EZCommon.CStr.Format(strDetailsPart, 10, "0");
                //cheque bank branch
                try
                {
                    strDetailsPart = aDetails[2];
                    if (strDetailsPart == "")
                        strDetailsPart = "1";
                }
                catch { strDetailsPart = "1"; }
                sRes += EZCommon.CStr.Format(strDetailsPart, 10, "0");
                //cheque id
                try
                {
                    strDetailsPart = aDetails[0];
                    if (strDetailsPart == "")
                        strDetailsPart = "1";
                }
                catch { strDetailsPart = "1"; }

                sRes += EZCommon.CStr.Format(strDetailsPart, 15, "0");
                //Cheque acount
                int iChequeNo = 1;
                try
                {
                    string strChequeNo = "1";
                    // Slashes and backslashes are removed, and only the last 8 characters are
                    // kept. For example "12/345\678901" becomes "12345678901", then "45678901". If
                    // the part is missing or isn't numeric, the number falls back to 1.
                    strChequeNo = aDetails[3].Replace(@"\", "").Replace("/", "");
                    if (strChequeNo.Length > 8)
                        strChequeNo = strChequeNo.Substring(strChequeNo.Length - 8);

                    iChequeNo = Convert.ToInt32(strChequeNo);

                }
                catch { iChequeNo = 1; }
                sRes += EZCommon.CStr.Format(iChequeNo.ToString(), 10, "0");
                try
                {
                    // Part 4 is parsed as a date. If it is missing or can't be parsed, the date
                    // falls back to 2001-01-01.
                    sRes += EZCommon.CStr.FormatDate(Convert.ToDateTime(aDetails[4]));
                }
                catch { sRes += EZCommon.CStr.FormatDate(Convert.ToDateTime("2001-01-01")); }
            }
            else
            {
                //cheque bank code
                sRes += EZCommon.CStr.Format("0", 10, "0");
                //cheque bank branch
                sRes += EZCommon.CStr.Format("0", 10, "0");
                //cheque id
                sRes += EZCommon.CStr.Format("0", 15, "0");
                //Cheque acount
                sRes += EZCommon.CStr.Format("0", 10, "0");
                //issue date
                sRes += EZCommon.CStr.Format("0", 8, "0");
            }
            // The amount is formatted through the decimal overload of CStr.Format, with a width of
            // 15.
            sRes += EZCommon.CStr.Format(this.cAmount, 15);
            // For card tenders, details part 0 fills the one-character type field. Part 1 fills
            // the flag and falls back to "0" when there is only one part. Other tenders write "0"
            // and "1" in these fields instead.
            if (iTenderId == (short)EZCommon.eTenderType_t.Card)
            {
                //card type
                sRes += EZCommon.CStr.Format(aDetails[0], 1, " ");
                //terminal number
                sRes += EZCommon.CStr.Format(" ", 20, " ");
                //card foreign/local flag
                sRes += EZCommon.CStr.Format(aDetails.Length > 1 ? aDetails[1] : "0", 1, "0");
            }
            else
            {
                //card type
                sRes += EZCommon.CStr.Format("0", 1, " ");
                //terminal number
                sRes += EZCommon.CStr.Format(" ", 20, " ");
                // Local Bank
                sRes += EZCommon.CStr.Format("1", 1, "0");
            }
            // The short item id is cast to int so that the integer padding overload formats it.
            sRes += EZCommon.CStr.Format((int)this.iItemId, 7, "0");

            sRes += EZCommon.CStr.FormatDate(this.dtInvoice);
            sRes += EZCommon.CStr.Format(this.iInvoiceInternalKey, 7, "0");
            // Ends the line with 60 blank characters.
            sRes += EZCommon.CStr.Format("", 60, " ");
            return sRes;
        }
    }
}
