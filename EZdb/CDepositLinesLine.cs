using EZMisc;

namespace EZdb
{
    /// <summary>A tender line (a cheque, cash) put in a bank deposit (DepositsLines), sent to the online service.</summary>
    public class CDepositLinesLine
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        public CWebService Service;
        public short iItemId;
        public short iDepositId;
        public int iInvoiceTenderLineId;
        public int iLineId;

        public CDepositLinesLine(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
        }

        public bool Upd()
        {
            return Service.UpdDepositLine(iItemId, iDepositId, iLineId, iInvoiceTenderLineId) > 0;
        }
    }
}
