using System;
using System.Data;
using EZdb;
using EZMisc;

namespace EZInvoice
{
    /// <summary>A count of a cash box (KupaRpt): loaded by its key, shown as XML (the KupaRpt sheet's NewDataSet/Table), deleted.</summary>
    public class CKupaRptHeader
    {
        public CMdb _mdb;
        public CWebService _Service;
        public short iItemId;
        public int iInternalKey;
        private DataSet _ds;

        public bool LoadFromDB(short a_iItemId, int a_iInternalKey)
        {
            iItemId = a_iItemId;
            iInternalKey = a_iInternalKey;
            try
            {
                _ds = _mdb.ds("SELECT * FROM KupaRpt WHERE iItemId = " + iItemId + " AND iInternalKey = " + iInternalKey);
                return _ds.Tables[0].Rows.Count > 0;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CKupaRptHeader.LoadFromDB", ex);
                return false;
            }
        }

        public string sXML(CInfoToken _Token)
        {
            if (_ds == null) return "<NewDataSet></NewDataSet>";
            _ds.DataSetName = "NewDataSet";
            return _ds.GetXml();
        }

        /// <summary>Deletes the count (a tablet's replication then carries it to the service).</summary>
        public bool Del()
        {
            return _mdb.ExecuteSQL("DELETE FROM KupaRpt WHERE iItemId = " + iItemId + " AND iInternalKey = " + iInternalKey);
        }
    }
}
