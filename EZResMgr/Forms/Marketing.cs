/*
 * Shows one item's marketing cases (MarketingHeader) newest first, limited to iClientId when it is
 * positive. Selecting a case refills the lower grid with that case's steps (MarketingLines)
 * through FillLines. The Add button hands the trimmed text to Add, which attaches a step to the
 * current case. When no case row is current, Add first creates a case for iClientId, then
 * refreshes what is shown. New header and line ids are each one above the item's current highest
 * id.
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
    /// The marketing screen of a property; iClientId is the client (or order) that it opens on: the marketing cases (MarketingHeader) of
    /// that client (of all where none), the chosen case's steps (MarketingLines), and a step added to it (a new case where there is none).
    /// </summary>
    public class Marketing : Form
    {
        /// <summary>
        /// Must be set before the form loads, because OnLoad filters on it; zero or less lists
        /// every client's cases. Add also stores it as a new case's client.
        /// </summary>
        public int iClientId;

        private CInfoToken _Token;
        private CMdb _mdb;
        private short _iItemId;
        private DataGridView gvHeaders = new DataGridView();
        private DataGridView gvLines = new DataGridView();
        private TextBox txtSummary = new TextBox();
        private Button btAdd = new Button();

        public Marketing(CInfoToken a_Token, CMdb a_mdb, short a_iItemId)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            _iItemId = a_iItemId;
            Name = "Marketing";
            Text = _Token.Dictionary.Translate("Marketing");
            ClientSize = new Size(560, 420);
            int iTop = 5;
            // Each grid is placed 175 pixels below the previous one, and iTop ends just under the
            // second grid, where the text box and button go.
            foreach (DataGridView gv in new DataGridView[] { gvHeaders, gvLines })
            {
                gv.ReadOnly = true;
                gv.AllowUserToAddRows = false;
                gv.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                gv.MultiSelect = false;
                gv.SetBounds(5, iTop, 550, 170);
                iTop += 175;
            }
            gvHeaders.Name = "gvHeaders";
            gvLines.Name = "gvLines";
            gvHeaders.SelectionChanged += delegate { FillLines(); };
            txtSummary.Name = "txtSummary";
            txtSummary.SetBounds(5, iTop, 440, 24);
            btAdd.Name = "btAdd";
            btAdd.Text = _Token.Dictionary.Translate("Add");
            btAdd.SetBounds(450, iTop - 1, 105, 26);
            // The box is cleared after every click, even when Add ignores empty text or fails.
            btAdd.Click += delegate { Add(txtSummary.Text.Trim()); txtSummary.Text = ""; };
            Controls.AddRange(new Control[] { gvHeaders, gvLines, txtSummary, btAdd });
        }

        protected override void OnLoad(EventArgs e)
        {
            // Binding happens before base.OnLoad, so the grids are already filled when Load
            // handlers run.
            FillHeaders();
            base.OnLoad(e);
        }

        private void FillHeaders()
        {
            // A null bDeleted counts as not deleted. Status text comes from the tblStatus rows for
            // MarketingHeader, and is empty when no status row matches.
            gvHeaders.DataSource = _mdb.ds("SELECT H.iLineId, H.iClientId, isnull(C.sFullName, '') AS sFullName, H.sDesc, isnull(S.sDesc, '') AS sStatus FROM MarketingHeader H" +
                " LEFT JOIN Clients C ON C.iClientId = H.iClientId LEFT JOIN tblStatus S ON S.sTblName = 'MarketingHeader' AND S.iStatusId = H.iMarketingStatus" +
                " WHERE H.iItemId = " + _iItemId.ToString() + " AND isnull(H.bDeleted, 0) = 0" + (iClientId > 0 ? " AND H.iClientId = " + iClientId.ToString() : "") +
                " ORDER BY H.iLineId DESC").Tables[0];
            // Refills the steps for whichever header row is current after rebinding.
            FillLines();
        }

        private int iHeaderLineId()
        {
            // Returns 0 when no row is current, for example on an empty list; FillLines then asks
            // for header id 0.
            return gvHeaders.CurrentRow == null ? 0 : Convert.ToInt32(gvHeaders.CurrentRow.Cells["iLineId"].Value);
        }

        private void FillLines()
        {
            gvLines.DataSource = _mdb.ds("SELECT L.iLineId, L.dtStatus, isnull(S.sDesc, '') AS sStatus, L.sSummary, L.dtNextStatus FROM MarketingLines L" +
                " LEFT JOIN tblStatus S ON S.sTblName = 'MarketingLines' AND S.iStatusId = L.iStatus" +
                " WHERE L.iItemId = " + _iItemId.ToString() + " AND L.iHeaderLineId = " + iHeaderLineId().ToString() + " ORDER BY L.dtStatus DESC").Tables[0];
        }

        /// <summary>Adds the step sSummary to the chosen case (to a new case of the client where none is chosen) and shows it.</summary>
        private void Add(string sSummary)
        {
            if (sSummary.Length == 0)
                return;
            try
            {
                int iHeaderId = iHeaderLineId();
                // No case is chosen, so a case is created whose description is the step's own text
                // and whose clerk is the user id cast to short.
                if (iHeaderId == 0)
                {
                    CMarketingHeader oHeader = new CMarketingHeader(_mdb);
                    oHeader.iItemId = _iItemId;
                    // Next id for this item: the highest iLineId plus 1, or 1 when the item has no
                    // cases yet.
                    oHeader.iLineId = _mdb.ExecuteIntScalar("SELECT isnull(max(iLineId), 0) + 1 FROM MarketingHeader WHERE iItemId = " + _iItemId.ToString());
                    oHeader.iClientId = iClientId;
                    oHeader.sDesc = sSummary;
                    oHeader.iClerkId = (short)_Token.iUserId;
                    // The value InsUpd returns becomes the case id that the step is attached to.
                    iHeaderId = oHeader.InsUpd();
                }
                CMarketingLines oLine = new CMarketingLines(_mdb);
                oLine.iItemId = _iItemId;
                oLine.iLineId = _mdb.ExecuteIntScalar("SELECT isnull(max(iLineId), 0) + 1 FROM MarketingLines WHERE iItemId = " + _iItemId.ToString());
                oLine.iHeaderLineId = iHeaderId;
                oLine.iClerkId = _Token.iUserId;
                // The step takes the case's current iMarketingStatus, or 0 when that status is
                // null.
                oLine.iStatus = (short)_mdb.ExecuteIntScalar("SELECT isnull(iMarketingStatus, 0) FROM MarketingHeader WHERE iItemId = " + _iItemId.ToString() + " AND iLineId = " + iHeaderId.ToString());
                oLine.sSummary = sSummary;
                oLine.dtStatus = dt.Now();
                // The next-status date starts equal to the step's own time.
                oLine.dtNextStatus = oLine.dtStatus;
                oLine.InsUpd();
                // If the case is still the current row, only its steps are reloaded; after a new
                // case is created, the headers are reloaded, which also reloads the steps.
                if (iHeaderLineId() == iHeaderId)
                    FillLines();
                else
                    FillHeaders();
            }
            catch (Exception ex)
            {
                // Failures are only logged; the user sees no message.
                CLogger.LogErr("Marketing.Add", ex);
            }
        }
    }
}
