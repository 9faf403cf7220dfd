/*
 * Holds the values of the BookKeepingExport row whose iItemId is the token's iInvoiceItemId; that
 * one key is used for both reading and writing. LoadFromDB copies the row into the public fields.
 * When there is no row, it leaves the fields as they are and returns false. The caller then
 * changes the fields, and UpsertDB writes all of them back: it updates the row when one exists and
 * inserts it otherwise. The field initializers are the values a property with no row starts from.
 */
using System;
using System.Data;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    /// <summary>
    /// The record of a property's last book keeping export (table BookKeepingExport, a row a property): how it went (by
    /// the documents' numbers or dates), its range of documents and deposits, and the numerator of its files.
    /// </summary>
    public class CBookKeepingExport
    {
        private CInfoToken _Token;
        private CMdb _mdb;

        public eBookKeepingExport_t eBookKeepingExport = eBookKeepingExport_t.ByLine;
        public int iHashFileNumerator;
        public int iLastExport_Start;
        public int iLastExport_End;
        /// <summary>
        /// These are the defaults until LoadFromDB reads a row; a first UpsertDB writes them
        /// unchanged.
        /// </summary>
        public DateTime dtLastExport_Start = new DateTime(2000, 1, 1);
        public DateTime dtLastExport_End = new DateTime(2000, 1, 1);
        public int iLastDepositExport_Start;
        public int iLastDepositExport_End;

        public CBookKeepingExport(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
        }

        public bool LoadFromDB()
        {
            DataSet ds = _mdb.ds("SELECT * FROM BookKeepingExport WHERE iItemId = " + _Token.iInvoiceItemId.ToString());
            // When there is no row, the fields keep their current values and the result is false.
            if (ds == null || ds.Tables[0].Rows.Count == 0)
                return false;
            DataRow dr = ds.Tables[0].Rows[0];
            // Convert throws on a DBNull value, so each column read here must hold a value.
            eBookKeepingExport = (eBookKeepingExport_t)Convert.ToInt32(dr["iBookKeepingExport"]);
            iHashFileNumerator = Convert.ToInt32(dr["iHashFileNumerator"]);
            iLastExport_Start = Convert.ToInt32(dr["iLastExport_Start"]);
            iLastExport_End = Convert.ToInt32(dr["iLastExport_End"]);
            dtLastExport_Start = Convert.ToDateTime(dr["dtLastExport_Start"]);
            dtLastExport_End = Convert.ToDateTime(dr["dtLastExport_End"]);
            iLastDepositExport_Start = Convert.ToInt32(dr["iLastDepositExport_Start"]);
            iLastDepositExport_End = Convert.ToInt32(dr["iLastDepositExport_End"]);
            return true;
        }

        public bool UpsertDB()
        {
            string sCols = "iBookKeepingExport = @iBookKeepingExport, iHashFileNumerator = @iHashFileNumerator, iLastExport_Start = @iLastExport_Start, " +
                "iLastExport_End = @iLastExport_End, dtLastExport_Start = @dtLastExport_Start, dtLastExport_End = @dtLastExport_End, " +
                "iLastDepositExport_Start = @iLastDepositExport_Start, iLastDepositExport_End = @iLastDepositExport_End, dtUpdate = @dtUpdate";
            // The count chooses between UPDATE and INSERT. Both statements take the same
            // parameters, so sCols, the INSERT column list and the VALUES list must name the same
            // columns.
            string sSQL = _mdb.ExecuteIntScalar("SELECT count(*) FROM BookKeepingExport WHERE iItemId = " + _Token.iInvoiceItemId.ToString()) > 0
                ? "UPDATE BookKeepingExport SET " + sCols + " WHERE iItemId = @iItemId"
                : "INSERT INTO BookKeepingExport (iItemId, iBookKeepingExport, iHashFileNumerator, iLastExport_Start, iLastExport_End, dtLastExport_Start, " +
                  "dtLastExport_End, iLastDepositExport_Start, iLastDepositExport_End, dtUpdate) VALUES (@iItemId, @iBookKeepingExport, @iHashFileNumerator, " +
                  "@iLastExport_Start, @iLastExport_End, @dtLastExport_Start, @dtLastExport_End, @iLastDepositExport_Start, @iLastDepositExport_End, @dtUpdate)";
            // The enum is sent as smallint and read back with Convert.ToInt32 in LoadFromDB.
            // dtUpdate gets the current time from dt.Now and is never read back into a field.
            return _mdb.ExecuteNonQuery(sSQL,
                new EzSqlParam(SqlDbType.SmallInt, _Token.iInvoiceItemId, "@iItemId"),
                new EzSqlParam(SqlDbType.SmallInt, (short)eBookKeepingExport, "@iBookKeepingExport"),
                new EzSqlParam(SqlDbType.Int, iHashFileNumerator, "@iHashFileNumerator"),
                new EzSqlParam(SqlDbType.Int, iLastExport_Start, "@iLastExport_Start"),
                new EzSqlParam(SqlDbType.Int, iLastExport_End, "@iLastExport_End"),
                new EzSqlParam(SqlDbType.DateTime, dtLastExport_Start, "@dtLastExport_Start"),
                new EzSqlParam(SqlDbType.DateTime, dtLastExport_End, "@dtLastExport_End"),
                new EzSqlParam(SqlDbType.Int, iLastDepositExport_Start, "@iLastDepositExport_Start"),
                new EzSqlParam(SqlDbType.Int, iLastDepositExport_End, "@iLastDepositExport_End"),
                new EzSqlParam(SqlDbType.DateTime, EZCommon.dt.Now(), "@dtUpdate"));
        }
    }
}
