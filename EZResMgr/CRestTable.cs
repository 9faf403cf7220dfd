using EZdb;
using EZMisc;

namespace EZResMgr
{
    /// <summary>A restaurant table and its state (RestaurantTblsStatus): to the online service where one is given, else to the local database.</summary>
    public class CRestTable
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        private CWebService _Service;
        public short iItemId;
        public short iTableId;
        public CRestTableInfo Table_Info = new CRestTableInfo();

        public CRestTable(CInfoToken a_Token, CMdb a_mdb, CWebService a_Service)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            _Service = a_Service;
        }

        public bool InsUpd()
        {
            if (_Service != null)
                return _Service.InsUpdRestTable(iItemId, iTableId, Table_Info.ToString()) > 0;
            return _mdb.InsUpdRow("RestaurantTblsStatus", 2, "iItemId,iTableId,sValue,dtRepl", iItemId, iTableId, Table_Info.ToString(), EZCommon.dt.Now());
        }
    }
}
