// Stand-in for a server: the maker's online service (EZdb.CWebService, a web service that the program calls to
// store and read its data on line). Here nothing leaves the machine: the calls that store data keep it in an
// in-memory store of the stand-in's own (one DataSet for the process); sign-in and licence calls always refuse.
using System;
using System.Data;
using EZMisc;

namespace EZdb
{
    public class CWebService
    {
        private static readonly object _oLock = new object();
        private static DataSet _dsStore = new DataSet("CWebService");

        private CInfoToken _Token;

        public CWebService(CInfoToken a_Token)
        {
            _Token = a_Token;
        }

        /// <summary>The table sTable of the store, made with the columns given where it is new.</summary>
        private static DataTable Table(string sTable, params string[] aCols)
        {
            DataTable tbl = _dsStore.Tables[sTable];
            if (tbl == null)
            {
                tbl = _dsStore.Tables.Add(sTable);
                foreach (string sCol in aCols)
                    tbl.Columns.Add(sCol, typeof(object));
            }
            return tbl;
        }

        /// <summary>The rows that the store keeps in sTable (a copy); an empty table where it keeps none.</summary>
        public static DataTable dsStored(string sTable)
        {
            lock (_oLock)
            {
                DataTable tbl = _dsStore.Tables[sTable];
                return tbl == null ? new DataTable(sTable) : tbl.Copy();
            }
        }
    }
}
