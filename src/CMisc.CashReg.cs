using System;
using EZCommon;
using EZdb;

namespace MidaLia
{
    public static partial class CMisc
    {
        /// <summary>The name given to cash register iCashRegistrNo of the property (param "sCashRegistrName_n" of its invoicing property); "" where it has none.</summary>
        public static string sCashRegistrName(CItem Item, CMdb _mdb, short iCashRegistrNo)
        {
            return _mdb.GetParam(Item.iInvoiceItemId > 0 ? Item.iInvoiceItemId : Item.iItemId, "sCashRegistrName_" + iCashRegistrNo.ToString()) ?? "";
        }
    }
}
