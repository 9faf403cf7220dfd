/*
 * Moves records created or changed while the application ran offline into the online system, and
 * renumbers local keys so they cannot clash with server keys. ReplByLocal_Create_Upd_Orders works
 * in two phases. First it shifts the keys of flagged clients, orders, reservation lines, extra
 * lines and invoices in the local database through the UpdNewKey_* methods, which carry each new
 * key into every dependent table. Then it switches the token online and pushes clients, orders and
 * invoices to the web service through the Replicate_* methods, which map local keys to server keys
 * and rename or delete the local copies. A single bSuccess flag runs through every step, so the
 * first failure skips all later steps and puts the token back into offline mode.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Collections;

using EZMisc;
using EZCommon;
using EZResMgr;
using EZdb;

namespace MidaLia
{
    /// <summary>
    /// Holds one replication run: the token (whose app mode it switches), the local database and
    /// the cutoff time. Rows whose dtRepl is at or after the cutoff, or that are flagged
    /// bForceOffLine, are treated as offline work.
    /// </summary>
    class CReplByLocal2
    {
        /// <summary>
        /// Session token. Its eAppMode decides whether a web service is created here, and it is set
        /// to OnLine before the push phase and back to OffLine when a run fails. GetItem(...) on it
        /// supplies the parent item id and the invoice item id used when a key is carried into
        /// client and invoice tables.
        /// </summary>
        private CInfoToken _Token;
        private EZdb.CMdb _mdb;
        DateTime _dtStart;
        /// <summary>
        /// Web service client. It stays null for an instance built in offline mode until the push
        /// phase of ReplByLocal_Create_Upd_Orders creates one.
        /// </summary>
        private EZdb.CWebService _Service = null;
        /// <summary>
        /// Built once in the constructor from the local database and whatever service existed at
        /// that point. Replicate_Clients casts it to BCDBInterface to fill clients. A service
        /// created later is not passed into it.
        /// </summary>
        private EZdb.CDBInterface _DBInterface = null;
        /// <summary>
        /// Transaction number stamped on every ReplicationLogEntity of this run. It is set on each
        /// call to ReplByLocal_Create_Upd_Orders to one more than the largest number in
        /// OffLineToOnLineLog.
        /// </summary>
        private Int16 _iTransId;

        ArrayList lstOffLineEntities;
        /// <summary>
        /// Stores its arguments and creates the service only in online mode. An instance built in
        /// offline mode therefore has a null _Service until the first phase of
        /// ReplByLocal_Create_Upd_Orders succeeds.
        /// </summary>
        public CReplByLocal2(CInfoToken Token, EZdb.CMdb mdb, DateTime dtStart)
        {
            _Token = Token;
            _mdb = mdb;
            _dtStart = dtStart;

            _Service = null;
            if (_Token.eAppMode == AppMode.OnLine)
            {
                _Service = new EZdb.CWebService(_Token);
            }
            _DBInterface = new EZdb.CDBInterface(_mdb, _Service);

        }

        /// <summary>
        /// Runs the whole offline-to-online transfer and returns true only if every step succeeded.
        /// The order matters: local keys are renumbered before the push, and the push reads the
        /// renumbered rows back. Clients go before orders, and orders before invoices. Any
        /// exception is logged with the stage name held in s and makes the result false.
        /// </summary>
        public bool ReplByLocal_Create_Upd_Orders()
        {
            bool bSuccess = true;
            string s = String.Empty;

            lstOffLineEntities = new ArrayList();
            DataSet dsClients = null;
            DataSet dsOrders = null;
            DataSet dsInvitations = null;
            DataSet dsHProd = null;
            DataSet dsInvoices = null;
            DataRow dr;

            string sSql = @"SELECT MAX(iTransId) FROM OffLineToOnLineLog";
            try
            {
                // If reading or converting the largest logged id throws, counting restarts from 0,
                // so this run gets transaction 1. A largest logged id of 7 gives 8 for this run.
                _iTransId = Convert.ToInt16(_mdb.ExecuteIntScalar(sSql));
            }
            catch
            {
                _iTransId = 0;
            }
            _iTransId++;

            try
            {
                int iOldId;
                Int16 iItemId;
                int iNewKey;
                Int16 iLineType;

                CLogger.LogErr("OFF_LINE to ON_LINE - " + _dtStart.ToString("yyyy-MM-dd HH:mm:ss") );

                // ONLY TRANSFER OFF_LINE RECS

                s = "CLIENTS - START";
                // Selects clients that are flagged forced-offline or were touched since the
                // cutoff. The CASE turns a null flag into 0 so that Convert.ToBoolean below can
                // read it. Only flagged rows are renumbered; the others are selected but left
                // alone here.
                sSql = "SELECT iItemId, iClientId, case when bForceOffLine is null then 0 else bForceOffLine end as bForceOffLine, dtRepl FROM Clients WHERE (bForceOffLine = 1 OR dtRepl >= '@dtStart')";
                sSql = sSql.Replace("@dtStart", _dtStart.ToString("yyyy-MM-dd HH:mm:ss"));
                dsClients = _mdb.ds(sSql);

                // Highest client id held locally right now. A shifted key must land above it so
                // that it does not hit an existing client.
                int iMaxCurrClientId = _mdb.ExecuteIntScalar("select max(iClientId) from Clients");
                if (bSuccess && dsClients.Tables[0].Rows.Count > 0)
                {
                    CLogger.LogErr(s + ": " + dsClients.Tables[0].Rows.Count.ToString());
                }

                // j counts every selected row, flagged or not, so it also feeds the fallback key
                // below for the flagged ones.
                for (int j = 0; bSuccess && j < dsClients.Tables[0].Rows.Count; j++)
                {
                    dr = dsClients.Tables[0].Rows[j];
                    if (Convert.ToBoolean(dr["bForceOffLine"]) )
                    {
                        iOldId = Convert.ToInt32(dr["iClientId"]);
                        iItemId = Convert.ToInt16(dr["iItemId"]);
                        // Worked example: old id 57 with a current maximum of 1200 gives 1057.
                        // That is not above 1200, so the key becomes 1200 + 100 + j, which is 1303
                        // at row index 3. An old id of 900 with the same maximum gives 1900, which
                        // is kept. Adding j makes the fallback keys of different rows differ from
                        // each other.
                        iNewKey = iOldId + 1000;
                        if (iNewKey <= iMaxCurrClientId)
                        {
                            iNewKey = iMaxCurrClientId + 100 + j;
                        }
                        // Carries the new key into Clients (under the parent item) and into the
                        // client references in Orders, Reservations and InvoiceHeader. A false
                        // result ends this loop and skips every later stage.
                        bSuccess = UpdNewKey_ClientId(iItemId, iOldId, iNewKey);
                        CLogger.LogErr(
                            ( bSuccess ? "Success - " : "Failed! - ") + 
                            string.Format("iCurrItemId: {0}, iOldKey: {1}, iNewKey: {2}", iItemId, iOldId, iNewKey)
                            );
                   }
                }

                // Re-reads the clients after renumbering so that Replicate_Clients sees the new
                // keys. This query has no null-to-0 CASE, which is why Replicate_Clients wraps its
                // Convert.ToBoolean in a try block.
                sSql = "SELECT iItemId, iClientId, bForceOffLine, dtRepl FROM Clients WHERE (bForceOffLine = 1 OR dtRepl >= '@dtStart')";
                sSql = sSql.Replace("@dtStart", _dtStart.ToString("yyyy-MM-dd HH:mm:ss"));
                dsClients = _mdb.ds(sSql);

                s = "ORDERS - START";
                // Unlike clients, only orders that are both flagged and touched since the cutoff
                // are selected, and every selected order is renumbered. iLineType is kept because
                // an order id is matched together with its line type.
                sSql = @"SELECT iItemId, iOrderId, iLineType FROM Orders WHERE bForceOffLine = 1 and dtRepl >= '@dtStart'";
                sSql = sSql.Replace("@dtStart", _dtStart.ToString("yyyy-MM-dd HH:mm:ss"));
                dsOrders = _mdb.ds(sSql);

                int iMaxCurrOrderId = _mdb.ExecuteIntScalar("select max(iOrderId) from Orders");
                if (bSuccess && dsOrders.Tables[0].Rows.Count > 0)
                {
                    CLogger.LogErr(s + ": " + dsOrders.Tables[0].Rows.Count.ToString());
                }
                for (int j = 0; bSuccess && j < dsOrders.Tables[0].Rows.Count; j++)
                {
                    dr = dsOrders.Tables[0].Rows[j];
                    iOldId = Convert.ToInt32(dr["iOrderId"]);
                    iItemId = Convert.ToInt16(dr["iItemId"]);
                    iLineType = Convert.ToInt16(dr["iLineType"]);
                    // Same rule as for clients. Old id 40 with a maximum of 5000 gives 1040, which
                    // is not above 5000, so the key becomes 5000 + 100 + j, which is 5102 at index
                    // 2.
                    iNewKey = iOldId + 1000;
                    if (iNewKey <= iMaxCurrOrderId)
                    {
                        iNewKey = iMaxCurrOrderId + 100 + j;
                    }
                    // True makes UpdNewKey_OrderId also rename the order in Orders, Reservations
                    // and Adds, not only in the invoice and join tables. The push phase later
                    // calls it with false.
                    bool bBefore_Insert_Order_ToServer = true;
                    bSuccess = UpdNewKey_OrderId(iItemId, iOldId, iNewKey, iLineType, bBefore_Insert_Order_ToServer);
                    CLogger.LogErr(
                        ( bSuccess ? "Success - " : "Failed! - ") + 
                        string.Format("iCurrItemId: {0}, iOldKey: {1}, iNewKey: {2}, iLineType: {3}", iItemId, iOldId, iNewKey, iLineType)
                        );
               }

                // Re-reads orders for the push phase. This now includes orders changed since the
                // cutoff without the flag, and the CASE makes a null flag read as false. Unflagged
                // orders are merged with the server copy in Replicate_Orders instead of being
                // inserted as new.
                sSql = "SELECT iItemId, iOrderId, iLineType, case when bForceOffLine is null then 0 else bForceOffLine end as bForceOffLine FROM Orders WHERE (bForceOffLine = 1 or dtRepl >= '@dtStart')";
                sSql = sSql.Replace("@dtStart", _dtStart.ToString("yyyy-MM-dd HH:mm"));
                dsOrders = _mdb.ds(sSql);

                s = "RES - START";
                // Reservation lines that are flagged and touched since the cutoff. Cancelled ones
                // are deleted here and are never renumbered or sent.
                sSql = @"SELECT iItemId, iLineId, iLineStatus FROM Reservations WHERE dtRepl >= '@dtStart' and bForceOffLine = 1";
                sSql = sSql.Replace("@dtStart", _dtStart.ToString("yyyy-MM-dd HH:mm:ss"));
                dsInvitations = _mdb.ds(sSql);

                int iMaxCurrResLineId = _mdb.ExecuteIntScalar("select max(iLineId) from Reservations");
                if (bSuccess && dsInvitations.Tables[0].Rows.Count > 0)
                {
                    CLogger.LogErr(s + ": " + dsInvitations.Tables[0].Rows.Count.ToString());
                }
                for (int j = 0; bSuccess && j < dsInvitations.Tables[0].Rows.Count; j++)
                {
                    dr = dsInvitations.Tables[0].Rows[j];
                    iOldId = Convert.ToInt32(dr["iLineId"]);
                    iItemId = Convert.ToInt16(dr["iItemId"]);

                    if (Convert.ToInt16(dr["iLineStatus"]) == (int)eLineStatus_t.Cancelled)
                    {
                        // Deletes only the flagged row with this exact key. continue skips the
                        // renumbering, but a failed delete still ends the loop through bSuccess.
                        sSql = string.Format( "delete from Reservations where iItemId = {0} and iLineId = {1} and bForceOffLine = 1",
                            iItemId,
                            iOldId);
                        bSuccess = _mdb.ExecuteSQL(sSql);
                        CLogger.LogErr(
                            (bSuccess ? "DEL - Success" : "DEL - Failed!") +
                            string.Format("iCurrItemId: {0}, iOldKey: {1}", iItemId, iOldId)
                            );
                        continue;
                    }
                    // Reservation and extra lines use a wider gap. Old 12 with a maximum of 3000
                    // gives 1012, which is not above 3000, so the key becomes 3000 + 1000 + j,
                    // which is 4005 at index 5.
                    iNewKey = iOldId + 1000;
                    if (iNewKey <= iMaxCurrResLineId)
                    {
                        iNewKey = iMaxCurrResLineId + 1000 + j;
                    }
                    // Renames the line and moves nightly prices, nested lines, extras, cleaning
                    // rows, invoice lines and joins over to the new key.
                    bSuccess = UpdNewKey_ResLineId(iItemId, iOldId, iNewKey);
                    CLogger.LogErr(
                        ( bSuccess ? "Success - " : "Failed! - ") + 
                        string.Format("iCurrItemId: {0}, iOldKey: {1}, iNewKey: {2}", iItemId, iOldId, iNewKey)
                        );
               }
                s = "ADDS - START";
                // Extra lines get the same treatment as reservation lines. Cancelled flagged rows
                // are deleted, the rest are shifted above the current maximum with a 1000 gap, and
                // UpdNewKey_AddsLineId carries the new key onward.
                sSql = @"SELECT iItemId, iLineId, iLineStatus FROM Adds WHERE dtRepl >= '@dtStart' and bForceOffLine = 1";
                sSql = sSql.Replace("@dtStart", _dtStart.ToString("yyyy-MM-dd HH:mm:ss"));
                dsHProd = _mdb.ds(sSql);

                int iMaxCurrAddLineId = _mdb.ExecuteIntScalar("select max(iLineId) from Adds");
                if (bSuccess && dsHProd.Tables[0].Rows.Count > 0)
                {
                    CLogger.LogErr(s + ": " + dsHProd.Tables[0].Rows.Count.ToString());
                }
                for (int j = 0; bSuccess && j < dsHProd.Tables[0].Rows.Count; j++)
                {
                    dr = dsHProd.Tables[0].Rows[j];
                    iOldId = Convert.ToInt32(dr["iLineId"]);
                    iItemId = Convert.ToInt16(dr["iItemId"]);

                    if (Convert.ToInt16(dr["iLineStatus"]) == (int)eLineStatus_t.Cancelled)
                    {
                        sSql = string.Format("delete from Adds where iItemId = {0} and iLineId = {1} and bForceOffLine = 1",
                            iItemId,
                            iOldId);
                        bSuccess = _mdb.ExecuteSQL(sSql);
                        CLogger.LogErr(
                            (bSuccess ? "DEL - Success" : "DEL - Failed!") +
                            string.Format("iCurrItemId: {0}, iOldKey: {1}", iItemId, iOldId)
                            );
                        continue;
                    }

                    iNewKey = iOldId + 1000;
                    if (iNewKey <= iMaxCurrAddLineId)
                    {
                        iNewKey = iMaxCurrAddLineId + 1000 + j;
                    }
                    bSuccess = UpdNewKey_AddsLineId(iItemId, iOldId, iNewKey);
                    CLogger.LogErr(
                        (bSuccess ? "Success - " : "Failed! - ") +
                        string.Format("iCurrItemId: {0}, iOldKey: {1}, iNewKey: {2}", iItemId, iOldId, iNewKey)
                        );
                }

                // Invoices use the same rule on the internal key: add 1000, or else take the
                // maximum + 1000 + j. The invoice number iInvoiceId is not changed by this
                // renumbering.
                s = "INVOICES - START";
                sSql = @"SELECT iItemId, iInvoiceInternalKey FROM InvoiceHeader WHERE bForceOffLine = 1 and dtRepl >= '@dtStart'";
                sSql = sSql.Replace("@dtStart", _dtStart.ToString("yyyy-MM-dd HH:mm:ss"));
                dsInvoices = _mdb.ds(sSql);

                int iMaxCurrInvoiceKey = _mdb.ExecuteIntScalar("select max(iInvoiceInternalKey) from InvoiceHeader");
                if (bSuccess && dsInvoices.Tables[0].Rows.Count > 0)
                {
                    CLogger.LogErr(s + ":" + dsInvoices.Tables[0].Rows.Count.ToString());
                }
                for (int j = 0; bSuccess && j < dsInvoices.Tables[0].Rows.Count; j++)
                {
                    dr = dsInvoices.Tables[0].Rows[j];
                    iOldId = Convert.ToInt32(dr["iInvoiceInternalKey"]);
                    iItemId = Convert.ToInt16(dr["iItemId"]);
                    iNewKey = iOldId + 1000;
                    if (iNewKey <= iMaxCurrInvoiceKey)
                    {
                        iNewKey = iMaxCurrInvoiceKey + 1000 + j;
                    }
                    bSuccess = UpdNewKey_InvoiceInternalKey(iItemId, iOldId, iNewKey);
                    CLogger.LogErr(
                        ( bSuccess ? "Success - " : "Failed! - ") + 
                        string.Format("iCurrItemId: {0}, iOldKey: {1}, iNewKey: {2}", iItemId, iOldId, iNewKey)
                        );
                }

                // Re-reads the invoices with their new internal keys, for Replicate_Invoices.
                sSql = "SELECT iItemId, iInvoiceInternalKey, iInvoiceId, iInvoiceType FROM InvoiceHeader WHERE bForceOffLine = 1 and dtRepl >= '@dtStart'";
                sSql = sSql.Replace("@dtStart", _dtStart.ToString("yyyy-MM-dd HH:mm:ss"));
                dsInvoices = _mdb.ds(sSql);

                // The switch to OnLine must come before the push, because the Replicate_* methods
                // call _Service. An instance built in offline mode gets its service here.
                if (bSuccess)
                {
                    _Token.eAppMode = EZCommon.AppMode.OnLine;
                    if (_Service == null)
                    {
                        _Service = new EZdb.CWebService(_Token);
                    }
                }

                // Replicate_Clients rewrites iClientId in local orders, reservations and invoices
                // to the server id, so the order and invoice stages must run after it. Each stage
                // runs only if the one before it succeeded, and each logs its own outcome.
                if (bSuccess)
                {
                    s = "Replicate_Clients";
                    bSuccess = Replicate_Clients(dsClients);
                    CLogger.LogErr((bSuccess ? "Success - " : "Failed! - ") + s);
                }
                if (bSuccess)
                {
                    s = "Replicate_Orders";
                    bSuccess = Replicate_Orders(dsOrders);
                    CLogger.LogErr((bSuccess ? "Success - " : "Failed! - ") + s);
                }
                if (bSuccess)
                {
                    s = "Replicate_Invoices";
                    bSuccess = Replicate_Invoices(dsInvoices);
                    CLogger.LogErr((bSuccess ? "Success - " : "Failed! - ") + s);
                }
            }
            catch (Exception exc)
            {
                CLogger.LogErr("ReplByLocal_Create_Upd_Orders " + s, exc);
                bSuccess = false;
            }
            // Any failure, including a caught exception, returns the token to OffLine. Keys
            // already renumbered in the first phase and rows already pushed stay as they are.
            if (!bSuccess)
            {
                _Token.eAppMode = EZCommon.AppMode.OffLine;
            }
            CLogger.LogErr("OFF_LINE to ONL_INE - " + ( bSuccess ? "SUCCESS" : "FAILED!") + _dtStart.ToString("yyyy-MM-dd HH:mm:ss") );
            return bSuccess;
        }

        /// <summary>
        /// For each client row, fills a CClient from the local database and sends it with
        /// InsUpdClientDetails. For flagged clients it then logs the old-to-new mapping and renames
        /// the local key to the id the server returned. Flagged clients are sent with id 0 so the
        /// server creates them; unflagged ones keep their id. A returned id of 0 or less, or a
        /// failed Fill, sets bSuccess to false and so ends the loop.
        /// </summary>
        private bool Replicate_Clients(DataSet dsClients)
        {
            bool bSuccess = true;
            try
            {
                DataRow dr;
                bool bForceOffLine;
                int iOldId;
                Int16 iItemId;
                for (int j = 0; bSuccess && j < dsClients.Tables[0].Rows.Count; j++)
                {
                    dr = dsClients.Tables[0].Rows[j];

                    try
                    {
                        // The re-read in ReplByLocal_Create_Upd_Orders can return a null flag.
                        // Convert.ToBoolean throws on DBNull, and the catch treats such a row as
                        // not forced.
                        bForceOffLine = Convert.ToBoolean(dr["bForceOffLine"]);
                    }
                    catch
                    {
                        bForceOffLine = false;
                    }
                    iItemId = Convert.ToInt16(dr["iItemId"]);
                    iOldId = Convert.ToInt32(dr["iClientId"]);

                    // One log entity per row; all of them share this run's transaction number.
                    ReplicationLogEntity entity = new ReplicationLogEntity(_mdb, _iTransId);
                    EZdb.CClient LocalClient = new EZdb.CClient(_mdb);
                    bSuccess = LocalClient.Fill((BCDBInterface)this._DBInterface, iItemId, iOldId);
                    if (bSuccess)
                    {
                        if (bForceOffLine)
                        {
                            LocalClient.iClientId = 0;
                            // TurnOnSetFlags is called in both branches. The branches differ only
                            // in clearing iClientId, which makes the server treat the client as
                            // new.
                            LocalClient.TurnOnSetFlags();
                        }
                        else
                        {
                            LocalClient.TurnOnSetFlags();
                        }
                        int iNewId = _Service.InsUpdClientDetails(LocalClient.iItemId, LocalClient);
                        if (iNewId > 0)
                        {
                            if (bForceOffLine)
                            {
                                // The local key was shifted by +1000 in the first phase under the
                                // basic rule, so iOldId - 1000 gives the key before that shift: a
                                // key of 1057 is logged as 57.
                                entity.LogLine(iItemId, eReplEntityType_t.Client, iOldId - 1000, iNewId, 0);
                                try
                                {
                                    // Renames the local client from the shifted key to the server
                                    // id and carries that id into orders, reservations and
                                    // invoices. An exception here is logged but leaves bSuccess as
                                    // it was, so the loop carries on.
                                    bSuccess = UpdNewKey_ClientId(LocalClient.iItemId, iOldId, iNewId);
                                }
                                catch (Exception exc)
                                {
                                    CLogger.LogErr("UpdNewKey_ClientId: " + LocalClient.iItemId.ToString() + " " + iOldId.ToString() + ", " + iNewId.ToString(), exc);
                                }
                            }
                        }
                        else
                        {
                            // A returned id of zero or less counts as failure and stops the loop.
                            bSuccess = false;
                        }
                    }
                    else
                    {
                        CLogger.LogErr("Replicate_Clients LocalClient.Fill FAILED!" + iItemId.ToString() + ";" + iOldId.ToString() );
                    }
                }
            }
            catch (Exception)
            {
                //false = exception
                bSuccess = false;
            }
            return bSuccess;
        }

        /// <summary>
        /// Renames client iOldKey to iNewKey. The Clients row is addressed under the parent item id
        /// from the token, while Orders, Reservations and InvoiceHeader are addressed under iItemId
        /// itself. Each statement runs only if the ones before it succeeded, and exceptions are
        /// logged and returned as false. No transaction wraps these statements here, so a failure
        /// part-way leaves the earlier updates in place.
        /// </summary>
        internal bool UpdNewKey_ClientId(short iItemId, int iOldKey, int iNewKey)
        {
            bool bSuccess = true;
            try
            {
                //clients
                string sSql = string.Format("UPDATE Clients set iClientId = {2} where iItemId = {0} and iClientId = {1}", _Token.GetItem(iItemId).iParentItemId, iOldKey, iNewKey);
                bSuccess = _mdb.ExecuteSQL(sSql);

                // If the rename reports failure, the old client row is deleted instead. If that
                // delete succeeds, the references in the other tables are still moved to the new
                // key.
                if (!bSuccess)
                {
                    sSql = string.Format("DELETE FROM Clients where iItemId = {0} and iClientId = {1}", _Token.GetItem(iItemId).iParentItemId, iOldKey);
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }

                //orders
                sSql = string.Format("UPDATE Orders set iClientId = {2} where iItemId = {0} and iClientId = {1}", iItemId, iOldKey, iNewKey);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }

                //reservations
                sSql = string.Format("UPDATE Reservations set iClientId = {2} where iItemId = {0} and iClientId = {1}", iItemId, iOldKey, iNewKey);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }

                //invoices
                sSql = string.Format("UPDATE InvoiceHeader set iClientId = {2} where iItemId = {0} and iClientId = {1}", iItemId, iOldKey, iNewKey);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }

            }
            catch (Exception exc)
            {
                CLogger.LogErr("FAILED!! UpdNewKey_ClientId", exc);
                bSuccess = false;
            }
            return bSuccess;
        }

        /// <summary>
        /// Moves an order from iOldKey to iNewKey across the tables that refer to it. With
        /// bBefore_Insert_Order_ToServer true (first phase) it also renames the order in Orders,
        /// Reservations and Adds, filtered by line type. With false (after the server insert) those
        /// three tables are left alone, and Replicate_Orders deletes the old local rows itself.
        /// </summary>
        private bool UpdNewKey_OrderId(short iItemId, int iOldKey, int iNewKey, short iLineType, bool bBefore_Insert_Order_ToServer)
        {
            bool bSuccess = true;
            try
            {
                //orders
                string sSql = "";

                if (bBefore_Insert_Order_ToServer)
                {
                    sSql = string.Format("UPDATE Orders set iOrderId = {2} where iItemId = {0} and iOrderId = {1} and iLineType = {3}", iItemId, iOldKey, iNewKey, iLineType);
                    if (bSuccess)
                    {
                        bSuccess = _mdb.ExecuteSQL(sSql);
                    }

                    //reservations
                    sSql = string.Format("UPDATE Reservations set iOrderId = {2} where iItemId = {0} and iOrderId = {1} and iLineType = {3}", iItemId, iOldKey, iNewKey, iLineType);
                    if (bSuccess)
                    {
                        bSuccess = _mdb.ExecuteSQL(sSql);
                    }

                    //adds
                    sSql = string.Format("UPDATE Adds set iOrderId = {2} where iItemId = {0} and iOrderId = {1} and iLineType = {3}", iItemId, iOldKey, iNewKey, iLineType);
                    if (bSuccess)
                    {
                        bSuccess = _mdb.ExecuteSQL(sSql);
                    }
                }

                //InvoiceHeader_UPD_Reservation

                sSql = string.Format("UPDATE InvoiceHeader set iOrderId = {2} where iItemId = {0} and iResItemId = {3} and iOrderId = {1}", _Token.GetItem(iItemId).iInvoiceItemId, iOldKey, iNewKey, iItemId);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }



                //Reservations_UPD_ExternalServices_To_Invoice
                //InvoiceLines_INS_Reservations_from_Reservations
                sSql = string.Format("UPDATE InvoiceLines set iBaseDocId = {2} where iItemId = {0} and iBaseDocType = 100 and iResItemId = {3} and iBaseDocId = {1}", _Token.GetItem(iItemId).iInvoiceItemId, iOldKey, iNewKey, iItemId);
                // Only invoice lines of the base-document type given in the filter and tied to
                // this reservation item are moved. No line-type filter applies here.
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }

                //tblJoins
                if (iLineType == (Int16)eOrderLineType_t.Reservation)
                {
                    // For reservation orders, the order is the left side of a
                    // Reservation2LastInvoice join. For wait-list orders, the right side is
                    // renamed instead. Other line types skip both updates.
                    sSql = string.Format("UPDATE tblJoins set iLeftId = {2} where iItemId = {0} and iJoinType = {3} and iLeftId = {1}", _Token.GetItem(iItemId).iInvoiceItemId, iOldKey, iNewKey, (Int16)eJoinType_t.Reservation2LastInvoice);
                    if (bSuccess)
                    {
                        bSuccess = _mdb.ExecuteSQL(sSql);
                    }
                }
                if (iLineType == (Int16)eOrderLineType_t.WaitListReservation)
                {
                    sSql = string.Format("UPDATE tblJoins set iRightId = {2} where iItemId = {0} and iJoinType = {3} and iRightId = {1}", _Token.GetItem(iItemId).iInvoiceItemId, iOldKey, iNewKey, (Int16)eJoinType_t.Reservation2LastInvoice);
                    if (bSuccess)
                    {
                        bSuccess = _mdb.ExecuteSQL(sSql);
                    }
                }

                // Further updates for reservation orders only: both sides of Invoice2Res joins,
                // notices, and remarks at room, client and order level.
                if (bSuccess && iLineType == (Int16)eOrderLineType_t.Reservation)
                {
                    sSql = string.Format("UPDATE tblJoins set iLeftId = {2} where iItemId = {0} and iJoinType = {3} and iLeftId = {1}", _Token.GetItem(iItemId).iInvoiceItemId, iOldKey, iNewKey, (Int16)eJoinType_t.Invoice2Res);
                    if (bSuccess)
                    {
                        bSuccess = _mdb.ExecuteSQL(sSql);
                    }

                    sSql = string.Format("UPDATE tblJoins set iRightId = {2} where iItemId = {0} and iJoinType = {3} and iRightId = {1}", _Token.GetItem(iItemId).iInvoiceItemId, iOldKey, iNewKey, (Int16)eJoinType_t.Invoice2Res);
                    if (bSuccess)
                    {
                        bSuccess = _mdb.ExecuteSQL(sSql);
                    }

                    //Notices notices
                    sSql = string.Format("UPDATE Notices set iOrderId = {2} where iItemId = {0} and iOrderId = {1}", iItemId, iOldKey, iNewKey);
                    if (bSuccess)
                    {
                        bSuccess = _mdb.ExecuteSQL(sSql);
                    }

                    //Remarks
                    bSuccess = true;
                    // bSuccess is set to true before and after each remark update. Whatever the
                    // notice and remark updates return, this branch therefore ends with true, and
                    // only an exception can still make the method return false.
                    sSql = string.Format("UPDATE tblRemarks set iRefId = {2} where iItemId = {0} and iRefId = {1} and iRefType = {3}", iItemId, iOldKey, iNewKey, (Int16)eRemarkLevel_t.Room);
                    if (bSuccess)
                    {
                        bSuccess = _mdb.ExecuteSQL(sSql);
                    }

                    bSuccess = true;
                    sSql = string.Format("UPDATE tblRemarks set iRefId = {2} where iItemId = {0} and iRefId = {1} and iRefType = {3}", iItemId, iOldKey, iNewKey, (Int16)eRemarkLevel_t.Client);
                    if (bSuccess)
                    {
                        bSuccess = _mdb.ExecuteSQL(sSql);
                    }
                    bSuccess = true;
                    sSql = string.Format("UPDATE tblRemarks set iRefId = {2} where iItemId = {0} and iRefId = {1} and iRefType = {3}", iItemId, iOldKey, iNewKey, (Int16)eRemarkLevel_t.Order);
                    if (bSuccess)
                    {
                        bSuccess = _mdb.ExecuteSQL(sSql);
                    }
                    bSuccess = true;
                }
            }
            catch (Exception exc)
            {
                CLogger.LogErr("FAILED!! UpdNewKey_OrderId", exc);
                bSuccess = false;
            }
            return bSuccess;
        }

        /// <summary>
        /// Renames reservation line iOldKey to iNewKey and moves its dependants: nested lines,
        /// nightly prices, extras, cleaning lines, invoice lines, and joins for invoice lines,
        /// prior-member links and split lines. Invoice-side rows and most joins use the invoice
        /// item id from the token.
        /// </summary>
        private bool UpdNewKey_ResLineId(short iItemId, int iOldKey, int iNewKey)
        {
            bool bSuccess = true;
            try
            {
                //ResLinesLines
                //Reservations_DEL
                string sSql = string.Format("select count(iItemId) from Reservations where iItemId = {0} and iLineId = {1}", iItemId, iNewKey);
                // 19/09/2012 - faild if record with same key already exists.
                if (_mdb.ExecuteIntScalar(sSql) == 0)
                {
                    // The count above checks whether a line already holds iNewKey. If one does,
                    // this rename is skipped, but the dependants below are still moved, so they
                    // end up pointing at the line that already had that key.
                    sSql = string.Format("UPDATE Reservations set iLineId = {2} where iItemId = {0} and iLineId = {1}", iItemId, iOldKey, iNewKey);
                    if (bSuccess)
                    {
                        bSuccess = _mdb.ExecuteSQL(sSql);
                    }
                }

                //ResLinesLines_UPD_Reservation
                sSql = string.Format("UPDATE ResLinesLines set iReservationLineId = {2} where iItemId = {0} and iReservationLineId = {1}", iItemId, iOldKey, iNewKey);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }

                //ResNightPrice

                sSql = string.Format("UPDATE ResNightPrice set iReservationsLineId = {2} where iItemId = {0} and iReservationsLineId = {1}", iItemId, iOldKey, iNewKey);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }

                //Adds_UPD_Reservation
                //Adds_DEL_Reservation
                sSql = string.Format("UPDATE Adds set iReservationLineId = {2} where iItemId = {0} and iReservationLineId = {1}", iItemId, iOldKey, iNewKey);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }

                //CleaningsLines UPD_Rooms_LastCleaning
                sSql = string.Format("UPDATE CleaningsLines set iRefLineId = {2} where iItemId = {0} and iRefLineId = {1} and iRefType = 0", iItemId, iOldKey, iNewKey);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }

                //InvoiceLines_INS_Reservations_from_Reservations
                sSql = string.Format("UPDATE InvoiceLines set iRefId = {2} where iItemId = {0} and iRefType = 1 and iResItemId = {3} and iRefId = {1}", _Token.GetItem(iItemId).iInvoiceItemId, iOldKey, iNewKey, iItemId);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }

                //tblJoins
                sSql = string.Format("UPDATE tblJoins set iLeftId = {2} where iItemId = {0} and iJoinType = {3} and iLeftId = {1}", _Token.GetItem(iItemId).iInvoiceItemId, iOldKey, iNewKey, (Int16)eJoinType_t.InvoiceLine2Reservation);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }
                sSql = string.Format("UPDATE tblJoins set iRightId = {2} where iItemId = {0} and iJoinType = {3} and iRightId = {1}", _Token.GetItem(iItemId).iInvoiceItemId, iOldKey, iNewKey, (Int16)eJoinType_t.InvoiceLine2Reservation);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }

                //tblJoins Reservation 2 Reservation
                sSql = string.Format("UPDATE tblJoins set iRightId = {2} where iItemId = {0} and iJoinType = {3} and iRightId = {1}", iItemId, iOldKey, iNewKey, (Int16)eJoinType_t.ResMemmberPrior2Res);
                // ResMemmberPrior2Res joins are matched only on the right side and under iItemId,
                // unlike the other joins here, which use the invoice item id.
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }

                //tblJoins ResSplitLines
                sSql = string.Format("UPDATE tblJoins set iLeftId = {2} where iItemId = {0} and iJoinType = {3} and iLeftId = {1}", _Token.GetItem(iItemId).iInvoiceItemId, iOldKey, iNewKey, (Int16)eJoinType_t.ResSplit2Res);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }

                sSql = string.Format("UPDATE tblJoins set iRightId = {2} where iItemId = {0} and iJoinType = {3} and iRightId = {1}", _Token.GetItem(iItemId).iInvoiceItemId, iOldKey, iNewKey, (Int16)eJoinType_t.ResSplit2Res);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }
            }
            catch (Exception exc)
            {
                CLogger.LogErr("FAILED!! UpdNewKey_ResLineId", exc);
                bSuccess = false;
            }
            return bSuccess;
        }

        /// <summary>
        /// Renames extra line iOldKey to iNewKey and moves everything that points at it: the line
        /// itself, package children, nested lines of one line type, meal timings, activities,
        /// invoice lines under the invoice item id, and both sides of InvoiceLine2Add and
        /// Invoice2Add joins. Each update runs only if the ones before it succeeded.
        /// </summary>
        private bool UpdNewKey_AddsLineId(short iItemId, int iOldKey, int iNewKey)
        {
            bool bSuccess = true;
            try
            {
                //Adds
                string sSql = string.Format("UPDATE Adds set iLineId = {2} where iItemId = {0} and iLineId = {1}", iItemId, iOldKey, iNewKey);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }


                //Adds
                sSql = string.Format("UPDATE Adds set iPackageParentLineId = {2} where iItemId = {0} and iPackageParentLineId = {1}", iItemId, iOldKey, iNewKey);
                // Moves package children whose parent was the renamed line, so package groups stay
                // linked.
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }

                //AddsLinesLines_UPD_Add
                //AddsLinesLines_DEL_Add

                sSql = string.Format("UPDATE AddsLinesLines set iAddsLineId = {2} where iItemId = {0} and iAddsLineId = {1} and iLineType = 2", iItemId, iOldKey, iNewKey);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }

                //AddsMealsTiming

                sSql = string.Format("UPDATE AddsMealsTiming set iAddsLineId = {2} where iItemId = {0} and iAddsLineId = {1}", iItemId, iOldKey, iNewKey);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }

                //Activities
                //Activities_UPD_Add
                //Activities_INS
                sSql = string.Format("UPDATE Activities set iAddsLineId = {2} where iItemId = {0} and iAddsLineId = {1}", iItemId, iOldKey, iNewKey);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }

                //InvoiceLines_INS_Additoinals_from_Adds
                sSql = string.Format("UPDATE InvoiceLines set iRefId = {2} where iItemId = {0} and iRefType = 2 and iResItemId = {3} and iRefId = {1}", _Token.GetItem(iItemId).iInvoiceItemId, iOldKey, iNewKey, iItemId);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }

                //tblJoins
                sSql = string.Format("UPDATE tblJoins set iLeftId = {2} where iItemId = {0} and iJoinType = {3} and iLeftId = {1}", _Token.GetItem(iItemId).iInvoiceItemId, iOldKey, iNewKey, (Int16)eJoinType_t.InvoiceLine2Add);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }
                sSql = string.Format("UPDATE tblJoins set iRightId = {2} where iItemId = {0} and iJoinType = {3} and iRightId = {1}", _Token.GetItem(iItemId).iInvoiceItemId, iOldKey, iNewKey, (Int16)eJoinType_t.InvoiceLine2Add);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }

                sSql = string.Format("UPDATE tblJoins set iLeftId = {2} where iItemId = {0} and iJoinType = {3} and iLeftId = {1}", _Token.GetItem(iItemId).iInvoiceItemId, iOldKey, iNewKey, (Int16)eJoinType_t.Invoice2Add);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }
                sSql = string.Format("UPDATE tblJoins set iRightId = {2} where iItemId = {0} and iJoinType = {3} and iRightId = {1}", _Token.GetItem(iItemId).iInvoiceItemId, iOldKey, iNewKey, (Int16)eJoinType_t.Invoice2Add);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }
                //tblJoins should have several records. iJoinType = 17 with left Invoices

            }
            catch (Exception exc)
            {
                CLogger.LogErr("FAILED!! UpdNewKey_AddsLineId", exc);
                bSuccess = false;
            }
            return bSuccess;
        }


        /// <summary>
        /// Moves an invoice's internal key across its header, lines, tenders and both key columns
        /// of InvoiceJoin, all under iItemId. iInvoiceId is not touched, and the method stops at
        /// the first failed statement.
        /// </summary>
        private bool UpdNewKey_InvoiceInternalKey(short iItemId, int iOldKey, int iNewKey)
        {
            bool bSuccess = true;
            try
            {
                //all tables Orders
                //InvoiceHeader_INS
                //InvoiceTender_INS
                //InvoiceJoin_BEF_UPD_Invoice_Tender
                string sSql = string.Format("UPDATE InvoiceHeader set iInvoiceInternalKey = {2} where iItemId = {0} and iInvoiceInternalKey = {1}", iItemId, iOldKey, iNewKey);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }

                //InvoiceLines
                //InvoiceLines_INS
                //InvoiceLines_AFT_UPD_Vat
                //InvoiceLines_AFT_UPD_Vat_From_Invoice
                //InvoiceLines_UPD_Alternative
                //InvoiceLines_UPD_Reservation
                //InvoiceLines_INS_Reservations_from_Reservations
                //InvoiceLines_INS_Additoinals_from_Adds
                //UPD_InvoicesLines_Internal
                sSql = string.Format("UPDATE InvoiceLines set iInvoiceInternalKey = {2} where iItemId = {0} and iInvoiceInternalKey = {1}", iItemId, iOldKey, iNewKey);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }

                //InvoiceTender
                //InvoiceTender_INS_Default_CreditCard
                //InvoiceTender_INS_Default_Cash
                //InvoiceTender_INS_Default_Insert
                //InvoiceTender_DEL_Invoice
                sSql = string.Format("UPDATE InvoiceTender set iInvoiceInternalKey = {2} where iItemId = {0} and iInvoiceInternalKey = {1}", iItemId, iOldKey, iNewKey);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }


                //InvoiceJoin
                //InvoiceJoin_DEL_Invoice
                //InvoiceJoin_UPD_Internals
                sSql = string.Format("UPDATE InvoiceJoin set iBaseInvInternalKey = {2} where iItemId = {0} and iBaseInvInternalKey = {1}", iItemId, iOldKey, iNewKey);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }
                sSql = string.Format("UPDATE InvoiceJoin set iInvInternalKey = {2} where iItemId = {0} and iInvInternalKey = {1}", iItemId, iOldKey, iNewKey);
                if (bSuccess)
                {
                    bSuccess = _mdb.ExecuteSQL(sSql);
                }
            }
            catch (Exception exc)
            {
                CLogger.LogErr("FAILED!! UpdNewKey_Invoices", exc);
                bSuccess = false;
            }
            return bSuccess;
        }

        private bool UpdNewKey_Empty(short iItemId, int iOldKey, int iNewClientId)
        {
            bool bSuccess = true;
            return bSuccess;
        }

        /// <summary>
        /// For each order row, loads the full order into a COnLineEditReservation and decides what
        /// to send. Flagged orders are sent as wholly new: order and line ids are zeroed, and each
        /// old line id is saved as "id;" in front of that line's remark so the server's rows can be
        /// matched back afterwards. Other orders are merged: local lines changed since the cutoff
        /// are marked for insert, or queued for deletion when they are no longer confirmed. The
        /// service is called only when something changed, and the local rows are then re-keyed or
        /// deleted.
        /// </summary>
        private bool Replicate_Orders(DataSet dsOrders)
        {
            bool bSuccess = true;
            short iItemId = 0;
            int iOldOrderId = 0;
            int current_iOrderId = 0;
            short iOldLineType = 0;
            try
            {
                string sSql;
                ReplicationLogEntity entity = new ReplicationLogEntity(_mdb, _iTransId);
                COnLineEditReservation Res = null;
                bool bForceOffLine;

                DataSet dsCurLine = null;

                // The coordinate-payments setting is read once, for the token's item, and passed
                // to Fill, Copy and the service call so all three agree. Only the string "1" turns
                // it on.
                string setStr = _mdb.GetParam(_Token.iItemId, "MnthlyPay_CoordinatePayments");
                bool hasMthlyPayInt = setStr == "1";

                for (int j = 0; bSuccess && j < dsOrders.Tables[0].Rows.Count; j++)
                {
                    if (_Token.iItemId == 5892 && DateTime.Now < Convert.ToDateTime("2018-08-01") && j < 49)
                    {
                        continue;
                    }
                    DataRow dr = dsOrders.Tables[0].Rows[j];

                    iItemId = Convert.ToInt16(dr["iItemId"]);
                    iOldOrderId = Convert.ToInt32(dr["iOrderId"]);
                    iOldLineType = Convert.ToInt16(dr["iLineType"]);
                    bForceOffLine = Convert.ToBoolean(dr["bForceOffLine"]);

                    if (_Token.iItemId == 6531 && DateTime.Now < Convert.ToDateTime("2018-07-30") && !bForceOffLine)
                    {
                        continue;
                    }

                    // Fill reads the order under the parent item id, with English text. If it
                    // fails, the loop logs the failure and stops, because bSuccess is false.
                    Res = new COnLineEditReservation(iItemId, _Token, _mdb);
                    bSuccess = Res.Fill(_Token.GetItem(iItemId).iParentItemId, iItemId, (eOrderLineType_t)iOldLineType, iOldOrderId, (Int16)eLang_t.English, ref dsCurLine, hasMthlyPayInt);

                    if (bSuccess)
                    {
                        bool bModified = false;

                        if (bForceOffLine)
                        {
                            // A zero order id, together with the zeroed line ids below, makes the
                            // server create the order and every line anew.
                            Res.iOrderId = 0;

                            CSubItem sub;
                            CAdd add;
                            for (int i = 0; i < Res.lstSubItems.Count; i++)
                            {
                                sub = (CSubItem)Res.lstSubItems[i];
                                if (sub.sRemark == null)
                                {
                                    sub.sRemark = "";
                                }
                                sub.sRemark = sub.iLineId.ToString() + ";" + sub.sRemark;
                                sub.iLineId = 0;

                                for (int j2 = 0; j2 < sub.lstAdds.Count; j2++)
                                {
                                    add = (CAdd)sub.lstAdds[j2];
                                    if (add.sRemark == null)
                                    {
                                        add.sRemark = "";
                                    }
                                    add.sRemark = add.iLineId.ToString() + ";" + add.sRemark;
                                    add.iLineId = 0;
                                    // Extras nested in a line are tagged the same way and marked
                                    // Insert.
                                    add.iChangeLevel = (int)EChangeLevel.Insert;
                                }
                            }
                            for (int j2 = 0; j2 < Res.lstAdds.Count; j2++)
                            {
                                add = (CAdd)Res.lstAdds[j2];
                                if (add.sRemark == null)
                                {
                                    add.sRemark = "";
                                }
                                add.sRemark = add.iLineId.ToString() + ";" + add.sRemark;
                                add.iLineId = 0;
                                add.iChangeLevel = (int)EChangeLevel.Insert;
                            }

                            bModified = true;
                        }
                        else
                        {
                            //there is always the chance that someone has added a record to the offline version.
                            //one need to compare both version and add the new records.

                            sSql = string.Format("select iLineId, bForceOffLine, dtRepl, iLineStatus from Reservations where iItemId = {0} and iOrderId = {1} and iLineType = {2}", Res.iItemId, Res.iOrderId, (int)Res.eLineType);
                            // Lists the local reservation lines of the same order. The order id
                            // and line type come from the filled Res, which still holds the local
                            // order id.
                            DataSet ds = _mdb.ds(sSql);

                            bSuccess = (ds != null);

                            Int32 iLineId;
                            bool bForceLocalLine;
                            DateTime dtRepl;
                            short iLineStatus;

                            for (int k = 0; k < ds.Tables[0].Rows.Count; k++)
                            {
                                iLineId = Convert.ToInt32(ds.Tables[0].Rows[k]["iLineId"]);
                                try
                                {
                                    bForceLocalLine = Convert.ToBoolean(ds.Tables[0].Rows[k]["bForceOffLine"]);
                                }
                                catch
                                {
                                    bForceLocalLine = false;
                                }
                                dtRepl = Convert.ToDateTime(ds.Tables[0].Rows[k]["dtRepl"]);
                                iLineStatus = Convert.ToInt16(ds.Tables[0].Rows[k]["iLineStatus"]);

                                // Lines that are unflagged and untouched since the cutoff are left
                                // to the server copy. A changed confirmed line is marked Insert in
                                // Res; flagged ones also get the id-in-remark tag and id 0. A
                                // changed, unflagged, non-confirmed line is queued in
                                // lstLinesToDelete. A flagged non-confirmed line is ignored.
                                if (bForceLocalLine || dtRepl >= _dtStart)
                                {
                                    if (iLineStatus == (int)eLineStatus_t.Confirmed)
                                    {
                                        CSubItem sub;
                                        for (int i = 0; i < Res.lstSubItems.Count; i++)
                                        {
                                            sub = (CSubItem)Res.lstSubItems[i];
                                            if (iLineId == sub.iLineId)
                                            {
                                                if (bForceLocalLine)
                                                {
                                                    if (sub.sRemark == null)
                                                    {
                                                        sub.sRemark = "";
                                                    }
                                                    sub.sRemark = sub.iLineId.ToString() + ";" + sub.sRemark;
                                                    sub.iLineId = 0;
                                                }
                                                sub.iChangeLevel = (int)EChangeLevel.Insert;
                                                bModified = true;
                                            }
                                        }
                                    }
                                    else if (!bForceLocalLine)
                                    {
                                        if (Res.lstLinesToDelete == null)
                                        {
                                            Res.lstLinesToDelete = new ArrayList();
                                        }
                                        CSubItem sub = new CSubItem();
                                        sub.iItemId = Res.iItemId;
                                        sub.iLineId = iLineId;
                                        Res.lstLinesToDelete.Add(sub);
                                        bModified = true;
                                    }
                                }
                            }

                            // Extra lines of the order get the same three-way treatment. The
                            // search covers both the extras nested in each line and the
                            // order-level extras, and unflagged non-confirmed ones go to
                            // lstExtrasToDelete.
                            sSql = string.Format("select iLineId, bForceOffLine, dtRepl, iLineStatus from Adds where iItemId = {0} and iOrderId = {1} and iLineType = {2}", Res.iItemId, Res.iOrderId, (int)Res.eLineType);
                            ds = _mdb.ds(sSql);

                            for (int k = 0; k < ds.Tables[0].Rows.Count; k++)
                            {
                                iLineId = Convert.ToInt32(ds.Tables[0].Rows[k]["iLineId"]);
                                try
                                {
                                    bForceLocalLine = Convert.ToBoolean(ds.Tables[0].Rows[k]["bForceOffLine"]);
                                }
                                catch
                                {
                                    bForceLocalLine = false;
                                }
                                dtRepl = Convert.ToDateTime(ds.Tables[0].Rows[k]["dtRepl"]);
                                iLineStatus = Convert.ToInt16(ds.Tables[0].Rows[k]["iLineStatus"]);

                                if (bForceLocalLine || dtRepl >= _dtStart)
                                {
                                    if (iLineStatus == (int)eLineStatus_t.Confirmed)
                                    {
                                        CSubItem sub;
                                        CAdd add;
                                        for (int i = 0; i < Res.lstSubItems.Count; i++)
                                        {
                                            sub = (CSubItem)Res.lstSubItems[i];
                                            for (int ii = 0; ii < sub.lstAdds.Count; ii++)
                                            {
                                                add = (CAdd)sub.lstAdds[ii];
                                                if (iLineId == add.iLineId)
                                                {
                                                    if (bForceLocalLine)
                                                    {
                                                        if (add.sRemark == null)
                                                        {
                                                            add.sRemark = "";
                                                        }
                                                        add.sRemark = add.iLineId.ToString() + ";" + add.sRemark;
                                                        add.iLineId = 0;
                                                    }
                                                    add.iChangeLevel = (int)EChangeLevel.Insert;
                                                    bModified = true;
                                                }
                                            }
                                        }

                                        for (int ii = 0; ii < Res.lstAdds.Count; ii++)
                                        {
                                            add = (CAdd)Res.lstAdds[ii];
                                            if (iLineId == add.iLineId)
                                            {
                                                if (bForceLocalLine)
                                                {
                                                    if (add.sRemark == null)
                                                    {
                                                        add.sRemark = "";
                                                    }
                                                    add.sRemark = add.iLineId.ToString() + ";" + add.sRemark;
                                                    add.iLineId = 0;
                                                }
                                                add.iChangeLevel = (int)EChangeLevel.Insert;
                                                bModified = true;
                                            }
                                        }
                                    }
                                    else if (!bForceLocalLine)
                                    {
                                        if (Res.lstExtrasToDelete == null)
                                        {
                                            Res.lstExtrasToDelete = new ArrayList();
                                        }
                                        CAdd add = new CAdd();
                                        add.iItemId = Res.iItemId;
                                        add.iLineId = iLineId;
                                        Res.lstExtrasToDelete.Add(add);
                                        bModified = true;
                                    }
                                }
                            }
                        }
                        // Orders with no changes get no server call, and none of the local cleanup
                        // below runs for them.
                        if (bModified)
                        {
                            bool bFillActivities = true;
                            // Copy converts Res into the service's shape. A negative price level
                            // is raised to 0 before sending.
                            EZdb.wsZimClientReservation wsRes = EZResMgr.CMakeRes.Copy(Res, false, EZCommon.FormMode_t.Invitation, bFillActivities, hasMthlyPayInt);
                            if (wsRes.Header.iPriceLevel < 0)
                            {
                                wsRes.Header.iPriceLevel = 0;
                            }
                            EZdb.wsInsUpdRes_response res = _Service.InsUpdRes_NewWay(wsRes, false, bFillActivities, hasMthlyPayInt);
                            // The server's order id is the success signal; zero or less fails the
                            // run.
                            bSuccess = res.iOrderId > 0;
                            current_iOrderId = res.iOrderId;

                            if (bSuccess && current_iOrderId > 0 && bForceOffLine)
                            {
                                // Same shift as for clients: a first-phase key of 1040 is logged
                                // as 40.
                                bSuccess = entity.LogLine(iItemId, eReplEntityType_t.Order, iOldOrderId - 1000, current_iOrderId, iOldLineType);

                                bool bBefore_Insert_Order_ToServer = false;
                                // With false, only the invoice, join, notice and remark references
                                // move to the server order id. The local Orders, Reservations and
                                // Adds rows under the old id are deleted below.
                                bSuccess = UpdNewKey_OrderId(iItemId, iOldOrderId, current_iOrderId, iOldLineType, bBefore_Insert_Order_ToServer);

                                //table Reservations do DEL/INS other tables do only DEL

                                // after INS of Reservation with CommitState=1
                                // do an upd on the Master DB
                                EZdb.CDoRepl.ReplOneTbl_OnDiferentThread_WithRowCount_WithPKEntity(_Token, "Reservations", System.DateTime.Now.AddDays(-2), 0, current_iOrderId);

                                // Reads the lines now stored locally under the server order id and
                                // recovers each old line id from its remark prefix. A remark that
                                // does not start with a number gives 0, and that line is skipped;
                                // equal ids need no change.
                                sSql = string.Format("select iLineId, sRemark from Reservations where iItemId = {0} and iOrderId = {1} and iLineType = {2}", iItemId, current_iOrderId, iOldLineType);
                                DataSet dsCur = _mdb.ds(sSql);

                                for (int i = 0; i < dsCur.Tables[0].Rows.Count; i++)
                                {
                                    Int32 iLineId = Convert.ToInt32(dsCur.Tables[0].Rows[i]["iLineId"]);
                                    Int32 iOldLineId;
                                    try
                                    {
                                        iOldLineId = Convert.ToInt32(dsCur.Tables[0].Rows[i]["sRemark"].ToString().Split(Convert.ToChar(";"))[0]);
                                    }
                                    catch
                                    {
                                        iOldLineId = 0;
                                    }

                                    if (iOldLineId > 0 && iOldLineId != iLineId)
                                    {
                                        // Moves the old line's dependants over to the server line
                                        // id.
                                        bSuccess = UpdNewKey_ResLineId(iItemId, iOldLineId, iLineId);
                                    }
                                }

                                // Extras get the same refresh and the same remark-based mapping.
                                // Unlike the reservation loop, this loop stops at the first
                                // failure.
                                EZdb.CDoRepl.ReplOneTbl_OnDiferentThread_WithRowCount_WithPKEntity(_Token, "Adds", System.DateTime.Now.AddMonths(-1), 0, current_iOrderId);

                                sSql = string.Format("select iLineId, sRemark from Adds where iItemId = {0} and iOrderId = {1} and iLineType = {2}", iItemId, current_iOrderId, iOldLineType);
                                dsCur = _mdb.ds(sSql);

                                for (int i = 0; bSuccess && i < dsCur.Tables[0].Rows.Count; i++)
                                {
                                    Int32 iLineId = Convert.ToInt32(dsCur.Tables[0].Rows[i]["iLineId"]);
                                    Int32 iOldLineId;
                                    try
                                    {
                                        iOldLineId = Convert.ToInt32(dsCur.Tables[0].Rows[i]["sRemark"].ToString().Split(Convert.ToChar(";"))[0]);
                                    }
                                    catch
                                    {
                                        iOldLineId = 0;
                                    }

                                    if (iOldLineId > 0 && iOldLineId != iLineId)
                                    {
                                        bSuccess = UpdNewKey_AddsLineId(iItemId, iOldLineId, iLineId);
                                    }
                                }

                                // Clears the old local order: first the order row, then the
                                // cleaning and nested lines of each old reservation line, then the
                                // reservation lines and extras. Each step runs only after the one
                                // before it succeeded.
                                if (bSuccess)
                                {
                                    //cleanup offline
                                    sSql = "DELETE FROM orders WHERE iItemId = @iItemId AND iLineType = @iLineType AND iOrderId = @iOrderId and iLineType = @iLineType";
                                    sSql = sSql.Replace("@iOrderId", iOldOrderId.ToString());
                                    sSql = sSql.Replace("@iItemId", iItemId.ToString());
                                    sSql = sSql.Replace("@iLineType", iOldLineType.ToString());
                                    bSuccess = _mdb.ExecuteSQL(sSql);

                                    sSql = string.Format("SELECT iLineId from Reservations where iItemId = {0} AND iOrderId = {1} and iLineType = {2}", iItemId, iOldOrderId, iOldLineType);
                                    DataSet ds2 = _mdb.ds(sSql);

                                    for (int i = 0; bSuccess && i < ds2.Tables[0].Rows.Count; i++)
                                    {
                                        Int32 iLineId = Convert.ToInt32(ds2.Tables[0].Rows[i]["iLineId"]);

                                        sSql = string.Format("DELETE FROM CleaningsLines WHERE iItemId = {0} and iRefLineId = {1} and iRefType = 0", iItemId, iLineId);
                                        bSuccess = _mdb.ExecuteSQL(sSql);

                                        sSql = string.Format("DELETE FROM ResLinesLines where iItemId = {0} and iReservationLineId = {1}", iItemId, iLineId);
                                        if (bSuccess)
                                        {
                                            bSuccess = _mdb.ExecuteSQL(sSql);
                                        }
                                    }

                                    if (bSuccess)
                                    {
                                        sSql = "DELETE FROM reservations WHERE iItemId = @iItemId AND iOrderId = @iOrderId and iLineType = @iLineType";
                                        sSql = sSql.Replace("@iOrderId", iOldOrderId.ToString());
                                        sSql = sSql.Replace("@iItemId", iItemId.ToString());
                                        sSql = sSql.Replace("@iLineType", iOldLineType.ToString());
                                        bSuccess = _mdb.ExecuteSQL(sSql);
                                    }

                                    if (bSuccess)
                                    {
                                        sSql = "DELETE FROM Adds WHERE iItemId = @iItemId AND iOrderId = @iOrderId and iLineType = @iLineType";
                                        sSql = sSql.Replace("@iOrderId", iOldOrderId.ToString());
                                        sSql = sSql.Replace("@iItemId", iItemId.ToString());
                                        sSql = sSql.Replace("@iLineType", iOldLineType.ToString());
                                        bSuccess = _mdb.ExecuteSQL(sSql);
                                    }
                                }
                            }
                            else if (bSuccess && current_iOrderId > 0 && !bForceOffLine)
                            {
                                // For merged orders, the flagged local lines and extras changed
                                // since the cutoff are deleted, since the server now holds them.
                                sSql = "DELETE FROM Reservations WHERE iItemId = @iItemId AND iOrderId = @iOrderId and iLineType = @iLineType and dtRepl >= '@dtRepl' and bForceOffLine = 1";
                                sSql = sSql.Replace("@iOrderId", iOldOrderId.ToString());
                                sSql = sSql.Replace("@iItemId", iItemId.ToString());
                                sSql = sSql.Replace("@iLineType", iOldLineType.ToString());
                                sSql = sSql.Replace("@dtRepl", _dtStart.ToString("yyyy-MM-dd HH:mm:ss"));
                                bSuccess = _mdb.ExecuteSQL(sSql);

                                if (bSuccess)
                                {
                                    sSql = "DELETE FROM Adds WHERE iItemId = @iItemId AND iOrderId = @iOrderId and iLineType = @iLineType and dtRepl >= '@dtRepl' and bForceOffLine = 1";
                                    sSql = sSql.Replace("@iOrderId", iOldOrderId.ToString());
                                    sSql = sSql.Replace("@iItemId", iItemId.ToString());
                                    sSql = sSql.Replace("@iLineType", iOldLineType.ToString());
                                    sSql = sSql.Replace("@dtRepl", _dtStart.ToString("yyyy-MM-dd HH:mm:ss"));
                                    bSuccess = _mdb.ExecuteSQL(sSql);
                                }
                            }
                        }
                    }
                    else
                    {
                        CLogger.LogErr("Replicate Orders Fill Failed" + iItemId.ToString() + ";" + iOldOrderId.ToString() + ";" + iOldLineType.ToString() );
                    }
                }
            }
            catch (Exception exc)
            {
                CLogger.LogErr("CReplByLocal2.Replicate_Orders, iOldOrderId:" + iOldOrderId.ToString() , exc);
                bSuccess = false;
            }

            return bSuccess;
        }

        /// <summary>
        /// For each invoice row, fills a CInvoiceOnLine wired to the service, clears its ids,
        /// inserts it with DBInsert and takes the new internal key from the first row of the
        /// returned data. It then logs the mapping, points local InvoiceJoin rows at the new key
        /// and deletes the old header, lines and tenders. An invoice that fails to fill or insert
        /// stops the loop.
        /// </summary>
        private bool Replicate_Invoices(DataSet dsInvoiceHeader)
        {
            bool bSuccess = true;
            short iItemId = 0;
            int iOldInvoiceInternalKey = 0;
            int iOldInvoiceId = 0;
            eInvoiceType_t eOldInvoiceType = eInvoiceType_t.Undefined;

            BCInvoice local;
            // One log entity serves the whole loop, stamped with this run's transaction number.
            ReplicationLogEntity entity = new ReplicationLogEntity(_mdb, _iTransId);
            try
            {
                for (int j = 0; bSuccess && j < dsInvoiceHeader.Tables[0].Rows.Count; j++)
                {
                    DataRow dr = dsInvoiceHeader.Tables[0].Rows[j];

                    iItemId = Convert.ToInt16(dr["iItemId"]);
                    iOldInvoiceInternalKey = Convert.ToInt32(dr["iInvoiceInternalKey"]);

                    local = new CInvoiceOnLine(_Token, _mdb);
                    ((CInvoiceOnLine)local).Service = _Service;
                    local.iItemId = iItemId;
                    local.iInvoiceInternalKey = iOldInvoiceInternalKey;
                    bSuccess = ((CInvoice)local).Fill(iOldInvoiceInternalKey, ref local);
                    if (bSuccess)
                    {
                        iOldInvoiceId = local.iInvoiceId;
                        eOldInvoiceType = local.InvoiceType;

                        //28.3.2013 Replication stoped after first SP_REPL in Guest
                        local.iItemId = iItemId;
                        local.iInvoiceId = 0;
                        local.iInvoiceInternalKey = 0;
                        // The ids are cleared so the insert creates new ones, and the type read
                        // from the filled invoice is written back.
                        local.InvoiceType = eOldInvoiceType;

                        System.Data.DataSet ds = local.DBInsert(_Token.GetItem(iItemId));
                        try
                        {
                            // A missing table, row or column, or a non-numeric key, throws and is
                            // turned into failure. A key of 0 or less also fails.
                            local.iInvoiceInternalKey = Convert.ToInt32(ds.Tables[0].Rows[0]["iInvoiceInternalKey"]);
                            bSuccess = local.iInvoiceInternalKey > 0;
                        }
                        catch
                        {
                            bSuccess = false;
                        }
                    }

                    if (bSuccess)
                    {
                        // Logs the old invoice number together with the new internal key and the
                        // old type.
                        bSuccess = entity.LogLine(iItemId, eReplEntityType_t.Invoice, iOldInvoiceId, local.iInvoiceInternalKey, (Int16)eOldInvoiceType);

                        // InvoiceJoin rows are moved in both key columns before the old invoice
                        // rows are deleted, so links between invoices follow the invoice to its
                        // new key.
                        string sSql = string.Format("UPDATE InvoiceJoin set iBaseInvInternalKey = {2} where iItemId = {0} and iBaseInvInternalKey = {1}", iItemId, iOldInvoiceInternalKey, local.iInvoiceInternalKey);
                        if (bSuccess)
                        {
                            bSuccess = _mdb.ExecuteSQL(sSql);
                        }
                        sSql = string.Format("UPDATE InvoiceJoin set iInvInternalKey = {2} where iItemId = {0} and iInvInternalKey = {1}", iItemId, iOldInvoiceInternalKey, local.iInvoiceInternalKey);
                        if (bSuccess)
                        {
                            bSuccess = _mdb.ExecuteSQL(sSql);
                        }

                        sSql = string.Format("DELETE FROM InvoiceHeader where iItemId = {0} and iInvoiceInternalKey = {1}", iItemId, iOldInvoiceInternalKey);
                        if (bSuccess)
                        {
                            bSuccess = _mdb.ExecuteSQL(sSql);
                        }
                        sSql = string.Format("DELETE FROM InvoiceLines where iItemId = {0} and iInvoiceInternalKey = {1}", iItemId, iOldInvoiceInternalKey);
                        if (bSuccess)
                        {
                            bSuccess = _mdb.ExecuteSQL(sSql);
                        }
                        sSql = string.Format("DELETE FROM InvoiceTender where iItemId = {0} and iInvoiceInternalKey = {1}", iItemId, iOldInvoiceInternalKey);
                        if (bSuccess)
                        {
                            bSuccess = _mdb.ExecuteSQL(sSql);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                CLogger.LogErr("Replicate_Invoices", exc);
                bSuccess = false;
            }
            return bSuccess;
        }

        /// <summary>
        /// Hands further tables to static CReplByLocal helpers. Each gets the service, the database
        /// and a window from the cutoff to two years after it, in a fixed order that stops at the
        /// first false. The ServiceWorkers result is not stored, so that step cannot fail the
        /// method. _Service is used as it stands, so on an instance built in offline mode it is
        /// null unless ReplByLocal_Create_Upd_Orders has already created the service.
        /// </summary>
        public bool ReplByLocal_More_Tables()
        {
            bool bSuccess = true;
            try
            {
                if (bSuccess)
                {
                    bSuccess = CReplByLocal.ReplByLocal_ResLinesLines(_Service, _mdb, _dtStart, _dtStart.AddYears(2));
                }

                if (bSuccess)
                {
                    bSuccess = CReplByLocal.ReplByLocal_ActivitiesTypes(_Service, _mdb, _dtStart, _dtStart.AddYears(2));
                }
                if (bSuccess)
                {
                    bSuccess = CReplByLocal.ReplByLocal_ActivitiesJoinExtras(_Service, _mdb, _dtStart, _dtStart.AddYears(2));
                }
                if (bSuccess)
                {
                    bSuccess = CReplByLocal.ReplByLocal_Activities(_Service, _mdb, _dtStart, _dtStart.AddYears(2));
                }
                if (bSuccess)
                {
                    bSuccess = CReplByLocal.ReplByLocal_ActvTreatTypes(_Service, _mdb, _dtStart, _dtStart.AddYears(2));
                }
                if (bSuccess)
                {
                    CReplByLocal.ReplByLocal_ServiceWorkers(_Service, _mdb, _dtStart, _dtStart.AddYears(2));
                }
            }
            catch
            {
                // Any exception is swallowed and reported only as false; nothing is logged here.
                bSuccess = false;
            }
            return bSuccess;
        }

        private bool FinishReplication()
        {
            bool bSuccess = true;

            return bSuccess;
        }

    }
}
