using System;
using System.Collections.Generic;
using System.Data;
using EZdb;
using EZMisc;

namespace EZBrain
{
    /// <summary>
    /// The stock of a property's extras kept in stock (ItemExtrasPriceList.bInventory, iStock the stock now) in a period:
    /// what came in (the lines of the stock documents, InvoiceHeader types 20 and 22), what went out (the lines of the
    /// invoices, types 0 and 2, less those of credit notes, 3), and so the stock at the period's start. By "iItemId~iExtraId".
    /// </summary>
    public class CRptInventory
    {
        private CMdb _mdb;
        private CInfoToken _Token;
        public Dictionary<string, CInventoryItem> lstItems = new Dictionary<string, CInventoryItem>();

        public CRptInventory(CMdb a_mdb, CInfoToken a_Token)
        {
            _mdb = a_mdb;
            _Token = a_Token;
        }

        /// <summary>The moves of each extra from dtFrom on (to before dtTo where given): iExtraId, iIn, iOut.</summary>
        private DataTable Moves(short iItemId, DateTime dtFrom, DateTime? dtTo)
        {
            DataSet ds = _mdb.ds("SELECT IL.iExtraId, " +
                "sum(CASE WHEN IH.iInvoiceType IN (20, 22) THEN isnull(IL.iQty, 0) ELSE 0 END) AS iIn, " +
                "sum(CASE WHEN IH.iInvoiceType IN (0, 2) THEN isnull(IL.iQty, 0) WHEN IH.iInvoiceType = 3 THEN -isnull(IL.iQty, 0) ELSE 0 END) AS iOut " +
                "FROM InvoiceLines AS IL INNER JOIN InvoiceHeader AS IH ON IH.iItemId = IL.iItemId AND IH.iInvoiceInternalKey = IL.iInvoiceInternalKey " +
                "WHERE IH.iItemId = " + iItemId.ToString() + " AND IH.dtDate >= '" + dtFrom.ToString("yyyy-MM-dd") + "'" +
                (dtTo.HasValue ? " AND IH.dtDate < '" + dtTo.Value.ToString("yyyy-MM-dd") + "'" : "") + " GROUP BY IL.iExtraId");
            return ds == null ? new DataTable() : ds.Tables[0];
        }

        public bool Fill(short iItemId, DateTime dtStart, DateTime dtEnd)
        {
            lstItems.Clear();
            try
            {
                DataSet ds = _mdb.ds("SELECT iItemId, iExtraId, isnull(sDesc, '') AS sDesc, isnull(sBarcode, '') AS sBarcode, isnull(cCost, 0) AS cCost, isnull(iStock, 0) AS iStock " +
                    "FROM ItemExtrasPriceList WHERE iItemId = " + iItemId.ToString() + " AND bInventory = 1 ORDER BY iExtraId");
                if (ds == null)
                    return false;
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    CInventoryItem oItem = new CInventoryItem();
                    oItem.iItemId = Convert.ToInt16(dr["iItemId"]);
                    oItem.iExtraId = Convert.ToInt16(dr["iExtraId"]);
                    oItem.sDesc = dr["sDesc"].ToString();
                    oItem.sBarcode = dr["sBarcode"].ToString();
                    oItem.cUnitCost = CMisc.ToDecimal(dr["cCost"]);
                    oItem.iBaseLineStock = Convert.ToInt32(dr["iStock"]);
                    lstItems[oItem.iItemId.ToString() + "~" + oItem.iExtraId.ToString()] = oItem;
                }
                // the stock now, less what came in since the start, plus what went out since, is the stock at the start
                foreach (DataRow dr in Moves(iItemId, dtStart, null).Rows)
                {
                    CInventoryItem oItem;
                    if (lstItems.TryGetValue(iItemId.ToString() + "~" + dr["iExtraId"].ToString(), out oItem))
                        oItem.iBaseLineStock += Convert.ToInt32(CMisc.ToDecimal(dr["iOut"]) - CMisc.ToDecimal(dr["iIn"]));
                }
                foreach (DataRow dr in Moves(iItemId, dtStart, dtEnd.AddDays(1)).Rows)
                {
                    CInventoryItem oItem;
                    if (lstItems.TryGetValue(iItemId.ToString() + "~" + dr["iExtraId"].ToString(), out oItem))
                    {
                        oItem.iInventoryIn = Convert.ToInt32(CMisc.ToDecimal(dr["iIn"]));
                        oItem.iInventoryOut = Convert.ToInt32(CMisc.ToDecimal(dr["iOut"]));
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CRptInventory.Fill", ex);
                return false;
            }
        }
    }
}
