/*
 * Read-only grid of the token's item's service workers, sorted by iSort and then name. Set
 * eWorkerType or iWorkerTypes before showing, because OnLoad reads them to build the kind list for
 * the query.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>
    /// The property's service workers of one kind (eWorkerType), or of the kinds whose bits iWorkerTypes holds
    /// (bit n: kind n): lists them by their order.
    /// </summary>
    public class ServiceWorkers : Form
    {
        public eWorkerType_t eWorkerType = eWorkerType_t.Attendant;
        /// <summary>
        /// A positive mask overrides eWorkerType; 0 keeps the single kind.
        /// </summary>
        public int iWorkerTypes = 0;

        private CInfoToken _Token;
        private CMdb _mdb;
        private DataGridView gvWorkers = new DataGridView();

        public ServiceWorkers(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Text = _Token.Dictionary.Translate("ServiceWorkers");
            ClientSize = new Size(500, 350);
            gvWorkers.Name = "gvWorkers";
            gvWorkers.ReadOnly = true;
            gvWorkers.AllowUserToAddRows = false;
            gvWorkers.Dock = DockStyle.Fill;
            Controls.Add(gvWorkers);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            string sKinds = ((int)eWorkerType).ToString();
            // Example: iWorkerTypes 5 has bits 0 and 2 set, giving the list "0,2".
            if (iWorkerTypes > 0)
            {
                sKinds = "";
                // Only bits 0 to 30 are read; a mask with bit 31 set is negative and never reaches
                // this loop.
                for (int i = 0; i < 31; i++)
                    if ((iWorkerTypes & (1 << i)) != 0)
                        sKinds += (sKinds.Length > 0 ? "," : "") + i.ToString();
            }
            DataSet ds = _mdb.ds("SELECT iWorkerId, sName, iWorkerType, sTel1, sEMailAdd, bActive FROM ServiceWorkers WHERE iItemId = " + _Token.iItemId.ToString()
                + " AND iWorkerType IN (" + sKinds + ") ORDER BY iSort, sName");
            gvWorkers.DataSource = ds.Tables.Count > 0 ? ds.Tables[0] : null;
        }
    }
}
