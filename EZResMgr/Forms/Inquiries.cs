/*
 * Shows a property's open inquiries above the last month's updates and lets the clerk move the
 * selected inquiry on by one status. The constructor builds both read-only grids and calls Fill.
 * NextStatus reloads the selected MarketingHeader row and saves it with the following
 * MarketingLines status, or 255 when none is left. It then adds an update line and calls Fill
 * again, so a closed inquiry drops out of the upper grid. Errors in either method are logged, not
 * shown.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>
    /// The inquiries of a property (or of its call centre); the caller opens it and reads nothing back: the open inquiries (MarketingHeader,
    /// iMarketingStatus 0 open, 255 closed, else a tblStatus MarketingLines code), the updates of the last month (CLocalMdb.dsRptInquiries),
    /// and the chosen inquiry moved on to its next status (an update line; closed after the last status).
    /// </summary>
    public class Inquiries : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        private short _iItemId;
        private DataGridView gvInquiries = new DataGridView();
        private DataGridView gvUpdates = new DataGridView();
        private Button btNextStatus = new Button();

        public Inquiries(CMdb a_mdb, CInfoToken a_Token, short a_iItemId)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            _iItemId = a_iItemId;
            Name = "Inquiries";
            Text = _Token.Dictionary.Translate("Inquiries");
            ClientSize = new Size(560, 420);
            int iTop = 5;
            // Both grids get the same settings; iTop steps by 185, so the second grid sits at 190
            // and the button below it at 375.
            foreach (DataGridView gv in new DataGridView[] { gvInquiries, gvUpdates })
            {
                gv.ReadOnly = true;
                gv.AllowUserToAddRows = false;
                gv.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                gv.MultiSelect = false;
                gv.SetBounds(5, iTop, 550, 180);
                iTop += 185;
            }
            gvInquiries.Name = "gvInquiries";
            gvUpdates.Name = "gvUpdates";
            btNextStatus.Name = "btNextStatus";
            btNextStatus.Text = _Token.Dictionary.Translate("Next status");
            btNextStatus.SetBounds(5, iTop, 150, 26);
            btNextStatus.Click += delegate { NextStatus(); };
            Controls.AddRange(new Control[] { gvInquiries, gvUpdates, btNextStatus });
            Fill();
        }

        private void Fill()
        {
            try
            {
                // A null status counts as 0, open. Status 255 and deleted rows are left out, and
                // the left joins keep inquiries that have no client or status name, showing empty
                // text.
                gvInquiries.DataSource = _mdb.ds("SELECT H.iLineId, isnull(C.sFullName, '') AS sFullName, H.sDesc, isnull(H.iMarketingStatus, 0) AS iStatus, isnull(S.sDesc, '') AS sStatus" +
                    " FROM MarketingHeader H LEFT JOIN Clients C ON C.iClientId = H.iClientId LEFT JOIN tblStatus S ON S.sTblName = 'MarketingLines' AND S.iStatusId = H.iMarketingStatus" +
                    " WHERE H.iItemId = " + _iItemId.ToString() + " AND isnull(H.bDeleted, 0) = 0 AND isnull(H.iMarketingStatus, 0) <> 255 ORDER BY H.iLineId").Tables[0];
                // The updates grid covers from one month before today up to today.
                gvUpdates.DataSource = MidaLia.CLocalMdb.dsRptInquiries(_mdb, _Token, DateTime.Today.AddMonths(-1), DateTime.Today, 0, "").Tables[0];
            }
            catch (Exception ex)
            {
                CLogger.LogErr("Inquiries.Fill", ex);
            }
        }

        /// <summary>Moves the chosen inquiry to the status after its own (closed after the last), with an update line of it.</summary>
        public void NextStatus()
        {
            if (gvInquiries.CurrentRow == null)
                return;
            try
            {
                int iLineId = Convert.ToInt32(gvInquiries.CurrentRow.Cells["iLineId"].Value);
                // If the row is gone, Rows[0] throws and the catch below logs it with nothing
                // saved.
                DataRow dr = _mdb.ds("SELECT * FROM MarketingHeader WHERE iItemId = " + _iItemId.ToString() + " AND iLineId = " + iLineId.ToString()).Tables[0].Rows[0];
                CMarketingHeader oHeader = new CMarketingHeader(_mdb);
                oHeader.iItemId = _iItemId;
                oHeader.iLineId = iLineId;
                oHeader.iAdvertiserId = (short)EZMisc.CMisc.ToDecimal(dr["iAdvertiserId"]);
                oHeader.iClientId = (int)EZMisc.CMisc.ToDecimal(dr["iClientId"]);
                oHeader.iContactId = (int)EZMisc.CMisc.ToDecimal(dr["iContactId"]);
                oHeader.sDesc = dr["sDesc"].ToString();
                oHeader.iClerkId = (short)EZMisc.CMisc.ToDecimal(dr["iClerkId"]);
                short iStatus = (short)EZMisc.CMisc.ToDecimal(dr["iMarketingStatus"]);
                // The next status is the smallest MarketingLines code above the current one and
                // below 255. With codes 1, 3 and 5, status 3 moves to 5; status 5 finds none, so
                // the next line sets 255, closed.
                string sNext = _mdb.ExecuteScaler("SELECT min(iStatusId) FROM tblStatus WHERE sTblName = 'MarketingLines' AND iStatusId > " + iStatus.ToString() + " AND iStatusId < 255");
                oHeader.iMarketingStatus = string.IsNullOrEmpty(sNext) ? (short)255 : Convert.ToInt16(sNext);
                // The header is saved before the update line, so a failure while writing the line
                // leaves the new status saved without its line.
                oHeader.InsUpd();

                CMarketingLines oLine = new CMarketingLines(_mdb);
                oLine.iItemId = _iItemId;
                // Line ids run per property: the next one is the highest plus one, or 1 when the
                // property has none.
                oLine.iLineId = _mdb.ExecuteIntScalar("SELECT isnull(max(iLineId), 0) + 1 FROM MarketingLines WHERE iItemId = " + _iItemId.ToString());
                oLine.iHeaderLineId = iLineId;
                oLine.iClerkId = _Token.iUserId;
                oLine.iStatus = oHeader.iMarketingStatus;
                oLine.dtStatus = dt.Now();
                // The update line carries the header's new status, with the current time as both
                // its status time and its next-status time.
                oLine.dtNextStatus = oLine.dtStatus;
                oLine.InsUpd();
                Fill();
            }
            catch (Exception ex)
            {
                CLogger.LogErr("Inquiries.NextStatus", ex);
            }
        }
    }
}
