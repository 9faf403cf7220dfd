using System;
using EZMisc;

namespace EZdb
{
    /// <summary>A bank deposit (Deposits), sent to the online service.</summary>
    public class CDepositHeaderLine
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        public CWebService Service;
        public short iDepositId;
        public short iLineStatus;
        public DateTime dtDate;
        public int iUpdateBy;
        public short iHPIndex;

        public CDepositHeaderLine(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
        }

        /// <summary>Answers the deposit's number at the service.</summary>
        public int InsDeposit(short iItemId, short iResItemId, short a_iHPIndex)
        {
            return Service.InsDeposit(iItemId, iResItemId, iDepositId, iLineStatus, dtDate, iUpdateBy, a_iHPIndex);
        }
    }
}
