using System;
using EZCommon;

namespace EZdb
{
    /// <summary>A client's details: a row of Clients.</summary>
    public class CClient : BCClient
    {
        private CMdb _mdb;

        public string sFullName = "";
        public string sID = "";
        public string sTel1 = "";
        public string sTel2 = "";
        public string sEmailAdd = "";
        public string sAddress = "";
        public string sRemark = "";
        public DateTime dtBirth = new DateTime(2001, 1, 1);

        // the rest of the card, as the import fills it
        public string sTitle = "";
        public string sAddress2 = "";
        public string sZipCode = "";
        public string sFax = "";
        public string sRemark2 = "";
        public DateTime dtBirth2 = new DateTime(2001, 1, 1);
        public DateTime dtMarriage = new DateTime(2001, 1, 1);
        public DateTime dtNoNewsLetter = new DateTime(2001, 1, 1);
        public bool bActive = true;
        public bool bBlackList;
        public bool bNoNewsLetter;
        public bool bNoVat;
        public bool bVIP;
        public short iLang;
        public short iCountryId;
        public short iStatus;
        public int iFlag;

        public CClient(CMdb a_mdb)
        {
            _mdb = a_mdb;
        }
    }
}
