using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZBrain.HashExport
{
    /// <summary>
    /// The book keeping export: the tax documents of a property (InvoiceHeader) in a period, by their dates (dtStart up to
    /// before dtEnd) or by their numbers (after iStart up to iEnd), as one movement each, and the bank deposits after
    /// iDepositStart. Each book keeping program writes the movements in its own record (FormatMove) and file.
    /// </summary>
    public abstract class BCBookKeepingExport
    {
        /// <summary>A movement: its document, date, details, debit and credit accounts, amount and VAT.</summary>
        protected class CMove
        {
            public int iRef;
            public int iInvoiceType;
            public DateTime dtDate;
            public string sDetails = "";
            public string sAccDebit = "";
            public string sAccCredit = "";
            public decimal cAmount;
            public decimal cVat;
        }

        protected short _iItemId;
        protected CMdb _mdb;
        protected CBookKeepingExportParams _Params;
        protected string _sFileName;
        protected List<CMove> _lstMoves = new List<CMove>();
        /// <summary>The clients' accounts of the movements (account, name), for the clients list.</summary>
        protected SortedDictionary<string, string> _lstClients = new SortedDictionary<string, string>();
        private bool _bByLine;
        private DateTime _dtStart, _dtEnd;
        private int _iStart, _iEnd, _iDepositStart;

        public void StartParams(short iItemId, DateTime dtStart, DateTime dtEnd, int iDepositStart, BCDBInterface DBInterface, CBookKeepingExportParams Params)
        {
            _bByLine = false;
            _dtStart = dtStart.Date;
            _dtEnd = dtEnd.Date;
            Start(iItemId, iDepositStart, DBInterface, Params);
        }

        public void StartParams(short iItemId, int iStart, int iEnd, int iDepositStart, BCDBInterface DBInterface, CBookKeepingExportParams Params)
        {
            _bByLine = true;
            _iStart = iStart;
            _iEnd = iEnd;
            Start(iItemId, iDepositStart, DBInterface, Params);
        }

        private void Start(short iItemId, int iDepositStart, BCDBInterface DBInterface, CBookKeepingExportParams Params)
        {
            _iItemId = iItemId;
            _iDepositStart = iDepositStart;
            _mdb = ((CDBInterface)DBInterface).mdb;
            _Params = Params;
            _sFileName = Path.GetFileName(Params.sFileName.Replace('\\', '/'));
        }

        /// <summary>The movements of the period's documents (and deposits); false with sErr where they can't be read.</summary>
        public bool Fill(ref string sErr)
        {
            _lstMoves.Clear();
            _lstClients.Clear();
            try
            {
                string sSQL = "SELECT IH.iInvoiceId, IH.iInvoiceType, IH.dtDate, isnull(IH.cTotal, 0) AS cTotal, isnull(IH.cVat, 0) AS cVat, " +
                    "isnull(IH.iClientId, 0) AS iClientId, isnull(C.sFullName, '') AS sClientName FROM InvoiceHeader IH " +
                    "LEFT JOIN Clients C ON C.iClientId = IH.iClientId WHERE IH.iItemId = " + _iItemId.ToString() +
                    (_bByLine ? " AND IH.iInvoiceInternalKey > " + _iStart.ToString() + " AND IH.iInvoiceInternalKey <= " + _iEnd.ToString()
                              : " AND IH.dtDate >= '" + _dtStart.ToString("yyyy-MM-dd") + "' AND IH.dtDate < '" + _dtEnd.ToString("yyyy-MM-dd") + "'") +
                    " ORDER BY IH.iInvoiceInternalKey";
                DataSet ds = _mdb.ds(sSQL);
                if (ds == null)
                {
                    sErr = "InvoiceHeader";
                    return false;
                }
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    CMove m = new CMove();
                    m.iRef = Convert.ToInt32(dr["iInvoiceId"]);
                    m.iInvoiceType = Convert.ToInt32(dr["iInvoiceType"]);
                    m.dtDate = Convert.ToDateTime(dr["dtDate"]);
                    m.cAmount = Convert.ToDecimal(dr["cTotal"]);
                    m.cVat = Convert.ToDecimal(dr["cVat"]);
                    m.sDetails = dr["sClientName"].ToString();
                    string sClientAcc = ClientAccount(Convert.ToInt32(dr["iClientId"]), m.sDetails);
                    switch (m.iInvoiceType)
                    {
                    case (int)eInvoiceType_t.CashSale: // receipt: the cash box from the client
                        m.sAccDebit = _Params.sAccDebit2;
                        m.sAccCredit = sClientAcc;
                        break;
                    case (int)eInvoiceType_t.T: // invoice receipt: the cash box to the income
                        m.sAccDebit = _Params.sAccDebit2;
                        m.sAccCredit = _Params.sAccCredit2;
                        break;
                    case (int)eInvoiceType_t.CreditNote: // credit invoices (kept negative): the income back to the client, as positive figures
                        m.sAccDebit = _Params.sAccCredit2;
                        m.sAccCredit = sClientAcc;
                        m.cAmount = Math.Abs(m.cAmount);
                        m.cVat = Math.Abs(m.cVat);
                        break;
                    default: // invoices: the client to the income
                        m.sAccDebit = sClientAcc;
                        m.sAccCredit = _Params.sAccCredit2;
                        break;
                    }
                    _lstMoves.Add(m);
                }
                if (_Params.bExportBankDeposits)
                {
                    ds = _mdb.ds("SELECT D.iDepositId, D.dtDate, isnull(sum(DL.cAmount), 0) AS cAmount FROM Deposits D " +
                        "LEFT JOIN DepositLines DL ON DL.iItemId = D.iItemId AND DL.iDepositId = D.iDepositId WHERE D.iItemId = " + _iItemId.ToString() +
                        " AND D.iDepositId > " + _iDepositStart.ToString() + " GROUP BY D.iDepositId, D.dtDate ORDER BY D.iDepositId");
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        if (_Params.sAccBank == null)
                        {
                            sErr = "sAccBank";
                            return false;
                        }
                        CMove m = new CMove();
                        m.iRef = Convert.ToInt32(dr["iDepositId"]);
                        m.iInvoiceType = -2;
                        m.dtDate = Convert.ToDateTime(dr["dtDate"]);
                        m.cAmount = Convert.ToDecimal(dr["cAmount"]);
                        m.sDetails = "deposit";
                        m.sAccDebit = _Params.sAccBank;
                        m.sAccCredit = _Params.sAccDebit2;
                        _lstMoves.Add(m);
                    }
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("BCBookKeepingExport.Fill", ex);
                sErr = ex.Message;
                return false;
            }
            return true;
        }

        private string ClientAccount(int iClientId, string sClientName)
        {
            if (!_Params.bExportClientsList || iClientId == 0)
                return _Params.sAccDebit1;
            string sAcc = iClientId.ToString();
            _lstClients[sAcc] = sClientName;
            return sAcc;
        }

        /// <summary>Writes the movements, one record a line, to the export's file in sDirPath.</summary>
        public virtual bool WriteToFile(string sDirPath)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(sDirPath + "\\" + _sFileName, false, FileEncoding()))
                {
                    foreach (CMove m in _lstMoves)
                        sw.WriteLine(FormatMove(m));
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("BCBookKeepingExport.WriteToFile " + sDirPath, ex);
                return false;
            }
            return true;
        }

        protected abstract string FormatMove(CMove m);

        protected virtual Encoding FileEncoding()
        {
            return Encoding.GetEncoding(1255);
        }

        /// <summary>A fixed width field: cut to iLen, padded with sPad on the left (bLeft) or on the right.</summary>
        protected static string Fixed(string s, int iLen, bool bLeft, char cPad)
        {
            s = (s ?? "").Replace("\r", " ").Replace("\n", " ");
            if (s.Length > iLen)
                s = s.Substring(0, iLen);
            return bLeft ? s.PadLeft(iLen, cPad) : s.PadRight(iLen, cPad);
        }

        /// <summary>An amount with 2 decimals, right aligned in iLen (0: as long as it is).</summary>
        protected static string Money(decimal c, int iLen)
        {
            string s = c.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            return iLen == 0 ? s : Fixed(s, iLen, true, ' ');
        }
    }
}
