/*
 * Localizes and configures the main form's menu strip. Translate sets each menu item's Text
 * through two lookups, _Settings.mdb.Translate and the token's Dictionary.Translate, in the
 * token's language. It also sets Visible and Enabled from license bits, stored parameters,
 * language, app mode and item id. SetPermissions then gates admin-oriented items by the user's
 * permission level and ends by calling SetMainToolBarPermmissions. Both methods write to some of
 * the same items, such as usersToolStripMenuItem and invoiceBookParamsToolStripMenuItem, so
 * whichever runs later decides their final Enabled state. Translate raises the shared
 * bKeepConnOpen flag on _Settings.mdb while it runs and lowers it at the end.
 */
using System;
using System.Windows.Forms;
using System.IO;
using EZMisc;
using EZMiscForms;
using EZCommon;
using System.Runtime.InteropServices;
using EZInvoice;
namespace MidaLia
{
	[System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name="FullTrust")]
	public partial class Form1 : System.Windows.Forms.Form, EZCommon.IUiForm
	{
		#region Methods

		/// <summary>
		/// Runs one long sequence of lookups and property assignments. Visibility or enablement set
		/// in one step can be overwritten by a later step, such as the
		/// Chain_Item_EnableDisable_MenuItems call or the RoomsOnly pass at the end. Steps that set
		/// the same item must keep this order.
		/// </summary>
		public void Translate()
		{
			// Any exception not caught by the inner try below ends this block at once. Every later
			// item then keeps its previous Text, Visible and Enabled values, and the catch only
			// logs the error.
			try
			{
				// The flag stays raised for the whole batch of lookups that follows. The finally
				// block lowers it again even when an exception ends the method early.
				_Settings.mdb.bKeepConnOpen = true;
				// The dialog button captions are stored on _Settings.Token rather than on this
				// form's controls. Code that reads the token sees the translated captions after
				// this call.
				_Settings.Token.sTranslation_OK = _Settings.mdb.Translate("OK",_Settings.Token.eLang);
				_Settings.Token.sTranslation_Cancel = _Settings.mdb.Translate("Cancel",_Settings.Token.eLang);
				_Settings.Token.sTranslation_TryAgain = _Settings.mdb.Translate("Retry",_Settings.Token.eLang);
				_Settings.Token.sTranslation_Yes = _Settings.mdb.Translate("Yes",_Settings.Token.eLang);
				_Settings.Token.sTranslation_No = _Settings.mdb.Translate("No",_Settings.Token.eLang);

				fileToolStripMenuItem.Text = _Settings.mdb.Translate("File",_Settings.Token.eLang);
				exitToolStripMenuItem.Text = _Settings.mdb.Translate("Exit",_Settings.Token.eLang);
				logOffToolStripMenuItem.Text = _Settings.mdb.Translate("log off",_Settings.Token.eLang);
				changePwdToolStripMenuItem.Text = _Settings.mdb.Translate("changePwd",_Settings.Token.eLang);
                // The parameter is compared as a string with true.ToString(), which is "True". The
                // ordinal comparison is case-sensitive, so a stored "true" or "1" hides both
                // log-off and change-password items.
                logOffToolStripMenuItem.Visible = changePwdToolStripMenuItem.Visible =
                    _mdb.GetParam(_Settings.Token.iRealParentItemId, "bUserMustLogin") == true.ToString() ? true : false;
				SettingsToolStripMenuItem.Text = _Settings.mdb.Translate("Settings",_Settings.Token.eLang);
				findReservationToolStripMenuItem.Text= _Settings.mdb.Translate("FindReservation",_Settings.Token.eLang);
				findInvoiceToolStripMenuItem.Text= _Settings.mdb.Translate("FindInvoice",_Settings.Token.eLang);
				toolStripMenuItem_FindCoupon.Text= _Settings.mdb.Translate("Find",_Settings.Token.eLang)+" "+_Settings.mdb.Translate("Coupon",_Settings.Token.eLang);
				findClientToolStripMenuItem.Text= _Settings.mdb.Translate("Find",_Settings.Token.eLang)+" "+_Settings.mdb.Translate("Client",_Settings.Token.eLang);
				addNoticeToolStripMenuItem.Text= _Settings.mdb.Translate("AddNotice",_Settings.Token.eLang);
				roomMaintenanceToolStripMenuItem1.Text= _Settings.mdb.Translate("roomMaintenance",_Settings.Token.eLang);
				// This inner try keeps a failure in the item-type checks from aborting the rest of
				// Translate. For example, if Token.Item throws on access, the items below keep
				// their prior Enabled state and translation continues at the next step.
				try
				{
					roomMaintenanceToolStripMenuItem1.Enabled = true;
					// Enabled only when the current item's type is Hotel. Any other item type
					// disables the planning board.
					planningBoardToolStripMenuItem.Enabled = _Settings.Token.Item.eItemType == eItemType_t.Hotel ? true : false;
					myCouponTypesToolStripMenuItem.Enabled = couponPublicationToolStripMenuItem.Enabled = couponsCreateSeriesToolStripMenuItem.Enabled = _Settings.Token.Item.eItemType == eItemType_t.Hotel ? true : false; 
					// SetPermissions also assigns usersToolStripMenuItem.Enabled from the user's
					// permission level. The value set here stands only if this method runs after
					// it.
					usersToolStripMenuItem.Enabled = _Settings.Token.Item.eItemType == eItemType_t.Hotel ? true : false; 
				}
				catch
				{
				}
				mergeClientsToolStripMenuItem1.Text= _Settings.mdb.Translate("MergeClients",_Settings.Token.eLang);
				eZCreditToolStripMenuItem.Text= _Settings.mdb.Translate("EZCredit",_Settings.Token.eLang);
				marketingToolStripMenuItem.Text= _Settings.mdb.Translate("Marketing",_Settings.Token.eLang);
				inquiriesToolStripMenuItem.Text= _Settings.mdb.Translate("Inquiries",_Settings.Token.eLang);
				planningBoardToolStripMenuItem.Text= _Settings.mdb.Translate("PlanningBoard",_Settings.Token.eLang);
				workereSchedulerBoardToolStripMenuItem.Text= _Settings.mdb.Translate("WorkersScheduler",_Settings.Token.eLang);
				checkInOutBoardToolStripMenuItem.Text= _Settings.mdb.Translate("checkInOutBoard",_Settings.Token.eLang);

				// restaurant
				restaurantToolStripMenuItem.Enabled = tableSettingsToolStripMenuItem.Enabled =
						(_Settings.Token.iLicenseType & System.Convert.ToInt32(eLicenseType_t.bRestaurant))>0;

				// This uses the token's Dictionary rather than _Settings.mdb as the translation
				// source. The language argument comes from _Settings.Token, while the receiver is
				// _Token.
				restaurantToolStripMenuItem.Text = _Token.Dictionary.Translate("Restaurant",_Settings.Token.eLang);
				tableSettingsToolStripMenuItem.Text = _Token.Dictionary.Translate("Tables",_Settings.Token.eLang);
				voucherTypesToolStripMenuItem1.Text = _Token.Dictionary.Translate("Vouchers",_Token.eLang)+" - "+ _Settings.mdb.Translate("types",_Settings.Token.eLang);

				openFrmtToolStripMenuItem2.Text = _Settings.mdb.Translate("MakeFiles",_Settings.Token.eLang);
				// The open-format item is shown only when the token language is heb. For every
				// other language it is hidden, whatever its license state.
				openFormatToolStripMenuItem.Visible = 
					_Settings.Token.eLang == eLang_t.heb;
				openFormatToolStripMenuItem.Text = _Settings.mdb.Translate("OpenFrmt",_Settings.Token.eLang);

                // Visible only when iItemId is at most 1007 or equals one of the five ids listed.
                // Any other item id hides both the dictionary and system-messages items.
                dictionaryToolStripMenuItem.Visible = sysMsgsToolStripMenuItem.Visible = _Settings.Token.iItemId <= 1007 ||
                    _Settings.Token.iItemId == 5685 || _Settings.Token.iItemId == 4467 || _Settings.Token.iItemId == 2826||
                    _Settings.Token.iItemId == 2085 || _Settings.Token.iItemId == 6501 ;
				dayUsePriceListToolStripMenuItem.Text = _Settings.mdb.Translate("DayUsePriceList",_Settings.Token.eLang);

                #region Off-Line Stuff
                // Visibility here depends only on the language. Enabled is set further down from
                // the invoice license bit, so a heb user without that bit sees the item disabled.
                openFrmtToolStripMenuItem2.Visible = _Settings.Token.eLang == eLang_t.heb;

                // Each caption is built from two separately translated words joined by a space.
                // Word order follows the source order regardless of text direction.
                invoiceDocHeaderToolStripMenuItem.Text = _Settings.mdb.Translate("Output",_Settings.Token.eLang)+" "+_Settings.mdb.Translate("InvoiceDocHeader",_Settings.Token.eLang);
                invoiceDocLinesToolStripMenuItem.Text = _Settings.mdb.Translate("Output",_Settings.Token.eLang)+" "+_Settings.mdb.Translate("InvoiceDocLines",_Settings.Token.eLang);
                invoiceTenderLinesToolStripMenuItem.Text = _Settings.mdb.Translate("Output",_Settings.Token.eLang)+" "+_Settings.mdb.Translate("InvoiceTenderLines",_Settings.Token.eLang);
                checkLineIdContinuityToolStripMenuItem1.Text = _Settings.mdb.Translate("ContinuityLineIdChck",_Settings.Token.eLang);

                ordersPeletToolStripMenuItem.Text = _Settings.mdb.Translate("Output",_Settings.Token.eLang)+" "+_Settings.mdb.Translate("Header",_Settings.Token.eLang)+" "+_Settings.mdb.Translate("Reservations",_Settings.Token.eLang);
                orderLinesPeletToolStripMenuItem.Text = _Settings.mdb.Translate("Output",_Settings.Token.eLang)+" "+_Settings.mdb.Translate("ReservationDetails",_Settings.Token.eLang);

                ordersAddsToolStripMenuItem.Text = _Settings.mdb.Translate("Output",_Settings.Token.eLang)+" "+_Settings.mdb.Translate("Adds",_Settings.Token.eLang);

                peletHazutiToolStripMenuItem1.Text = _Settings.mdb.Translate("PeletHazuti",_Settings.Token.eLang);
                peletDocsTotalToolStripMenuItem1.Text = _Settings.mdb.Translate("PeletDocsTotal",_Settings.Token.eLang);
                exportToolStripMenuItem1.Text = _Settings.mdb.Translate("Export",_Settings.Token.eLang);
                exportExcelToolStripMenuItem1.Text =  _Settings.mdb.Translate("ExportExcel",_Settings.Token.eLang);
                exportHashavshevetToolStripMenuItem1.Text = _Settings.mdb.Translate("Export",_Settings.Token.eLang)+" "+_Settings.mdb.Translate("InvoiceBook",_Settings.Token.eLang);
                #endregion off-line stuff

                // The item's current Text serves as the lookup key. The result therefore depends
                // on what Text holds when this line runs; after one pass, that is the
                // already-translated text.
                billsTypesToolStripMenuItem.Text = _Settings.mdb.Translate(billsTypesToolStripMenuItem.Text,_Settings.Token.eLang);
				actionsToolStripMenuItem.Text = _Settings.mdb.Translate("Actions",_Settings.Token.eLang);
				checkManuyToolStripMenuItem.Text = _Settings.Token.Dictionary.Translate(checkManuyToolStripMenuItem.Text,_Settings.Token.eLang);
				// Both import items appear only for item id 1002. For any other id they are
				// hidden, though their captions are still translated.
				importToolStripMenuItem.Visible = importExtrasToolStripMenuItem.Visible = (_Settings.Token.iItemId == 1002);
				importToolStripMenuItem.Text = _Settings.mdb.Translate(importToolStripMenuItem.Text,_Settings.Token.eLang);
				importExtrasToolStripMenuItem.Text = _Settings.mdb.Translate("Import",_Settings.Token.eLang)+" "+_Settings.mdb.Translate("Extras",_Settings.Token.eLang);
				openingCreditsToolStripMenuItem.Text= _Settings.mdb.Translate("OpeningCredits",_Settings.Token.eLang);
				subItemsInfoToolStripMenuItem.Text = _Settings.mdb.Translate("SubItemsInfo",_Settings.Token.eLang);
				frmGreetingsSettingsToolStripMenuItem.Text = _Settings.mdb.Translate("Greetings_Settings",_Settings.Token.eLang);
				setingsToolStripMenuItem.Text = _Settings.mdb.Translate("CRM",_Settings.Token.eLang);
				resFormSettingsToolStripMenuItem.Text = _Settings.mdb.Translate("ResFormSettings",_Settings.Token.eLang);

                replicateToolStripMenuItem.Text = _Settings.mdb.Translate("DownloadData", _Settings.Token.eLang);

				refreshDataToolStripMenuItem.Text = _Settings.mdb.Translate("refresh data",_Settings.Token.eLang);
				paramsToolStripMenuItem.Text = _Settings.mdb.Translate("EMailSettings",_Settings.Token.eLang);
				generalParamsToolStripMenuItem.Text = _Settings.mdb.Translate("GeneralParams",_Settings.Token.eLang);

                guestRegCardToolStripMenuItem.Text = _Settings.mdb.Translate(guestRegCardToolStripMenuItem.Text,_Settings.Token.eLang);
				frmItemPriceToolStripMenuItem1.Text = _Settings.mdb.Translate("PriceLists",_Settings.Token.eLang);
                // Hidden unconditionally after translation, so the translated caption is never
                // shown.
                frmItemPriceToolStripMenuItem1.Visible = false;
				priceListHotelsToolStripMenuItem.Text = _Settings.mdb.Translate("PriceLists",_Settings.Token.eLang)+" - "+_Settings.mdb.Translate("Standard",_Settings.Token.eLang);
				frmAddsPriceList2ToolStripMenuItem.Text = _Settings.mdb.Translate("frmAddsPriceList",_Settings.Token.eLang);
				extrasAndDeptsMngToolStripMenuItem.Text = _Settings.mdb.Translate("Extras_And_Dept_Mng",_Settings.Token.eLang);
				deptsToolStripMenuItem.Text =  _Settings.mdb.Translate("ExtrasDepts",_Settings.Token.eLang);
				roomStatusToolStripMenuItem1.Text = _Settings.mdb.Translate("RoomStatus",_Settings.Token.eLang);
				invoiceBookParamsToolStripMenuItem.Text = _Settings.mdb.Translate("InvoiceBookParams",_Settings.Token.eLang);
				frmSIRoomsNamesToolStripMenuItem.Text = _Settings.mdb.Translate("frmSIRoomsNames",_Settings.Token.eLang);
				frmPriceLevels2ToolStripMenuItem.Text = _Settings.mdb.Translate("frmPriceLevels",_Settings.Token.eLang);
				priceLevelsBetweenDatesToolStripMenuItem.Text = _Settings.mdb.Translate("PriceLists",_Settings.Token.eLang)+" - "+_Settings.mdb.Translate("Extended",_Settings.Token.eLang);
				priceListsToolStripMenuItem.Text = _Settings.mdb.Translate("Rates",_Settings.Token.eLang);
				generalSettingsToolStripMenuItem.Text = _Settings.mdb.Translate("System",_Settings.Token.eLang);

				ordersToolStripMenuItem.Text = _Settings.mdb.Translate("Orders",_Settings.Token.eLang);
				invoiceBookToolStripMenuItem.Text = _Settings.mdb.Translate("invoiceBook",_Settings.Token.eLang);
                invoiceBookToolStripMenuItem.Visible = true;
				taxSettingsToolStripMenuItem.Text = _Settings.mdb.Translate("TaxSettings",_Settings.Token.eLang);
                taxSettingsToolStripMenuItem.Visible = true;
                expensesTypesToolStripMenuItem.Text = _Settings.mdb.Translate(expensesTypesToolStripMenuItem.Text,_Settings.Token.eLang);

				tblBarcodesToolStripMenuItem.Text = _Settings.mdb.Translate("tblBarcodes",_Settings.Token.eLang);

				accClientToolStripMenuItem.Text = _Settings.mdb.Translate("AccClient",_Settings.Token.eLang);
				roomsInfoToolStripMenuItem1.Text = _Settings.mdb.Translate("RoomsInfo",_Settings.Token.eLang);
				roomGroupsToolStripMenuItem.Text = _Settings.mdb.Translate("RoomsGroup",_Settings.Token.eLang);
				roomsToolStripMenuItem.Text = _Settings.mdb.Translate("Rooms",_Settings.Token.eLang);
				cleanTypesToolStripMenuItem.Text =  _Settings.mdb.Translate("CleanTypes",_Settings.Token.eLang);
				mngRoomsToolStripMenuItem.Text = _Settings.mdb.Translate(mngRoomsToolStripMenuItem.Text,_Settings.Token.eLang);
				frmAgentsToolStripMenuItem.Text = _Settings.mdb.Translate("frmAgents",_Settings.Token.eLang);
				couponTypesToolStripMenuItem.Text = _Settings.mdb.Translate("CouponTypes",_Settings.Token.eLang);
				holidaysEventsToolStripMenuItem.Text = _Settings.mdb.Translate("holidaysEvents",_Settings.Token.eLang);
				// Three lookups joined by spaces produce a caption like "Users and Permissions" in
				// the active language. Each word is translated separately.
				usersToolStripMenuItem.Text = _Settings.mdb.Translate("Users",_Settings.Token.eLang)+" "+
					_Settings.mdb.Translate("and",_Settings.Token.eLang)+" "+
					_Settings.mdb.Translate("Permissions",_Settings.Token.eLang);
				clientStatusTypesToolStripMenuItem.Text =  _Settings.mdb.Translate("ClientStatusTypes",_Settings.Token.eLang);
				advertisersToolStripMenuItem.Text =  _Settings.mdb.Translate("Advertisers",_Settings.Token.eLang);
				salesSegmentToolStripMenuItem.Text =  _Settings.mdb.Translate("SalesSegment",_Settings.Token.eLang);
				profitCentersToolStripMenuItem.Visible = false;
				// This Dictionary.Translate call passes no language argument, unlike most lookups
				// in this method.
				priceCategoryToolStripMenuItem.Text =  _Settings.Token.Dictionary.Translate("PriceCategory");
				priceCategoryToolStripMenuItem.Visible = false;
				profitCentersToolStripMenuItem.Text =  _Settings.mdb.Translate("ProfitCenters",_Settings.Token.eLang);
				myCouponTypesToolStripMenuItem.Text =  _Settings.mdb.Translate("CouponTypes",_Settings.Token.eLang);
				couponPublicationToolStripMenuItem.Text =  _Settings.mdb.Translate("CouponPublication",_Settings.Token.eLang);
				couponsCreateSeriesToolStripMenuItem.Text =  _Settings.mdb.Translate("Coupons_CreateSeries",_Settings.Token.eLang);
				dynamicCouponSettingsToolStripMenuItem.Text = _Settings.mdb.Translate("DynamicCoupons",_Settings.Token.eLang)+" - "+
					_Settings.mdb.Translate("Settings",_Settings.Token.eLang);

				// The file name is appended untranslated after the translated word "Show". The
				// item itself is visible only for heb.
				showMoveInToolStripMenuItem.Text = _Settings.mdb.Translate("Show",_Settings.Token.eLang)+" Movein.doc";
				showMoveInToolStripMenuItem.Visible = _Settings.Token.eLang == eLang_t.heb;
				cashRegNamesToolStripMenuItem.Text = 
					_Settings.mdb.Translate("CashRegister",_Settings.Token.eLang)+" - "+
					_Settings.mdb.Translate("desc",_Settings.Token.eLang);

				// License checks test one bit of iLicenseType with a bitwise AND. If iLicenseType
				// holds bInvoice together with other bits, the AND leaves only bInvoice's bit,
				// which is nonzero, so the item is enabled. Without that bit the result is 0 and
				// the item is disabled.
				openFrmtToolStripMenuItem2.Enabled = ( 
					_Settings.Token.iLicenseType & System.Convert.ToInt32(eLicenseType_t.bInvoice))>0;
				hashExportSettingsToolStripMenuItem.Enabled = ( 
					_Settings.Token.iLicenseType & System.Convert.ToInt32(eLicenseType_t.bInvoice))>0;
				hashExportSettingsToolStripMenuItem.Text = _Settings.mdb.Translate("Export",_Settings.Token.eLang)+" "+_Settings.mdb.Translate("InvoiceBook",_Settings.Token.eLang);

				exportHashavshevetToolStripMenuItem1.Enabled = ( 
					_Settings.Token.iLicenseType & System.Convert.ToInt32(eLicenseType_t.bInvoice))>0;

				// Shown when the language is heb or iCountryCurrency is 0. Enabled still requires
				// the invoice license bit set just above.
				exportHashavshevetToolStripMenuItem1.Visible = _Settings.Token.eLang == eLang_t.heb || _Settings.Token.iCountryCurrency == 0;

				// For non-heb languages this is always true. For heb it requires the invoice bit;
				// for example, heb without bInvoice yields false. SetPermissions overwrites this
				// value with invoiceBookToolStripMenuItem.Enabled.
				invoiceBookParamsToolStripMenuItem.Enabled = ( 
					(_Settings.Token.eLang == eLang_t.heb &&
					(_Settings.Token.iLicenseType & System.Convert.ToInt32(eLicenseType_t.bInvoice))>0) ||
					_Settings.Token.eLang != eLang_t.heb
					);

				expensesTypesToolStripMenuItem.Enabled = ( 
					_Settings.Token.iLicenseType & System.Convert.ToInt32(eLicenseType_t.bInvoice))>0;
				tblBarcodesToolStripMenuItem.Enabled = ( 
					_Settings.Token.iLicenseType & System.Convert.ToInt32(eLicenseType_t.bInvoice))>0;
				accClientToolStripMenuItem.Enabled = ( 
					_Settings.Token.iLicenseType & System.Convert.ToInt32(eLicenseType_t.bInvoice))>0;
				findInvoiceToolStripMenuItem.Enabled = ( 
					_Settings.Token.iLicenseType & System.Convert.ToInt32(eLicenseType_t.bInvoice))>0;

				openingCreditsToolStripMenuItem.Enabled = ( 
					_Settings.Token.iLicenseType & System.Convert.ToInt32(eLicenseType_t.bInvoice))>0;

				// CHAIN

				itemsListToolStripMenuItem.Text =  _Token.Dictionary.Translate("SitesList",_Settings.Token.eLang);
				itemBranchesToolStripMenuItem.Text =  _Token.Dictionary.Translate("ItemBranches",_Settings.Token.eLang);

				// The worker scheduler needs both the activities license bit and a "True"
				// bUseWorkersScheduler parameter. Without the license bit the parameter lookups
				// below are skipped entirely.
				workereSchedulerBoardToolStripMenuItem.Enabled =
					(_Settings.Token.iLicenseType & System.Convert.ToInt32(eLicenseType_t.bActivitiesManagement))>0;
				if (workereSchedulerBoardToolStripMenuItem.Enabled)
				{
					bool bFound = false;
					// The current item is checked first. The item list is scanned only if the
					// current item does not enable the scheduler.
					bFound = _mdb.GetParam(_Settings.Token.iItemId,"bUseWorkersScheduler") == true.ToString();
					if (!bFound)
					{
						// The !bFound condition stops the scan at the first item whose parameter
						// is "True". An empty lstItems leaves bFound false and the item disabled.
						for (int i=0; i<_Settings.Token.lstItems.Count && !bFound;i++)
						{
							// Each list element is cast to CItem. A non-CItem element throws
							// InvalidCastException, which ends Translate in the outer catch.
							CItem item = (CItem)_Settings.Token.lstItems[i];
							bFound = _mdb.GetParam(item.iItemId,"bUseWorkersScheduler") == true.ToString();
						}
					}

					workereSchedulerBoardToolStripMenuItem.Enabled = bFound;
				}

				aboutToolStripMenuItem.Text = _Settings.mdb.Translate("Help",_Settings.Token.eLang);
				helpToolStripMenuItem.Text = _Settings.mdb.Translate("Help",_Settings.Token.eLang);
				aboutToolStripMenuItem1.Text = _Settings.mdb.Translate("About",_Settings.Token.eLang);

				activitiesToolStripMenuItem.Text = _Settings.mdb.Translate("Operatives",_Settings.Token.eLang);
				activitiesTypesToolStripMenuItem.Text = _Settings.mdb.Translate("Operatives",_Settings.Token.eLang)+" - "+_Settings.mdb.Translate("types",_Settings.Token.eLang);
				activitesJoinExtrasToolStripMenuItem1.Text = _Settings.mdb.Translate("ActivitiesJoinExtras",_Settings.Token.eLang);
				actvTreatTypesToolStripMenuItem1.Text = _Settings.mdb.Translate("actvTreatTypes",_Settings.Token.eLang);
				serviceWorkersToolStripMenuItem1.Text = _Settings.mdb.Translate("serviceWorkers",_Settings.Token.eLang);
				activityResourcesToolStripMenuItem.Text = _Settings.mdb.Translate("Resources",_Settings.Token.eLang);
				actSetCenterToolStripMenuItem.Text = _Settings.mdb.Translate("Operatives",_Settings.Token.eLang)+" "+ 
					_Settings.mdb.Translate("Settings",_Settings.Token.eLang)+" "+_Settings.mdb.Translate("with",_Settings.Token.eLang)+" "+ 
					_Settings.mdb.Translate("help",_Settings.Token.eLang);
				activityInfoToolStripMenuItem.Text = _Settings.mdb.Translate("Operatives",_Settings.Token.eLang)+" - "+_Settings.mdb.Translate("I.D",_Settings.Token.eLang);

				// One license test feeds a chained assignment. The activities menu's Enabled and
				// three sub-items' Visible all receive the same bool.
				activitiesToolStripMenuItem.Enabled =
				actSetCenterToolStripMenuItem.Visible = 
				activitiesTypesToolStripMenuItem.Visible = 
				actvTreatTypesToolStripMenuItem1.Visible = 
					(_Settings.Token.iLicenseType & System.Convert.ToInt32(eLicenseType_t.bActivitiesManagement))>0;
				activitesJoinExtrasToolStripMenuItem1.Visible = 
					false;
				serviceWorkersToolStripMenuItem1.Visible = 
					(_Settings.Token.iLicenseType & System.Convert.ToInt32(eLicenseType_t.bActivitiesManagement))>0;
;
				// Word order follows text direction. Left-to-right produces "SMS Settings",
				// right-to-left puts "Settings" first.
				if (_Settings.Token.eLangDir == eDir_t.ltr)
				{
					sMSSettingsToolStripMenuItem.Text = 
						_Token.Dictionary.Translate("SMS",_Settings.Token.eLang)+" "+
						_Token.Dictionary.Translate("Settings",_Settings.Token.eLang);
				}
				else
				{
					sMSSettingsToolStripMenuItem.Text = 
						_Token.Dictionary.Translate("Settings",_Settings.Token.eLang)+" "+
						_Token.Dictionary.Translate("SMS",_Settings.Token.eLang);
				}
				tempOffLineToolStripMenuItem.Text = _Settings.mdb.Translate("tempOffLine",_Settings.Token.eLang);
				// This check reads _Settings.eAppMode. The offline-to-online branch below reads
				// _Settings.Token.eAppMode.
				tempOffLineToolStripMenuItem.Enabled = (_Settings.eAppMode == AppMode.off_line);

				// When offline mode is forced while on_line, the item shows system message 428 as
				// its caption and is made visible.
				if (_mdb.GetParam("bForceOffLine") == true.ToString() && _Settings.Token.eAppMode == AppMode.on_line)
				{
					offlineToOnlineToolStripMenuItem.Text = _Settings.mdb.Msg(428, _Settings.Token.eLang);
					offlineToOnlineToolStripMenuItem.Visible = true;

				}
				else
				{
					offlineToOnlineToolStripMenuItem.Text = _Settings.mdb.Translate("OfflineToOnline",_Settings.Token.eLang);
					// In this branch the item is visible only when on_line and bForceOffLine is
					// not "True". For example, forced and off_line hides it, and not forced and
					// on_line shows it.
					offlineToOnlineToolStripMenuItem.Visible = _Settings.Token.eAppMode == AppMode.on_line && _mdb.GetParam("bForceOffLine") != true.ToString();
				}
				// Only heb and us put a check on a language item. No language item is unchecked
				// here, so an item checked earlier stays checked.
				switch (_Settings.Token.eLang)
				{
					case eLang_t.heb:
						hebToolStripMenuItem.Checked = true;
						break;
					case eLang_t.us:
						try
						{
							System.Convert.ToInt16(
								_mdb.GetParam(
								_Settings.Token.iInvoiceItemId,
								"iDefaultCurrency"));
						}
						catch
						{
						}
						usToolStripMenuItem.Checked = true;
						break;
				}

				//---------- PROPERTY MGT ------- START
				bool bPropertyManagement = false;
				// Property management is on if any item in lstItems has bPropertyManagement equal
				// to "True". The loop stops at the first match, and an empty list leaves it off.
				for (int i=0;
					i<_Settings.Token.lstItems.Count && !bPropertyManagement; i++)
				{
					CItem item = (CItem)_Settings.Token.lstItems[i];
					bPropertyManagement = 
						_mdb.GetParam(item.iItemId,"bPropertyManagement") == true.ToString();
				}
				// The room-groups item and the apartment-management item below are shown or hidden
				// together by this one flag.
				if (bPropertyManagement)
				{
					roomGroupsToolStripMenuItem.Visible =true;
				}
				else
				{
					roomGroupsToolStripMenuItem.Visible=false;
				}

				aptMngToolStripMenuItem.Text = _Token.Dictionary.Translate(aptMngToolStripMenuItem.Text,_Settings.Token.eLang);
				aptMngToolStripMenuItem.Visible = bPropertyManagement;
				//---------- PROPERTY MGT ------- END



				bool bStocks  = 
					(_Settings.Token.iLicenseType & System.Convert.ToInt32(eLicenseType_t.bStocks))>0;

                // Item id 2085 gets the stock menus even without the bStocks license bit.
                if (!bStocks && _Settings.Token.iItemId == 2085)
                    bStocks = true;


				// inventory
				inventoryToolStripMenuItem.Text = _Token.Dictionary.Translate(inventoryToolStripMenuItem.Text,_Settings.Token.eLang);
				inventoryInToolStripMenuItem.Text = _Token.Dictionary.Translate(inventoryInToolStripMenuItem.Text,_Settings.Token.eLang);
				inventoryStocktakingToolStripMenuItem.Text = _Token.Dictionary.Translate("Inv_Stocktaking");
				vendorsToolStripMenuItem.Text = _Token.Dictionary.Translate(vendorsToolStripMenuItem.Text);

				// One bool drives Enabled on three inventory items through a chained assignment.
				// The out and report items below receive the same value.
				inventoryToolStripMenuItem.Enabled = 
					inventoryInToolStripMenuItem.Enabled = 
					inventoryStocktakingToolStripMenuItem.Enabled
					= bStocks;

				inventoryOutToolStripMenuItem.Text = _Token.Dictionary.Translate("Inv_StockOut");
				rptInventoryToolStripMenuItem.Text = _Token.Dictionary.Translate("Inv_RptStock");
				inventoryOutToolStripMenuItem.Enabled =
					rptInventoryToolStripMenuItem.Enabled = 
					bStocks;

				// Called after all the settings above, so any menu state it assigns takes
				// precedence over what this method set earlier.
				Chain_Item_EnableDisable_MenuItems();


				// When RoomQty returns 0, items whose Tag contains "RoomsOnly" are hidden. The
				// walk covers top-level items, their drop-down items and one further level; deeper
				// levels are not checked.
				if (_mdb.RoomQty(System.Convert.ToInt16(0))==0)
				{
					// The foreach casts every top-level entry to ToolStripMenuItem. Any other item
					// type throws InvalidCastException and ends Translate in the outer catch.
					foreach (ToolStripMenuItem mainMenuItem in this.menuStrip1.Items)
					{
						// A null Tag is treated as an empty string, so untagged items stay
						// visible. IndexOf matches a substring, so a Tag like "RoomsOnly,Other"
						// also hides the item.
						if ((mainMenuItem.Tag!=null ? mainMenuItem.Tag.ToString() : "").IndexOf("RoomsOnly")>-1)
							mainMenuItem.Visible = false;

						foreach (ToolStripItem tsi in mainMenuItem.DropDownItems)
						{
							// The exact type comparison skips separators and any class derived
							// from ToolStripMenuItem, so their Tags are never checked.
							if (tsi.GetType() == typeof(ToolStripMenuItem))
							{
								if ((tsi.Tag!=null ? tsi.Tag.ToString() : "").IndexOf("RoomsOnly")>-1)
									tsi.Visible = false;

								foreach (ToolStripItem tsi2 in ((ToolStripMenuItem)tsi).DropDownItems)
								{
									if (tsi2.GetType() == typeof(ToolStripMenuItem))
									{
										if ((tsi2.Tag!=null ? tsi2.Tag.ToString() : "").IndexOf("RoomsOnly")>-1)
											tsi2.Visible = false;
									}
								}
							}
						}
					}
				}
			}
			catch(Exception exc)
			{
				// The error is logged and not rethrown. Translate returns normally with the menu
				// only partly translated and configured.
				CLogger.LogErr("Translate",exc);
			}
			finally
			{
				// Runs on both success and failure, so the flag never stays raised after
				// Translate.
				_Settings.mdb.bKeepConnOpen = false;
			}
		}

		/// <summary>
		/// Enables admin-oriented menu items by comparing the integer value of the user's
		/// permission with eUserPermission_t thresholds. This relies on higher permissions having
		/// higher enum values. SetMainToolBarPermmissions is called after the try block, so it runs
		/// even when an assignment here throws.
		/// </summary>
		private void SetPermissions()
		{
			try
			{
				
				// A slave item not running at the head-office station requires SuperAdmin for user
				// management. Every other case requires Admin.
				if (_Settings.Token.Item.bSlave && !_Settings.Token.bHeadOfficeStation)
				{
					usersToolStripMenuItem.Enabled = 
					Convert.ToInt32(_Settings.Token.eUserPermission) >= 
						Convert.ToInt32(eUserPermission_t.SuperAdmin);
				} 
				else
				{
					usersToolStripMenuItem.Enabled = 
					Convert.ToInt32(_Settings.Token.eUserPermission) >= 
					Convert.ToInt32(eUserPermission_t.Admin);
				}

				subItemsInfoToolStripMenuItem.Enabled = 
					_Settings.Token.eUserPermission == eUserPermission_t.Hotel ||
					_Settings.Token.eUserPermission == eUserPermission_t.Admin;

				// Each of these items uses the same test: the permission value must be at least
				// Admin's. For example, Admin or any higher value enables the item, and any lower
				// value disables it.
				frmSIRoomsNamesToolStripMenuItem.Enabled = 
					Convert.ToInt32(_Settings.Token.eUserPermission) >= 
					Convert.ToInt32(eUserPermission_t.Admin);

				subItemsInfoToolStripMenuItem.Enabled = 
					Convert.ToInt32(_Settings.Token.eUserPermission) >= 
					Convert.ToInt32(eUserPermission_t.Admin);

				roomsInfoToolStripMenuItem1.Enabled = 
					Convert.ToInt32(_Settings.Token.eUserPermission) >= 
					Convert.ToInt32(eUserPermission_t.Admin);

				cleanTypesToolStripMenuItem.Enabled = 
					Convert.ToInt32(_Settings.Token.eUserPermission) >= 
					Convert.ToInt32(eUserPermission_t.Admin);

				mngRoomsToolStripMenuItem.Enabled = 
					Convert.ToInt32(_Settings.Token.eUserPermission) >= 
					Convert.ToInt32(eUserPermission_t.Admin);

				roomGroupsToolStripMenuItem.Enabled = 
					Convert.ToInt32(_Settings.Token.eUserPermission) >= 
					Convert.ToInt32(eUserPermission_t.Admin);

				billsTypesToolStripMenuItem.Enabled = 
					Convert.ToInt32(_Settings.Token.eUserPermission) >= 
					Convert.ToInt32(eUserPermission_t.Admin);


				// Both conditions must hold. An Admin user without the bInvoice license bit, or a
				// licensed user below Admin, gets the invoice book disabled.
				invoiceBookToolStripMenuItem.Enabled = 
					(_Settings.Token.iLicenseType & System.Convert.ToInt32(eLicenseType_t.bInvoice))>0 &&
					Convert.ToInt32(_Settings.Token.eUserPermission) >= Convert.ToInt32(eUserPermission_t.Admin);

				// The params item copies the invoice book's result. This replaces the
				// language-based value Translate assigned, if Translate ran first.
				invoiceBookParamsToolStripMenuItem.Enabled = invoiceBookToolStripMenuItem.Enabled;

				exportExcelToolStripMenuItem1.Enabled = 
					Convert.ToInt32(_Settings.Token.eUserPermission) >= 
					Convert.ToInt32(eUserPermission_t.Admin);

				SettingsToolStripMenuItem.Enabled = Convert.ToInt32(_Settings.Token.eUserPermission)> 
						Convert.ToInt32(eUserPermission_t.RestaurantAmid);

				// Only HouseKeeping users lose the Actions menu. Every other permission level
				// keeps it enabled.
				actionsToolStripMenuItem.Enabled = 
					!(_Settings.Token.eUserPermission == eUserPermission_t.HouseKeeping);

				SettingsToolStripMenuItem.Enabled = 
					!(_Settings.Token.eUserPermission == eUserPermission_t.HouseKeeping);
			}
			catch(Exception exc)
			{
				// The user sees a generic message, and the exception details go only to the log.
				CMsg.Show(
					_Settings.Token,
					"SetPermissions Error!",
					MessageBoxButtons.OK,
					MessageBoxIcon.Asterisk);
				CLogger.LogErr("SetPermissions",exc);
			}
			// Outside the try block, so the toolbar permissions are applied even after a failure
			// above.
			SetMainToolBarPermmissions();
		}
		#endregion

	}
}
