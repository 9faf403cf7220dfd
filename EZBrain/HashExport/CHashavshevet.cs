using System;
using System.IO;
using System.Text;
using EZCommon;
using EZMisc;

namespace EZBrain.HashExport
{
    /// <summary>
    /// Hashavshevet's movements file (MOVEIN.DOC, or MOVEIN.DAT in code page 862 with the Hebrew in visual order for its DOS
    /// version), in the fixed fields that MOVEIN.PRM describes and CShowMoveIn reads back: code 3, reference 9, reference 9,
    /// date 6 (ddMMyy), value date 6, batch 3, currency 3, details 22, debit accounts 2 x 8, credit accounts 2 x 8, then
    /// amounts of 12: debit 1 and 2, credit 1 and 2, the same four in foreign currency, VAT, and the quantity.
    /// With the clients list, HESHIN.DAT beside it (as HESHIN.PRM describes it): account 8, name 30 a client.
    /// </summary>
    public class CHashavshevet : BCBookKeepingExport
    {
        protected override string FormatMove(CMove m)
        {
            string sDate = m.dtDate.ToString("ddMMyy");
            return Fixed(m.iInvoiceType.ToString(), 3, false, ' ') + Fixed(m.iRef.ToString(), 9, true, '0') + Fixed("", 9, false, ' ') +
                sDate + sDate + Fixed("", 3, false, ' ') + "ILS" + Fixed(Heb(m.sDetails), 22, false, ' ') +
                Fixed(m.sAccDebit, 8, false, ' ') + Fixed("", 8, false, ' ') + Fixed(m.sAccCredit, 8, false, ' ') + Fixed("", 8, false, ' ') +
                Money(m.cAmount, 12) + Money(0, 12) + Money(m.cAmount, 12) + Money(0, 12) +
                Money(0, 12) + Money(0, 12) + Money(0, 12) + Money(0, 12) + Money(m.cVat, 12) + Money(1, 12);
        }

        protected override Encoding FileEncoding()
        {
            return _Params.bHashDos ? Encoding.GetEncoding(862) : Encoding.GetEncoding("ISO-8859-8-I");
        }

        public override bool WriteToFile(string sDirPath)
        {
            if (!base.WriteToFile(sDirPath))
                return false;
            if (!_Params.bExportClientsList)
                return true;
            try
            {
                using (StreamWriter sw = new StreamWriter(sDirPath + "\\HESHIN.DAT", false, FileEncoding()))
                {
                    foreach (var kvp in _lstClients)
                        sw.WriteLine(Fixed(kvp.Key, 8, false, ' ') + Fixed(Heb(kvp.Value), 30, false, ' '));
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CHashavshevet.WriteToFile HESHIN.DAT", ex);
                return false;
            }
            return true;
        }

        private string Heb(string s)
        {
            return _Params.bHashDos ? CStr.ReverseHeb(s) : s;
        }
    }
}
