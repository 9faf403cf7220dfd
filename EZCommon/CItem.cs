using System;
using EZdb;

namespace EZCommon
{
    /// <summary>A property (a line of Items) as CInfoToken.lstItems holds it.</summary>
    public class CItem
    {
        public short iItemId;
        public short iParentItemId;
        public short iRealParentItemId;
        public short iInvoiceItemId;
        public short iCallCntrItemId;
        public short iMailItemId;
        public bool bSlave;
        public bool bForeignItem;
        public bool bHeadOffice;
        public string sName = "";
        // the property's licences (eLicenseType_t bits, Items.iLicenseType) and the client who owns it (Items.iPropertyOwnerId)
        public int iLicenseType;
        public int iPropertyOwnerId;

        // the sign-in (CSettings.Load): the chain's status, hotel or agent; the branches (Form1's list)
        public int iChainStatus;
        public eItemType_t eItemType;
        public CItemBranchs ItemBranchs = new CItemBranchs();

        /// <summary>The number that the property's SMS show as the sender (Items.sSMSCallBack); "" where none is set.</summary>
        public static string sGetCallBack(CDBInterface dbIO, short iItemId)
        {
            return dbIO.mdb.ExecuteScaler("SELECT sSMSCallBack FROM Items WHERE iItemId = " + iItemId.ToString()) ?? "";
        }
    }
}
