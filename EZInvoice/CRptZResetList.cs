using System;
using EZdb;
using EZMisc;

namespace EZInvoice
{
    /// <summary>
    /// The restart of the invoices' internal numbering of a property and business number (iHPIndex) after a Z report:
    /// the next invoice takes the key iResetLimit, which must lie above every key given so far.
    /// </summary>
    public class CRptZResetList
    {
        private CMdb _mdb;
        private short _iHPIndex;
        private short _iItemId;

        public CRptZResetList(CMdb a_mdb, short a_iHPIndex, short a_iItemId)
        {
            _mdb = a_mdb;
            _iHPIndex = a_iHPIndex;
            _iItemId = a_iItemId;
        }

        public int getiMaxInvoiceInternalKey()
        {
            return _mdb.ExecuteIntScalar("SELECT isnull(max(iInvoiceInternalKey), 0) FROM InvoiceHeader WHERE iItemId = " + _iItemId + " AND isnull(iHPIndex, 0) = " + _iHPIndex);
        }

        /// <summary>Sets the next internal key to iResetLimit (the local database's; a tablet's service keeps its own).</summary>
        public bool ResetBy(CWebService oWebService, int iResetLimit)
        {
            if (iResetLimit <= getiMaxInvoiceInternalKey()) return false;
            try
            {
                return _mdb.ExecuteSQL("ALTER TABLE InvoiceHeader ALTER COLUMN iInvoiceInternalKey IDENTITY (" + iResetLimit + ", 1)");
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CRptZResetList.ResetBy", ex);
                return false;
            }
        }
    }
}
