using System;
using EZCommon;
using EZdb;

namespace EZBrain.HashExport
{
    /// <summary>
    /// The book keeping export's settings of a property (Params of its invoice item): the program it is written for, the
    /// accounts of its movements (sAccDebit1: the clients' account of the invoices, sAccDebit2: the cash box of the
    /// receipts, sAccCredit2: the income), and what goes with the movements. sFileName: the file that the export writes.
    /// </summary>
    public class CBookKeepingExportParams
    {
        private CMdb _mdb;
        private short _iItemId;

        public eBookKeeperSoftware_t eBookKeeperSoftware = eBookKeeperSoftware_t.eHashavshevet;
        public eClientAcc_Mode_t eClientAcc_Mode = eClientAcc_Mode_t.eByClient;
        public bool bHashDos;
        public bool bExportBankDeposits;
        public bool bExportClientsList;
        public string sAccDebit1;
        public string sAccDebit2;
        public string sAccCredit2;
        public string sAccBank;
        public string sFileName = "";

        public CBookKeepingExportParams(BCDBInterface a_DBInterface, short a_iItemId)
        {
            _mdb = ((CDBInterface)a_DBInterface).mdb;
            _iItemId = a_iItemId;
        }

        /// <summary>Reads the settings; an account that isn't set stays null (the export asks for it).</summary>
        public void InitParams()
        {
            int i;
            if (int.TryParse(_mdb.GetParam(_iItemId, "iBookKeeperSoftware"), out i))
                eBookKeeperSoftware = (eBookKeeperSoftware_t)i;
            if (int.TryParse(_mdb.GetParam(_iItemId, "iClientAcc_Mode"), out i))
                eClientAcc_Mode = (eClientAcc_Mode_t)i;
            bHashDos = Flag("bHashDos");
            bExportBankDeposits = Flag("bExportBankDeposits");
            bExportClientsList = Flag("bExportClientsList");
            sAccDebit1 = Account("sAccDebit1");
            sAccDebit2 = Account("sAccDebit2");
            sAccCredit2 = Account("sAccCredit2");
            sAccBank = Account("sAccBank");
        }

        private bool Flag(string sParam)
        {
            string s = _mdb.GetParam(_iItemId, sParam);
            return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
        }

        private string Account(string sParam)
        {
            string s = _mdb.GetParam(_iItemId, sParam);
            return string.IsNullOrEmpty(s) ? null : s.Trim();
        }
    }
}
