/*
 * Holds the main window's designer handlers together with a few helpers. Most menu items either
 * open a screen by name through COpenForms.OpenFrm or pass a name to bt_Click. A few reuse another
 * item's handler. H1 keeps the top bar's title and writes it into that bar's page when it can.
 * ChangeFontSize only stores a bounded value, and the coupon search hands the number it gets on
 * through the token's event bus.
 */
using System;
using System.Windows.Forms;
using EZCommon;
using MidaLia.MyClasses;

namespace MidaLia
{
    /// <summary>Form1's designer handlers and the helpers that its parts call and no part declares.</summary>
    public partial class Form1
    {
        /// <summary>
        /// Keeps the title even when the top bar has no page, so the getter returns the last value
        /// set.
        /// </summary>
        string _sH1 = "";

        /// <summary>The title of the screen shown in the main window, in the top bar (its element H1).</summary>
        string H1
        {
            get { return _sH1; }
            set
            {
                _sH1 = value ?? "";
                // With no document or no H1 element the title is only stored. Any failure is
                // logged, not thrown.
                try
                {
                    HtmlElement el = webBrowserTopBar.Document == null ? null : webBrowserTopBar.Document.GetElementById("H1");
                    if (el != null) el.InnerText = _sH1;
                }
                catch (Exception ex) { EZMisc.CLogger.LogErr("Form1.H1", ex); }
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Each tick rewrites the label, to the minute.
            SetClock(DateTime.Now);
        }

        private void SetClock(DateTime dtNow)
        {
            lblClockDate.Text = dtNow.ToString("dd/MM/yyyy HH:mm");
        }

        /// <summary>The main tool bar's font (param iFontSize, 17 unless set; LoadMainToolBar reads it) made larger or smaller.</summary>
        private void ChangeFontSize(int iStep)
        {
            // An unset param converts to 0, and a non-numeric one throws and is caught, leaving 0.
            // A stored 0 is therefore treated as unset. For example, an unset value with step -1
            // gives 17 - 1 = 16, while 29 with step +3 is capped at 30.
            int iFontSize = 0;
            try { iFontSize = Convert.ToInt32(_mdb.GetParam("iFontSize")); }
            catch { }
            if (iFontSize == 0) iFontSize = 17;
            iFontSize = Math.Max(10, Math.Min(30, iFontSize + iStep));
            // Only the param is saved. Nothing here redraws the bar.
            _mdb.SetParam("iFontSize", iFontSize.ToString());
        }

        /// <summary>The main tool bar (panel1) wide, with the buttons' names, or narrow.</summary>
        private void SetToolBarWidth(eToolBarWidth_t eWidth)
        {
            // _eToolBarWidth records the choice for the rest of the window. WIDE gives 200 pixels
            // and any other value gives 60.
            _eToolBarWidth = eWidth;
            panel1.Width = eWidth == eToolBarWidth_t.WIDE ? 200 : 60;
        }

        private void btExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btContactUs_Click(object sender, EventArgs e)
        {
            bt_Click("ContactUs");
        }

        private void btHelp_Click(object sender, EventArgs e)
        {
            bt_Click("Help");
        }

        private void ddlItemBranches_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Without a property or a branch list the selection is ignored. Otherwise the branch
            // index is stored and OnReplBroughtData(null) is run.
            if (_Token.Item == null || _Token.Item.ItemBranchs == null) return;
            _Token.Item.ItemBranchs.iItemBranches_Index = ddlItemBranches.SelectedIndex;
            OnReplBroughtData(null);
        }

        private void lblTempOffLine_Click(object sender, EventArgs e)
        {
            // The status-bar label shares the menu item's handler, as the version label below does
            // with the about item.
            offlineToOnlineToolStripMenuItem_Click(sender, e);
        }

        private void toolStripStatusLabel_ver_Click(object sender, EventArgs e)
        {
            aboutToolStripMenuItem1_Click(sender, e);
        }

        private void inquiriesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bt_Click("Inquiries");
        }

        private void inventoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void inventoryInToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each inventory item opens its screen by the name passed to COpenForms.OpenFrm.
            COpenForms.OpenFrm(this, _Settings, "InventoryIn");
        }

        private void inventoryOutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            COpenForms.OpenFrm(this, _Settings, "InventoryOut");
        }

        private void inventoryStocktakingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            COpenForms.OpenFrm(this, _Settings, "Inventory_Stocktaking");
        }

        private void rptInventoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            COpenForms.OpenFrm(this, _Settings, "Inventory_Report");
        }

        private void itemBranchesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            COpenForms.OpenFrm(this, _Settings, "ItemBranches");
        }

        private void priceCategoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            COpenForms.OpenFrm(this, _Settings, "PriceCategory");
        }

        private void roomStatusToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            COpenForms.OpenFrm(this, _Settings, "RoomStatus");
        }

        private void vendorsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            COpenForms.OpenFrm(this, _Settings, "frmVendors");
        }

        private void toolStripMenuItem_FindCoupon_Click(object sender, EventArgs e)
        {
            // the coupon's number asked, its lines shown (Form1Ext RptCouponLines_ByCouponNo)
            EZResMgr.Forms.FindRes findCoupon = new EZResMgr.Forms.FindRes(_Settings.Token, _mdb);
            findCoupon.sText = _Settings.Token.Dictionary.Translate("Coupon", _Settings.Token.eLang);
            findCoupon.Text = toolStripMenuItem_FindCoupon.Text;
            findCoupon.ShowDialog();
            // sRetVal is read before Dispose. Any result other than OK gives an empty number, so
            // no event is raised.
            string sCouponNo = findCoupon.DialogResult == DialogResult.OK ? findCoupon.sRetVal : "";
            findCoupon.Dispose();
            if (sCouponNo.Length > 0)
                _Settings.Token.GeneralEvent.RaiseEvent("RptCouponLines_ByCouponNo", sCouponNo);
        }
    }
}
