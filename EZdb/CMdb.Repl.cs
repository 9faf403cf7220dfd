using System;
using System.Data;
using EZCommon;

namespace EZdb
{
    public partial class CMdb
    {
        /// <summary>The property (item) iItemId as Items holds it; null where there is no such row.</summary>
        public CItem GetItem(short iItemId)
        {
            DataSet dsItem = ds("SELECT * FROM Items WHERE iItemId = " + iItemId.ToString());
            if (dsItem == null || dsItem.Tables[0].Rows.Count == 0)
                return null;
            DataRow dr = dsItem.Tables[0].Rows[0];
            CItem Item = new CItem();
            Item.iItemId = iItemId;
            Item.iParentItemId = Convert.ToInt16(dr["iParentItemId"]);
            Item.iInvoiceItemId = dr.IsNull("iInvoiceItemId") ? iItemId : Convert.ToInt16(dr["iInvoiceItemId"]);
            Item.sName = dr["sName"].ToString();
            return Item;
        }
    }
}
