using System;
using System.Data;
using EZdb;

namespace EZMisc
{
    /// <summary>An extra of a property's price list (ItemExtrasPriceList): a service or an item that an order or the cash register sells.</summary>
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

        public CExtra(CDBInterface a_dbi)
        {
            _dbi = a_dbi;
        }

        public CExtra(CDBInterface a_dbi, DataRow dr)
            : this(a_dbi)
        {
            iItemId = Convert.ToInt16(dr["iItemId"]);
            iExtraId = Convert.ToInt32(dr["iExtraId"]);
            sDesc = dr["sDesc"].ToString();
            sBarcode = dr["sBarcode"].ToString();
            iDeptId = dr["iDeptId"] == DBNull.Value ? (short)0 : Convert.ToInt16(dr["iDeptId"]);
            iSubDeptId = dr["iSubDeptId"] == DBNull.Value ? (short)0 : Convert.ToInt16(dr["iSubDeptId"]);
            cPrice = CMisc.ToDecimal(dr["cPrice"]);
            cCost = CMisc.ToDecimal(dr["cCost"]);
            iDefaultQty = dr["iDefaultQty"] == DBNull.Value ? (short)0 : Convert.ToInt16(dr["iDefaultQty"]);
            iStock = dr["iStock"] == DBNull.Value ? 0 : Convert.ToInt32(dr["iStock"]);
            bInventory = dr["bInventory"] != DBNull.Value && Convert.ToBoolean(dr["bInventory"]);
            bActive = dr["bActive"] == DBNull.Value || Convert.ToBoolean(dr["bActive"]);
        }
    }
}
