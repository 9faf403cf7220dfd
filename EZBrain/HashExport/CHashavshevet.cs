using System;
using System.IO;
using EZCommon;
using EZMisc;

namespace EZBrain.HashExport
{
    /// <summary>
    /// Hashavshevet's movements file (MOVEIN.DOC, or MOVEIN.DAT for its DOS version, with the Hebrew in visual order), in
    /// the fixed fields that MOVEIN.PRM describes: reference 9, date 8 (dd/MM/yy), details 22, debit account 8, credit
    /// account 8, amount 12, VAT 12. With the clients list, HESHIN.DAT beside it: account 8, name 30 a client.
    /// </summary>
    public class CHashavshevet : BCBookKeepingExport
    {
        protected override string FormatMove(CMove m)
        {
            return Fixed(m.iRef.ToString(), 9, true, '0') + m.dtDate.ToString("dd/MM/yy") +
                Fixed(Heb(m.sDetails), 22, false, ' ') + Fixed(m.sAccDebit, 8, false, ' ') + Fixed(m.sAccCredit, 8, false, ' ') +
                Money(m.cAmount, 12) + Money(m.cVat, 12);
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
