/*
 * Brings locally stored data back online after an offline period. Action runs six steps in a fixed
 * order and stops at the first one that returns false. The steps share _sSQLs, a set of queries
 * read once from the "BackOnline" entry, with the cut-off time filled in and the text split on
 * '~'; each step picks its own part by position. ToOnline_NewClients records client ids in
 * tmpLineKeys as old-to-new pairs, and LocalUpdate_NewClients then rewrites client ids in local
 * tables from those pairs. The last step fills a client from each row of its query and sends it to
 * the web service.
 */
using System;
using System.Data;
using EZCommon;
using EZMisc;
using EZdb;

namespace MidaLia
{
    public class CBackOnline
    {
        CInfoToken _Token;
        CMdb _mdb;
        DateTime _dtForceOffLine;
        CWebService _Service;
        CDBInterface _DBInterface;
        CtmpLineKeys _tmpLineKeys;

        /// <summary>
        /// In Kiosk mode the passed service is replaced by a new one built from the token. The
        /// database interface is created after that, so it uses the same service instance as the
        /// rest of the class.
        /// </summary>
        public CBackOnline(CInfoToken a_Token, CMdb a_mdb, CWebService a_Service)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            this._Service = a_Service;
            if (_Token.eAppMode == AppMode.Kiosk)
                _Service = new CWebService(_Token);
            _DBInterface = new CDBInterface(_mdb, this._Service);
            _tmpLineKeys = new CtmpLineKeys(_mdb);
        }
        
        /// <summary>
        /// The cut-off must be stored before any step runs, because the first step to find _sSQLs
        /// empty substitutes it into the queries. Each step runs only while Rc is true, so
        /// LocalUpdate_NewClients runs only after new clients were mapped, and every later step is
        /// skipped once an earlier one fails.
        /// </summary>
        public bool Action(DateTime a_dtForceOffLine)
        {
            _dtForceOffLine = a_dtForceOffLine;
            bool Rc = true;

            if (Rc)
                Rc = ToOnline_ExistingClients();
            if (Rc)
                Rc = ToOnline_NewClients();
            if (Rc)
                Rc = LocalUpdate_NewClients();

            if (Rc)
                Rc = ToOnline_ExistingOrders();
            if (Rc)
                Rc = ToOnline_ExistingResLines();
            if (Rc)
                Rc = ToOnline_ExistingAdds();

            return Rc;
        }

        /// <summary>
        /// Query parts by position: 0 for ToOnline_ExistingClients, 1 for ToOnline_NewClients, 2
        /// for ToOnline_ExistingOrders, 3 for ToOnline_ExistingResLines and 4 for
        /// ToOnline_ExistingAdds. They are loaded only while this is null, so later Action calls
        /// keep the cut-off time from the first load.
        /// </summary>
        String[] _sSQLs;

        void Load_sSQLS()
        {
            string sQ = this._mdb.SQLQuery("BackOnline");
            sQ = sQ.Replace("@dtForceOffLine", _dtForceOffLine.ToString("yyyy-MM-dd HH:mm:ss"));
            _sSQLs = sQ.Split(Convert.ToChar("~"));
        }

        /// <summary>
        /// Builds a client object from each row of part 0 and sends nothing, so the result is true
        /// whenever the query runs without throwing.
        /// </summary>
        bool ToOnline_ExistingClients()
        {
            bool Rc = true;
            if(_sSQLs == null)
                Load_sSQLS();
            string sQ = _sSQLs[0];
            DataSet ds = _mdb.ds(sQ);
            DataRow dr;
            BCClient C;
            for (int idx = 0; idx < ds.Tables[0].Rows.Count; idx++)
            {
                dr = ds.Tables[0].Rows[idx];

                C = new CClient(this._mdb);
                C.iItemId = Convert.ToInt16(dr["iItemId"]);
                C.iClientId = Convert.ToInt32(dr["iClientId"]);
            }
            return Rc;
        }

        /// <summary>
        /// For each row of part 1, records the row's client id in tmpLineKeys under the token's
        /// item. A new id greater than zero is then required before it is stored as that pair's new
        /// value. The loop stops at the first row where either step fails, and that false result
        /// halts Action.
        /// </summary>
        bool ToOnline_NewClients()
        {
            bool Rc = true;
            if (_sSQLs == null)
                Load_sSQLS();
            string sQ = _sSQLs[1];
            DataSet ds = _mdb.ds(sQ);
            sQ = _sSQLs[1];

            DataRow dr;
            BCClient C;
            int iNewId;
            for (int idx = 0; Rc && idx < ds.Tables[0].Rows.Count; idx++)
            {
                dr = ds.Tables[0].Rows[idx];

                C = new CClient(this._mdb);
                C.iItemId = Convert.ToInt16(dr["iItemId"]);
                C.iClientId = Convert.ToInt32(dr["iClientId"]);
                // Ins returns the highest tmpLineKeys line id for the item, or 0 when the insert
                // fails, so a positive value means the pair was written.
                Rc = _tmpLineKeys.Ins(_Token.iItemId, eLineKeyType_t.Clients, C.iClientId) > 0;
                iNewId = 0;

                Rc = Rc && iNewId > 0;
                if (Rc)
                    Rc = _tmpLineKeys.UpdNewVal(_Token.iItemId, eLineKeyType_t.Clients, C.iClientId, iNewId);
            }
            return Rc;
        }

        /// <summary>
        /// Applies every recorded client id pair of the token's item to four local tables. Once an
        /// update fails, the inner loop condition skips all remaining updates, though the outer
        /// loop still walks the remaining rows.
        /// </summary>
        bool LocalUpdate_NewClients()
        {
            bool Rc = true;
            string sSQL;
            // These names must match the case labels below exactly, since the switch picks the
            // item id by name.
            string[] aTables = ("Clients~Orders~Reservations~InvoiceHeader").Split('~');
            if (_sSQLs == null)
                Load_sSQLS();

            DataView dv = _tmpLineKeys.ds(_Token.iItemId, eLineKeyType_t.Clients).Tables[0].DefaultView;
            dv.Sort = "iClientId desc";
            DataRowView dr;
            short iItemId;

            CItem itm = this._mdb.GetItem(_Token.iItemId);
            for (int ctr = 0; ctr < dv.Count; ctr++)
            {
                dr = dv[ctr];
                for (int ctr0 = 0; Rc && ctr0 < aTables.Length; ctr0++)
                {
                    string sTable = aTables.GetValue(ctr0).ToString();
                    // Each table keys client rows under a different id from the token's item
                    // record: Clients under the parent item, InvoiceHeader under the invoice item,
                    // and Orders and Reservations under the item itself.
                    switch (sTable)
                    {
                        case "InvoiceHeader":
                            iItemId = itm.iInvoiceItemId;
                            break;
                        case "Clients":
                            iItemId = itm.iParentItemId;
                            break;
                        default:
                            iItemId = itm.iItemId;
                            break;
                    }
                    
                    // Example: a pair with iOldVal 5 and iNewVal 120 for Orders under item 3 gives
                    // "update Orders set iClientId = 120 where iItemId = 3 and iClientId = 5". The
                    // values are formatted straight into the text.
                    sSQL = String.Format("update " + sTable + " set iClientId = {2} where iItemId = {0} and iClientId = {1}",
                        iItemId, Convert.ToInt32(dr["iOldVal"]), Convert.ToInt32(dr["iNewVal"]));
                    Rc = this._mdb.ExecuteSQL(sSQL);
                }
            }

            return Rc;
        }

        bool ToOnline_ExistingOrders()
        {
            bool Rc = true;
            if (_sSQLs == null)
                Load_sSQLS();
            string sQ = _sSQLs[2];
            DataSet ds = _mdb.ds(sQ);
            DataRow dr;
            BCClient C;
            for (int idx = 0; idx < ds.Tables[0].Rows.Count; idx++)
            {
                dr = ds.Tables[0].Rows[idx];

                C = new CClient(this._mdb);
                C.iItemId = Convert.ToInt16(dr["iItemId"]);
                C.iClientId = Convert.ToInt32(dr["iClientId"]);
            }
            return Rc;
        }

        bool ToOnline_ExistingResLines()
        {
            bool Rc = true;
            if (_sSQLs == null)
                Load_sSQLS();
            string sQ = _sSQLs[3];
            DataSet ds = _mdb.ds(sQ);
            DataRow dr;
            BCClient C;
            for (int idx = 0; idx < ds.Tables[0].Rows.Count; idx++)
            {
                dr = ds.Tables[0].Rows[idx];

                C = new CClient(this._mdb);
                C.iItemId = Convert.ToInt16(dr["iItemId"]);
                C.iClientId = Convert.ToInt32(dr["iClientId"]);
            }
            return Rc;
        }

       /// <summary>
       /// Handles part 4. For each row it fills a client through the database interface by item and
       /// client id, then sends it with the token's item id. The service call's result is not
       /// checked, so this step returns true unless something throws.
       /// </summary>
       bool ToOnline_ExistingAdds()
        {
            bool Rc = true;
            if (_sSQLs == null)
                Load_sSQLS();
            string sQ = _sSQLs[4];
            DataSet ds = _mdb.ds(sQ);
            DataRow dr;
            CClient C;
            for (int idx = 0; idx < ds.Tables[0].Rows.Count; idx++)
            {
                dr = ds.Tables[0].Rows[idx];

                C = new CClient(this._mdb);
                C.iItemId = Convert.ToInt16(dr["iItemId"]);
                C.iClientId = Convert.ToInt32(dr["iClientId"]);
                C.Fill(this._DBInterface, Convert.ToInt16(dr["iItemId"]), Convert.ToInt32(dr["iClientId"]));
                _Service.InsUpdClientDetails(_Token.iItemId, C);
            }
            return Rc;
        }
    }
}
