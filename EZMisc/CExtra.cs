/*
 * A CExtra holds one row of a property's extra price list and writes it back. The DataRow
 * constructor copies the row's columns, turning nulls into zero or false, and reads the later
 * columns only where the table has them, so a narrower table still loads. InsUpd sends the same
 * fields to the online service when the database interface has one, and otherwise to
 * ItemExtrasPriceList through InsUpdRow, stamping dtRepl with the current time. sDesc is inherited
 * from BCExtra.
 */
using System;
using System.Data;
using EZCommon;
using EZdb;

namespace EZMisc
{
    /// <summary>
    /// An extra of a property's price list (ItemExtrasPriceList): a service or an item that an order or the cash register sells.
    /// InsUpd writes it to the online service where the interface has one, else to the local database.
    /// </summary>
    public class CExtra : EZCommon.BCExtra
    {
        private CDBInterface _dbi;
        public short iItemId;
        public int iExtraId;
        public string sBarcode = "";
        public short iDeptId;
        public short iSubDeptId;
        public decimal cPrice;
        public decimal cCost;
        public short iDefaultQty;
        public int iStock;
        public bool bInventory;
        public bool bActive = true;
        public eExtraType_t eExtraType;
        public eDebitType_t eDebitType;
        public decimal cChildPrice;
        public bool bCostOnly;
        public short iActivityDefaultDuiration;
        public bool bCPI;
        public bool bTuristNoVat;
        public string sBonCookOptions = "";
        public decimal cPropertyOwnerPercent;

        public CExtra(BCDBInterface a_dbi)
        {
            // A null a_dbi is stored as null, and InsUpd then fails when it reads _dbi.Service.
            _dbi = (CDBInterface)a_dbi;
        }

        public CExtra(CDBInterface a_dbi, DataRow dr)
            : this(a_dbi)
        {
            // Convert.ToInt16 and Convert.ToInt32 throw on DBNull, so every row must carry iItemId
            // and iExtraId.
            iItemId = Convert.ToInt16(dr["iItemId"]);
            iExtraId = Convert.ToInt32(dr["iExtraId"]);
            sDesc = dr["sDesc"].ToString();
            sBarcode = dr["sBarcode"].ToString();
            // These nullable numbers become 0 when the cell is DBNull.
            iDeptId = dr["iDeptId"] == DBNull.Value ? (short)0 : Convert.ToInt16(dr["iDeptId"]);
            iSubDeptId = dr["iSubDeptId"] == DBNull.Value ? (short)0 : Convert.ToInt16(dr["iSubDeptId"]);
            cPrice = CMisc.ToDecimal(dr["cPrice"]);
            cCost = CMisc.ToDecimal(dr["cCost"]);
            iDefaultQty = dr["iDefaultQty"] == DBNull.Value ? (short)0 : Convert.ToInt16(dr["iDefaultQty"]);
            iStock = dr["iStock"] == DBNull.Value ? 0 : Convert.ToInt32(dr["iStock"]);
            bInventory = dr["bInventory"] != DBNull.Value && Convert.ToBoolean(dr["bInventory"]);
            // bActive is the one flag where DBNull reads as true; every other null flag reads as
            // false.
            bActive = dr["bActive"] == DBNull.Value || Convert.ToBoolean(dr["bActive"]);
            // From here on, a column the table lacks leaves the default: zero, false or an empty
            // string.
            eExtraType = dr.Table.Columns.Contains("iExtraType") && dr["iExtraType"] != DBNull.Value ? (eExtraType_t)Convert.ToInt16(dr["iExtraType"]) : default(eExtraType_t);
            eDebitType = dr.Table.Columns.Contains("iDebitType") && dr["iDebitType"] != DBNull.Value ? (eDebitType_t)Convert.ToInt16(dr["iDebitType"]) : default(eDebitType_t);
            cChildPrice = dr.Table.Columns.Contains("cChildPrice") ? CMisc.ToDecimal(dr["cChildPrice"]) : 0;
            bCostOnly = dr.Table.Columns.Contains("bCostOnly") && dr["bCostOnly"] != DBNull.Value && Convert.ToBoolean(dr["bCostOnly"]);
            iActivityDefaultDuiration = dr.Table.Columns.Contains("iActivityDefaultDuiration") && dr["iActivityDefaultDuiration"] != DBNull.Value ? Convert.ToInt16(dr["iActivityDefaultDuiration"]) : (short)0;
            bCPI = dr.Table.Columns.Contains("bCPI") && dr["bCPI"] != DBNull.Value && Convert.ToBoolean(dr["bCPI"]);
            bTuristNoVat = dr.Table.Columns.Contains("bTuristNoVat") && dr["bTuristNoVat"] != DBNull.Value && Convert.ToBoolean(dr["bTuristNoVat"]);
            // The sCookOptions column is loaded into sBonCookOptions, and InsUpd writes it back
            // under the same column name.
            sBonCookOptions = dr.Table.Columns.Contains("sCookOptions") ? dr["sCookOptions"].ToString() : "";
            cPropertyOwnerPercent = dr.Table.Columns.Contains("cPropertyOwnerPercent") ? CMisc.ToDecimal(dr["cPropertyOwnerPercent"]) : 0;
        }

        /// <summary>Answers the extra's number; 0 where it failed.</summary>
        public int InsUpd()
        {
            // The service's answer is returned as is, while the local branch below returns either
            // iExtraId or 0.
            if (_dbi.Service != null)
                return _dbi.Service.InsUpdExtra(iItemId, (short)iExtraId, (short)eExtraType, sDesc, (short)eDebitType, cPrice, cChildPrice, bActive, cCost, bCostOnly,
                    cPropertyOwnerPercent, iActivityDefaultDuiration, bCPI, bTuristNoVat, sBonCookOptions);
            // On success this returns iExtraId unchanged, so a new extra must already carry its
            // number: saving iExtraId 12 returns 12, and a failed write returns 0.
            return _dbi.mdb.InsUpdRow("ItemExtrasPriceList", 2, "iItemId,iExtraId,iExtraType,sDesc,iDebitType,cPrice,cChildPrice,bActive,cCost,bCostOnly,cPropertyOwnerPercent,iActivityDefaultDuiration,bCPI,bTuristNoVat,sCookOptions,dtRepl",
                iItemId, iExtraId, (short)eExtraType, sDesc, (short)eDebitType, cPrice, cChildPrice, bActive, cCost, bCostOnly,
                cPropertyOwnerPercent, iActivityDefaultDuiration, bCPI, bTuristNoVat, sBonCookOptions, dt.Now()) ? iExtraId : 0;
        }
    }
}
