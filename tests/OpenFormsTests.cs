#if MAINWINDOW
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EZCommon;
using MidaLia.MyClasses;
using Xunit;

namespace MidaLia.Tests
{
    /// <summary>
    /// The settings and list screens of the main window's menus (COpenForms.OpenFrm), behind the licence check:
    /// a CSettings on a fresh database, a user who cancels each dialog as it shows and closes each window it leaves open.
    /// </summary>
    public class OpenFormsTests
    {
        /// <summary>Every name that OpenFrm opens a screen for.</summary>
        private static readonly string[] asNames = {
            "RptRoomingList_Edt", "RptOrders_Edt", "DailyRpt_Edt", "RptExtrasList_Edt", "InventoryIn", "InventoryOut", "Inventory_Report", "Inventory_Stocktaking",
            "ActvAirPortBoard", "CheckManuy", "frmHashExport_AccClient", "dynamicCouponSettings", "ItemsList", "ItemBranches", "CheckInOutBoard", "SalesSegment",
            "ProfitCenters", "PriceCategory", "CashRegNames", "PriceLevelsBetweenDates", "PriceList_Hotels", "PlanningBoard", "Marketing", "Inquiries",
            "ActivitySettings_Beginners", "ServiceWorkers", "ActivityResources", "ActvTreatTypes", "frmActivityJoinExtras", "Bills", "ItemPrice", "PriceLevels",
            "SMTPSettings", "GeneralParams", "frmAgents", "frmVendors", "CouponTypes", "MyCouponTypes", "VoucherTypes", "Holidays", "Users", "SIRoomsNames",
            "RoomsInfo", "ActivityInfo", "MngRooms", "frmAddsPriceList", "frmExtrasAndDeptsMng", "frmDayUsePriceList", "frmDepts", "FindReservation", "ResHistory",
            "AddNotice", "OpeningCredits", "SubItemsInfo", "FindInvoice", "MergeClients", "GreetingsSettings", "SMSSettings", "CleanTypes", "ResFormSettings",
            "GuestRegCard", "Advertisers", "ClientStatusTypes", "CouponsCreateSeries", "CouponsSaleSeries", "RoomStatus", "RoomMaintenance", "Operatives" };

        private static CSettings Settings(CTestDb db, eUserPermission_t ePermission)
        {
            db.Exec("INSERT INTO Items (iItemId, iParentItemId, sName) VALUES (1, 0, 'Hotel')");
            db.mdb.RefreshTokenItemsList(db.Token);
            db.Token.iInvoiceItemId = 1;
            db.Token.eUserPermission = ePermission;
            CSettings oSettings = new CSettings();
            oSettings.Token = db.Token;
            oSettings.mdb = db.mdb;
            return oSettings;
        }

        /// <summary>Opens the name as the menu does; the names of the windows it showed, modal (cancelled as they show) or not (closed after).</summary>
        private static List<string> Open(CSettings oSettings, Form frmParent, string sName)
        {
            List<string> lstShown = new List<string>();
            Timer tm = new Timer();
            tm.Interval = 30;
            tm.Tick += delegate
            {
                foreach (Form frm in Application.OpenForms)
                    if (frm.Visible && frm.Modal)
                    {
                        lstShown.Add(frm.Name);
                        frm.DialogResult = DialogResult.Cancel;
                        return;
                    }
            };
            tm.Start();
            try { COpenForms.OpenFrm(frmParent, oSettings, sName); }
            finally { tm.Stop(); tm.Dispose(); }
            List<Form> lstLeft = new List<Form>();
            foreach (Form frm in Application.OpenForms)
                if (frm != frmParent && frm.Visible) lstLeft.Add(frm);
            foreach (Form frm in lstLeft)
            {
                lstShown.Add(frm.Name.Length > 0 ? frm.Name : frm.GetType().Name);
                frm.Close();
            }
            return lstShown;
        }

        [Fact]
        public void OpenFrm_EachName_ShowsItsScreenWithoutError()
        {
            using (CTestDb db = new CTestDb())
            using (Form frmParent = new Form())
            {
                CSettings oSettings = Settings(db, eUserPermission_t.Admin);
                List<string> lstSilent = new List<string>();
                foreach (string sName in asNames)
                {
                    List<string> lstShown = Open(oSettings, frmParent, sName);
                    if (lstShown.Count == 0 || lstShown.TrueForAll(s => s == "frmMsg"))
                        lstSilent.Add(sName);
                }
                Assert.Empty(lstSilent);
                // the screens that take the settings open under their own names
                Assert.Equal(new[] { "frmAgents" }, Open(oSettings, frmParent, "frmAgents").ToArray());
                Assert.Equal(new[] { "RoomMaintenance" }, Open(oSettings, frmParent, "RoomMaintenance").ToArray());
            }
        }

        [Fact]
        public void OpenFrm_BelowThePermission_RefusesAndOpensNothing()
        {
            using (CTestDb db = new CTestDb())
            using (Form frmParent = new Form())
            {
                CSettings oSettings = Settings(db, eUserPermission_t.Receptionist);
                // the workers of the services want a town manager; the room maintenance more than an intermediate user
                Assert.Equal(new[] { "frmMsg" }, Open(oSettings, frmParent, "ServiceWorkers").ToArray());
                Assert.Equal(new[] { "frmMsg" }, Open(oSettings, frmParent, "RoomMaintenance").ToArray());
                oSettings.Token.eUserPermission = eUserPermission_t.Manager;
                Assert.Equal(new[] { "RoomMaintenance" }, Open(oSettings, frmParent, "RoomMaintenance").ToArray());
            }
        }
    }
}
#endif
