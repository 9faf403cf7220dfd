/*
 * Opens one of the application's setup, inventory, search or report windows, chosen by a string
 * key, after running a chain of access checks against the session token held in CSettings. OpenFrm
 * applies its gates in a fixed order: user permission level, head-office blocks, slave and branch
 * blocks, the foreign-item whitelist, and finally the slave-item rules that also set the coupon
 * level. Every gate that fails shows a message and returns. The second switch then builds the
 * matching form from the token and database object and shows it, either modally or modelessly. The
 * reservation and invoice keys first run a search dialog, then turn its result into report data
 * for an HTML viewer. Keys that pass the gates but match no case in the final switch open nothing.
 */
using EZBrain;
using EZCommon;
using MidaLia.Forms;
using EZInvoice.Forms;
using EZMisc;
using EZMiscForms;
using EZResMgr;
using EZResMgr.Forms;
using EZdb;
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

namespace MidaLia.MyClasses
{
	/// <summary>
	/// Holds no state of its own; each call works only through the CSettings instance passed in.
	/// </summary>
	public static class COpenForms
	{
		/// <summary>
		/// The key in a_sFrm is matched by exact, case-sensitive string comparison. frmParent is
		/// used only as the owner of the coupon-level choice dialog.
		/// </summary>
		public static void OpenFrm(Form frmParent, CSettings _Settings, string a_sFrm)
		{
			// This runs before any check, so it happens even when the request is then denied.
			_Settings.Token.MarkSystemClicked();
			// bAllowed starts true, so a key not listed in the permission switch needs no
			// particular user level. bItemLevel later chooses between the item's own id and its
			// parent id for the coupon forms.
			bool bAllowed = true;
			bool bHeadOfficeBlocked = false;
			bool bSlaveBlocked = false;
			bool bItemLevel = false;
			// mdb and token are local shortcuts. token is the same object as _Settings.Token, and
			// the code uses both forms interchangeably.
			CMdb mdb = _Settings.mdb;
			CInfoToken token = _Settings.Token;
			// First gate: the user permission level. The comparisons follow enum order, so ">
			// Basic" admits every level ranked above Basic.
			switch (a_sFrm)
			{
			case "Bills":
			case "ItemPrice":
			case "PriceLevels":
			case "PriceLevelsBetweenDates":
			case "PriceList_Hotels":
			case "Advertisers":
			case "MyCouponTypes":
			case "CouponsCreateSeries":
			case "RptCouponDuplicates":
			case "RptCouponsNotExists":
			case "RoomStatus":
			case "frmAddsPriceList":
			case "frmDepts":
			case "frmActivityJoinExtras":
			case "ActvTreatTypes":
			case "ActivitySettings_Beginners":
			case "SalesSegment":
			case "ProfitCenters":
			case "PriceCategory":
			case "ItemsList":
			case "ItemBranches":
			case "CouponTypes":
			case "SIRoomsNames":
			case "SubItemsInfo":
			case "RoomsInfo":
			case "MngRooms":
			case "dynamicCouponSettings":
			case "Operatives":
			case "CashRegNames":
			case "frmExtrasAndDeptsMng":
			case "frmDayUsePriceList":
			case "RptRoomingList_Edt":
			case "RptOrders_Edt":
			case "RptExtrasList_Edt":
				bAllowed = (_Settings.Token.eUserPermission > eUserPermission_t.Basic);
				break;
			case "ServiceWorkers":
				// This comparison is inclusive, so a TownManager user passes, unlike the strict
				// comparisons in the other two groups.
				bAllowed = (_Settings.Token.eUserPermission >= eUserPermission_t.TownManager);
				break;
			case "AddNotice":
			case "RoomMaintenance":
			case "MergeClients":
				bAllowed = (_Settings.Token.eUserPermission > eUserPermission_t.Intermediate);
				break;
			}
			// The denial text is translated through the token dictionary into the session
			// language.
			if (!bAllowed)
			{
				CMsg.Show(_Settings.Token, token.Dictionary.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			// Second gate: it applies only when the session runs as head office.
			if (_Settings.Token.bHeadOffice)
			{
				switch (a_sFrm)
				{
				case "Bills":
				case "ItemPrice":
				case "PriceLevels":
				case "PriceLevelsBetweenDates":
				case "PriceList_Hotels":
				case "SIRoomsNames":
				case "SubItemsInfo":
				case "RoomsInfo":
				case "CleanTypes":
				case "MngRooms":
				case "GuestRegCard":
				case "RoomMaintenance":
				case "RptExtrasList_Edt":
					// These keys are blocked at head office whatever the head office type is.
					bHeadOfficeBlocked = true;
					break;
				case "frmAgents":
				case "frmVendors":
				case "CouponTypes":
				case "Holidays":
				case "Advertisers":
				case "ClientStatusTypes":
				case "GreetingsSettings":
				case "SMSSettings":
				case "RoomStatus":
				case "InventoryIn":
				case "Inventory_Stocktaking":
				case "Inventory_Report":
				case "InventoryOut":
				case "ItemBranches":
					// These keys are blocked only for an Accommodation head office. For example, a
					// Chain head office can still open Holidays or InventoryIn.
					bHeadOfficeBlocked = (_Settings.Token.eHeadOfficeType == eHeadOffice_t.Accommodation);
					break;
				}
				if (bHeadOfficeBlocked)
				{
					// Message 155 is read from the database message table in the session language.
					CMsg.Show(_Settings.Token, mdb.Msg(155, _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}
			}
			// Third gate: it applies on a head-office station that is not logged in as head
			// office, or when the current item is a slave whose parent id differs from its own id.
			if ((_Settings.Token.bHeadOfficeStation && !_Settings.Token.bHeadOffice) || (_Settings.Token.Item.bSlave && _Settings.Token.iParentItemId != _Settings.Token.iItemId))
			{
				switch (a_sFrm)
				{
				case "Holidays":
				case "RoomStatus":
					// Holidays and RoomStatus are blocked here only for a slave item, so a
					// head-office station on a non-slave item passes. ItemsList is blocked under
					// either condition.
					bSlaveBlocked = _Settings.Token.Item.bSlave;
					break;
				case "ItemsList":
					bSlaveBlocked = true;
					break;
				}
				if (bSlaveBlocked)
				{
					CMsg.Show(_Settings.Token, mdb.Msg(163, _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}
			}
			// This check does not depend on the station condition above: any session with a
			// positive branch id is refused ItemBranches.
			if (token.iItemBranchId > 0 && a_sFrm == "ItemBranches")
			{
				bSlaveBlocked = true;
			}
			// At this point bSlaveBlocked can be true only from the branch check above, because
			// the earlier block returns whenever it sets the flag.
			if (bSlaveBlocked)
			{
				CMsg.Show(_Settings.Token, mdb.Msg(163, _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			// Fourth gate: a foreign item may open only the seven whitelisted keys. Every other
			// key is denied, including keys that no earlier switch lists.
			if (_Settings.Token.Item.bForeignItem)
			{
				string sExpression = a_sFrm;
				if (sExpression == "ResFormSettings" || sExpression == "FindReservation" || sExpression == "ItemPrice" || sExpression == "PriceLevels" || sExpression == "PriceLevelsBetweenDates" || sExpression == "PriceList_Hotels" || sExpression == "GeneralParams")
				{
					bAllowed = true;
				}
				else
				{
					bAllowed = false;
				}
				if (!bAllowed)
				{
					CMsg.Show(_Settings.Token, token.Dictionary.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					return;
				}
			}
			// Fifth gate: a slave item on a station that is not a head-office station. Opening
			// Users requires SystemFull here.
			if (_Settings.Token.Item.bSlave && !_Settings.Token.bHeadOfficeStation)
			{
				if (a_sFrm == "Users")
				{
					bAllowed = (_Settings.Token.eUserPermission >= eUserPermission_t.SystemFull);
				}
				if (a_sFrm == "CouponTypes" || a_sFrm == "MyCouponTypes" || a_sFrm == "dynamicCouponSettings")
				{
					// The user picks a level for the coupon forms. A return of 1 (the option
					// labelled with the item level) selects item level. Any other return selects
					// head-office level.
					bItemLevel = (CMsg.ShowOptions(frmParent, _Settings.Token, token.Dictionary.Translate("level", _Settings.Token.eLang) + ": " + token.Dictionary.Translate("Item", _Settings.Token.eLang), token.Dictionary.Translate("level", _Settings.Token.eLang) + ": " + token.Dictionary.Translate("HeadOffice", _Settings.Token.eLang)) == 1);
					if (!bItemLevel)
					{
						// Working at head-office level from a slave item requires SystemFull, and
						// this overwrites any result from the Users check.
						bAllowed = (_Settings.Token.eUserPermission >= eUserPermission_t.SystemFull);
					}
				}
				if (!bAllowed)
				{
					CMsg.Show(_Settings.Token, token.Dictionary.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					return;
				}
			}
			else
			{
				// Outside the slave-item case, the coupon forms always work at item level without
				// asking.
				if (a_sFrm == "CouponTypes" || a_sFrm == "MyCouponTypes" || a_sFrm == "dynamicCouponSettings")
				{
					bItemLevel = true;
				}
				if (!bAllowed)
				{
					CMsg.Show(_Settings.Token, token.Dictionary.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					return;
				}
			}
			// Dispatch. ShowDialog blocks until the form closes, while Show returns immediately
			// and leaves the form open alongside the caller.
			switch (a_sFrm)
			{
			case "RptRoomingList_Edt":
			case "RptOrders_Edt":
			case "DailyRpt_Edt":
			case "RptExtrasList_Edt":
			{
				// The four report-edit keys share one column-selection dialog, which receives the
				// key itself to tell them apart.
				ColsSelection colsSelection = new ColsSelection(token, mdb, a_sFrm);
				colsSelection.ShowDialog();
				break;
			}
			case "InventoryIn":
			{
				frmInventory frmInventoryIn = new frmInventory(_Settings, eFormInventory_t.Inv_StockIn);
				frmInventoryIn.Show();
				break;
			}
			case "InventoryOut":
			{
				frmInventory frmInventoryOut = new frmInventory(_Settings, eFormInventory_t.Inv_StockOut);
				frmInventoryOut.Show();
				break;
			}
			case "Inventory_Report":
			case "Inventory_Stocktaking":
			{
				// In Client mode, when the web service reports online and InventoryProcess returns
				// zero or more, replication of the Inventory table is started with the current
				// time minus 15 minutes. The inventory form opens afterwards whatever the outcome.
				if (_Settings.Token.eAppMode == AppMode.Client)
				{
					CWebService webService = new CWebService(_Settings.Token);
					if (webService.IsOnLine && webService.InventoryProcess(_Settings.Token.iInvoiceItemId) >= 0)
					{
						CDoRepl.ReplOneTbl_OnDiferentThread(_Settings.Token, "Inventory", DateTime.Now.AddMinutes(-15));
					}
				}
				if (a_sFrm == "Inventory_Report")
				{
					frmInventory frmInventoryReport = new frmInventory(_Settings, eFormInventory_t.Inv_RptStock);
					frmInventoryReport.Show();
				}
				else
				{
					frmInventory frmStocktaking = new frmInventory(_Settings, eFormInventory_t.Inv_Stocktaking);
					frmStocktaking.Show();
				}
				break;
			}
			case "ActvAirPortBoard":
			{
				ActvAirPortBoard actvAirPortBoard = new ActvAirPortBoard(_Settings.Token, mdb);
				// The title joins two translated words with " - ".
				actvAirPortBoard.Text = _Settings.Token.Dictionary.Translate("Activities", _Settings.Token.eLang) + " - " + _Settings.Token.Dictionary.Translate("WaitingList", _Settings.Token.eLang);
				actvAirPortBoard.Show();
				break;
			}
			case "CheckManuy":
			{
				CheckManuy checkManuy = new CheckManuy(_Settings.Token, mdb);
				checkManuy.Show();
				break;
			}
			case "frmHashExport_AccClient":
			{
				frmHashExport_AccClient frmHashExport = new frmHashExport_AccClient(_Settings.Token, mdb);
				frmHashExport.ShowDialog();
				break;
			}
			case "dynamicCouponSettings":
			{
				// bItemLevel selects the id. For example, for item 12 with parent 3, item level
				// passes 12 and head-office level passes 3.
				DynamicCoupon_Settings dynamicCouponSettings = new DynamicCoupon_Settings(_Settings.Token, bItemLevel ? _Settings.Token.Item.iItemId : _Settings.Token.Item.iParentItemId, mdb);
				dynamicCouponSettings.ShowDialog();
				break;
			}
			case "ItemsList":
			{
				Items items = new Items(_Settings.Token, mdb);
				items.ShowDialog();
				break;
			}
			case "ItemBranches":
			{
				ItemBranches itemBranches = new ItemBranches(_Settings.Token, mdb);
				itemBranches.ShowDialog();
				break;
			}
			case "CheckInOutBoard":
			{
				// This board is kept to one instance. IsFormOpen is asked for an open form under
				// this key, and the cast expects either a CheckInOutBoard or null. An existing
				// board is only brought to the front.
				CheckInOutBoard checkInOutBoard = (CheckInOutBoard)_Settings.Token.Forms.IsFormOpen(a_sFrm);
				if (checkInOutBoard == null)
				{
					checkInOutBoard = new CheckInOutBoard(_Settings.Token, mdb);
					checkInOutBoard.Show();
				}
				else
				{
					checkInOutBoard.Activate();
				}
				break;
			}
			case "SalesSegment":
			{
				// tblStatus serves four lookup tables. The first argument is the owning id and the
				// fourth names the table. Three of them use the parent item id.
				tblStatus salesSegment = new tblStatus(_Settings.Token.iParentItemId, _Settings.Token, mdb, "SalesSegment", token.Dictionary.Translate("SalesSegment", _Settings.Token.eLang));
				salesSegment.ShowDialog();
				break;
			}
			case "ProfitCenters":
			{
				// The table name passed here is "ProfitCenter", which differs from the key
				// "ProfitCenters".
				tblStatus profitCenters = new tblStatus(_Settings.Token.iParentItemId, _Settings.Token, mdb, "ProfitCenter", token.Dictionary.Translate("ProfitCenters", _Settings.Token.eLang));
				profitCenters.ShowDialog();
				break;
			}
			case "PriceCategory":
			{
				tblStatus priceCategory = new tblStatus(_Settings.Token.iParentItemId, _Settings.Token, mdb, "PriceCategory", token.Dictionary.Translate("PriceCategory", _Settings.Token.eLang));
				priceCategory.ShowDialog();
				break;
			}
			case "CashRegNames":
			{
				// Cash register names are owned by the invoice item id instead of the parent item
				// id.
				tblStatus cashRegNames = new tblStatus(_Settings.Token.iInvoiceItemId, _Settings.Token, mdb, "CashRegName", token.Dictionary.Translate("CashRegister", _Settings.Token.eLang) + " - " + token.Dictionary.Translate("Desc", _Settings.Token.eLang));
				cashRegNames.ShowDialog();
				break;
			}
			case "PriceLevelsBetweenDates":
			{
				PriceLevels_BetweenDates priceLevels_BetweenDates = new PriceLevels_BetweenDates(_Settings, _Settings.Token, mdb);
				// This is the only form shown with _Settings.Frm as its owner.
				priceLevels_BetweenDates.ShowDialog(_Settings.Frm);
				break;
			}
			case "PriceList_Hotels":
			{
				PriceList_Hotels priceList_Hotels = new PriceList_Hotels(_Settings, _Settings.Token, mdb);
				priceList_Hotels.Show();
				break;
			}
			case "PlanningBoard":
			{
				PlanningBoard planningBoard = new PlanningBoard(_Settings.Token, mdb);
				planningBoard.Show();
				break;
			}
			case "Marketing":
			{
				Marketing marketing = new Marketing(_Settings.Token, mdb, _Settings.Token.iItemId);
				marketing.Show();
				break;
			}
			case "Inquiries":
			{
				Inquiries inquiries = new Inquiries(mdb, _Settings.Token, _Settings.Token.iItemId);
				inquiries.Show();
				break;
			}
			case "ActivitySettings_Beginners":
			{
				ActivitySettings_Beginners activitySettingsBeginners = new ActivitySettings_Beginners(_Settings.Token, mdb);
				activitySettingsBeginners.ShowDialog();
				break;
			}
			case "ServiceWorkers":
			{
				ServiceWorkers serviceWorkers = new ServiceWorkers(_Settings.Token, mdb);
				// The mask is 2^1 + 2^4 = 2 + 16 = 18, which sets bits 1 and 4. Convert.ToInt32
				// turns the double sum from Math.Pow into an int.
				serviceWorkers.iWorkerTypes = Convert.ToInt32(Math.Pow(2, 1) + Math.Pow(2, 4));
				serviceWorkers.ShowDialog();
				break;
			}
			case "ActivityResources":
			{
				ServiceWorkers activityResources = new ServiceWorkers(_Settings.Token, mdb);
				// The same form class is reused, but it is restricted through the single
				// eWorkerType value instead of the iWorkerTypes mask.
				activityResources.eWorkerType = eWorkerType_t.ActivityResource;
				activityResources.ShowDialog();
				break;
			}
			case "ActvTreatTypes":
			{
				ActvTreatTypes actvTreatTypes = new ActvTreatTypes(_Settings.Token, mdb);
				actvTreatTypes.ShowDialog();
				break;
			}
			case "frmActivityJoinExtras":
			{
				ActivityJoinExtras activityJoinExtras = new ActivityJoinExtras(_Settings.Token, mdb, 0, 0);
				activityJoinExtras.ShowDialog();
				break;
			}
			case "Bills":
			{
				BillsTypes billsTypes = new BillsTypes(_Settings.Token, mdb);
				billsTypes.ShowDialog();
				break;
			}
			case "ItemPrice":
			{
				ItemPriceLists itemPriceLists = new ItemPriceLists(_Settings);
				itemPriceLists.ShowDialog();
				break;
			}
			case "PriceLevels":
			{
				frmPriceLevels frmPriceLevels = new frmPriceLevels(_Settings);
				frmPriceLevels.ShowDialog();
				break;
			}
			case "SMTPSettings":
			{
				frmParams frmSmtpParams = new frmParams(_Settings.Token, mdb);
				frmSmtpParams.ShowDialog();
				break;
			}
			case "GeneralParams":
			{
				SysParams sysParams = new SysParams(_Settings.Token, mdb);
				sysParams.ShowDialog();
				break;
			}
			case "frmAgents":
			{
				frmAgents frmAgents = new frmAgents(_Settings);
				frmAgents.ShowDialog();
				break;
			}
			case "frmVendors":
			{
				frmVendors frmVendors = new frmVendors(_Settings.Token, mdb);
				frmVendors.ShowDialog();
				break;
			}
			case "CouponTypes":
			{
				CouponTypes couponTypes = new CouponTypes(_Settings.Token, bItemLevel ? _Settings.Token.Item.iItemId : _Settings.Token.Item.iParentItemId, mdb, false, eFormCouponTypes_t.Coupons);
				couponTypes.ShowDialog();
				break;
			}
			case "MyCouponTypes":
			{
				CouponTypes myCouponTypes = new CouponTypes(_Settings.Token, bItemLevel ? _Settings.Token.Item.iItemId : _Settings.Token.Item.iParentItemId, mdb, true, eFormCouponTypes_t.Coupons);
				myCouponTypes.ShowDialog();
				break;
			}
			case "VoucherTypes":
			{
				// Vouchers ignore the coupon level choice and always use the item's invoice item
				// id.
				CouponTypes voucherTypes = new CouponTypes(_Settings.Token, _Settings.Token.Item.iInvoiceItemId, mdb, false, eFormCouponTypes_t.Vouchers);
				voucherTypes.Name = token.Dictionary.Translate("Vouchers", _Settings.Token.eLang);
				voucherTypes.ShowDialog();
				break;
			}
			case "Holidays":
			{
				Holidays holidays = new Holidays(_Settings.Token, mdb);
				holidays.ShowDialog();
				break;
			}
			case "Users":
			{
				Users users = new Users(_Settings.Token, mdb);
				users.ShowDialog();
				break;
			}
			case "SIRoomsNames":
			{
				frmSIRoomsNames frmSIRoomsNames = new frmSIRoomsNames(_Settings);
				frmSIRoomsNames.ShowDialog();
				break;
			}
			case "RoomsInfo":
			{
				// RoomInfo receives 0 for rooms and 1 for activities.
				RoomInfo roomsInfo = new RoomInfo(_Settings, 0);
				roomsInfo.ShowDialog();
				break;
			}
			case "ActivityInfo":
			{
				RoomInfo activityInfo = new RoomInfo(_Settings, 1);
				activityInfo.ShowDialog();
				break;
			}
			case "MngRooms":
			{
				MngRooms mngRooms = new MngRooms(_Settings);
				mngRooms.ShowDialog();
				break;
			}
			case "frmAddsPriceList":
			{
				frmAddsPriceListGv frmAddsPriceList = new frmAddsPriceListGv(_Settings);
				frmAddsPriceList.Show();
				break;
			}
			case "frmExtrasAndDeptsMng":
			{
				// The item list holds the single value -1 and both lists are passed as null. The
				// tree mode must be set before ShowDialog for the dialog to open in
				// extras-and-departments mode.
				ArrayList arrItems = new ArrayList();
				arrItems.Add(-1);
				Dlg_SelectItem dlgSelectItem = new Dlg_SelectItem(_Settings.Token, mdb, arrItems, (CDeptsList)null, (CExtrasList)null);
				dlgSelectItem.eFormMode = eItemsTreeMode_t.ExtrasAndDepts;
				dlgSelectItem.ShowDialog();
				break;
			}
			case "frmDayUsePriceList":
			{
				DayUsePriceList dayUsePriceList = new DayUsePriceList(_Settings.Token, mdb);
				dayUsePriceList.Show();
				break;
			}
			case "frmDepts":
			{
				ExtrasDepts extrasDepts = new ExtrasDepts(_Settings.Token, mdb, -1);
				extrasDepts.ShowDialog();
				break;
			}
			case "FindReservation":
			case "ResHistory":
			{
				// The order id and order item id stay 0 unless the search result is parsed
				// successfully. An order id of 0 leads to the not-found message below.
				int iOrderId = 0;
				short iOrderItemId = 0;
				FindRes findRes = new FindRes(_Settings.Token, mdb);
				// All four optional search modes are enabled in the search dialog.
				findRes.bShowFindByForignOrder = true;
				findRes.bShowFindByCoupon = true;
				findRes.bShowByClient = true;
				findRes.bShowByPrice = true;
				findRes.ShowDialog();
				// When the dialog is not confirmed, nothing more happens.
				if (findRes.DialogResult != DialogResult.OK)
				{
					break;
				}
				short iFindByEntity = findRes.iFindByEntity;
				string sRetVal = findRes.sRetVal;
				findRes.Dispose();
				// The flow continues only with a non-empty result and entity code 0, 7, 8 or 9.
				// Code 0 is parsed as an order number. Code 7 is passed as text, code 9 goes to
				// the agent order id lookup, and code 8 is read as a number.
				if (sRetVal.Length <= 0 || (iFindByEntity != 0 && iFindByEntity != 7 && iFindByEntity != 8 && iFindByEntity != 9))
				{
					break;
				}
				// Off a head-office station, the whole string must be an order id. A parse failure
				// leaves 0.
				if (!_Settings.Token.bHeadOfficeStation && iFindByEntity == 0)
				{
					try
					{
						iOrderId = Convert.ToInt32(sRetVal);
					}
					catch
					{
						iOrderId = 0;
					}
				}
				else if (iFindByEntity == 0)
				{
					// On a head-office station, a string of up to five characters is taken as a
					// plain order id.
					if (sRetVal.Length <= 5)
					{
						try
						{
							iOrderId = Convert.ToInt32(sRetVal);
						}
						catch
						{
							iOrderId = 0;
						}
					}
					else if (sRetVal.IndexOf("-") > 0)
					{
						string[] arrParts = sRetVal.Split('-');
						try
						{
							iOrderItemId = Convert.ToInt16(arrParts[0]);
							iOrderId = Convert.ToInt32(arrParts[1]);
						}
						catch
						{
							iOrderItemId = 0;
							iOrderId = 0;
						}
					}
					else
					{
						// A longer string without a dash is matched by item-id prefix among the
						// items under the session's parent. For example, with items 3 and 31 and
						// input "31000123", item 3 matches first (order 1000123) and then 31
						// overwrites it (order 000123 parsed as 123). The last matching row
						// therefore wins.
						DataSet dsItems = mdb.ds("select iItemId from Items where iParentItemId = " + _Settings.Token.iParentItemId.ToString());
						for (int i = 0; i < dsItems.Tables[0].Rows.Count; i++)
						{
							string sItemId = dsItems.Tables[0].Rows[i][0].ToString();
							if (sItemId == sRetVal.Substring(0, sItemId.Length))
							{
								iOrderItemId = Convert.ToInt16(dsItems.Tables[0].Rows[i][0]);
								// If TryParse fails, iOrderId is set to 0.
								int.TryParse(sRetVal.Substring(sItemId.Length), out iOrderId);
							}
						}
					}
				}
				string sRptName = "RptOrders";
				string sRptTitle = token.Dictionary.Translate("RptOrders", _Settings.Token.eLang);
				string sXml = "";
				bool bFound = false;
				if (iOrderId > 0)
				{
					// An order item id of 0 uses the session's own item and branch context.
					// Otherwise the report is built for the found item, with the head-office flag
					// false and that item's invoice item id.
					if (iOrderItemId == 0)
					{
						sXml = mdb.xmlOrdersRpt(_Settings.Token.bHeadOffice, _Settings.Token.iItemId, _Settings.Token.iItemBranchId, sRptName, sRptTitle, iOrderId, 1, eOrderLineType_t.All);
					}
					else
					{
						sXml = mdb.xmlOrdersRpt(false, iOrderItemId, token.GetItem(iOrderItemId).iInvoiceItemId, sRptName, sRptTitle, iOrderId, 1, eOrderLineType_t.All);
					}
					bFound = true;
				}
				else if (iFindByEntity == 7)
				{
					sXml = mdb.xmlOrdersRpt(_Settings.Token.bHeadOffice, _Settings.Token.iItemId, sRptName, sRptTitle, 0, 0, sRetVal);
					bFound = true;
				}
				else if (iFindByEntity == 9)
				{
					sXml = mdb.xmlOrdersRpt_BysAgentOrderId(_Settings.Token.bHeadOffice, _Settings.Token.iItemId, sRptName, sRptTitle, sRetVal);
					bFound = true;
				}
				else if (iFindByEntity == 8)
				{
					// decimal.MinusOne acts as the "unparsed" marker. Only an integer of zero or
					// more is searched, so an input of "-5" ends in the not-found message.
					decimal dValue = decimal.MinusOne;
					try
					{
						dValue = Convert.ToDecimal(Convert.ToInt32(sRetVal));
					}
					catch
					{
					}
					if (dValue > decimal.MinusOne)
					{
						sXml = mdb.xmlOrdersRpt(_Settings.Token.bHeadOffice, _Settings.Token.iItemId, sRptName, sRptTitle, dValue);
						bFound = true;
					}
				}
				if (bFound)
				{
					if (_Settings.Token.bHeadOffice)
					{
						// The flags are inserted right after the root opening tag. When both
						// apply, the second Replace puts bHistory before bHeadOffice, giving
						// "<NewDataSet><bHistory>1</bHistory><bHeadOffice>1</bHeadOffice>...".
						sXml = sXml.Replace("<NewDataSet>", "<NewDataSet><bHeadOffice>1</bHeadOffice>");
					}
					if (a_sFrm == "ResHistory")
					{
						sXml = sXml.Replace("<NewDataSet>", "<NewDataSet><bHistory>1</bHistory>");
					}
					// XML of 100 characters or fewer is treated as an empty result and gets
					// message 125.
					if (sXml.Length > 100)
					{
						frmSimpleHtml frmOrdersHtml = new frmSimpleHtml(_Settings.Token);
						frmOrdersHtml.sTitle = token.Dictionary.Translate(sRptName, _Settings.Token.eLang);
						frmOrdersHtml.sXslPath = XslFactory.XmlXslPath(token, mdb, token.eLang, sRptName + ".xsl");
						frmOrdersHtml.sXML = sXml;
						frmOrdersHtml.LoadHtml(500, 360, mdb);
						frmOrdersHtml.ShowDialog();
					}
					else
					{
						CMsg.Show(_Settings.Token, mdb.Msg(125, _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
				}
				else
				{
					CMsg.Show(_Settings.Token, mdb.Msg(125, _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
				break;
			}
			case "AddNotice":
			{
				short iNoticeItemId = 0;
				// An Accommodation head office is refused notices. A Chain head office, or a
				// head-office station on a slave item, files the notice under the parent id. Every
				// other session uses its own item id.
				if (_Settings.Token.bHeadOffice && _Settings.Token.eHeadOfficeType == eHeadOffice_t.Accommodation)
				{
					CMsg.Show(_Settings.Token, mdb.Msg(155, _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					return;
				}
				else if ((_Settings.Token.bHeadOffice && _Settings.Token.eHeadOfficeType == eHeadOffice_t.Chain) || (_Settings.Token.bHeadOfficeStation && _Settings.Token.Item.bSlave))
				{
					iNoticeItemId = _Settings.Token.iParentItemId;
				}
				else
				{
					iNoticeItemId = _Settings.Token.iItemId;
				}
				frmNotice frmNotice = new frmNotice(_Settings.Token.bHeadOffice, iNoticeItemId, _Settings.Token, _Settings.mdb, dt.Now());
				frmNotice.ShowDialog();
				break;
			}
			case "OpeningCredits":
			{
				ClientOpenningCredit clientOpenningCredit = new ClientOpenningCredit(_Settings.Token, mdb);
				clientOpenningCredit.ShowDialog();
				break;
			}
			case "SubItemsInfo":
			{
				SubItemsInfo subItemsInfo = new SubItemsInfo(_Settings);
				subItemsInfo.ShowDialog();
				break;
			}
			case "FindInvoice":
			{
				// The reservation search dialog is reused with invoice labels. iRetVal carries an
				// invoice number, and entity code 7 switches to a free-text search.
				FindRes findInvoice = new FindRes(_Settings.Token, mdb);
				findInvoice.sText = token.Dictionary.Translate("EntrInvoiceNo", _Settings.Token.eLang);
				findInvoice.Text = token.Dictionary.Translate("FindInvoice", _Settings.Token.eLang);
				findInvoice.bShowFindByCoupon = true;
				findInvoice.sText2 = token.Dictionary.Translate("by", _Settings.Token.eLang) + " " + token.Dictionary.Translate("no.", _Settings.Token.eLang) + " " + token.Dictionary.Translate("credit card", _Settings.Token.eLang) + "/" + token.Dictionary.Translate("check_payMath", _Settings.Token.eLang);
				findInvoice.ShowDialog();
				if (findInvoice.DialogResult != DialogResult.OK)
				{
					break;
				}
				string sSearchText = "";
				int iInvoiceNo = findInvoice.iRetVal;
				if (findInvoice.iFindByEntity == 7)
				{
					sSearchText = findInvoice.sRetVal;
				}
				findInvoice.Dispose();
				// If there is neither a positive invoice number nor search text, nothing is shown.
				if (iInvoiceNo <= 0 && sSearchText.Length <= 0)
				{
					break;
				}
				string sRptName = "Invoices";
				string sRptTitle = token.Dictionary.Translate("RptInvoices", _Settings.Token.eLang);
				bool bDraft;
				// When the Invoices bit is set in the license mask, real invoices are listed.
				// Otherwise drafts are listed and a fixed suffix is appended to the title.
				if ((_Settings.Token.iLicenseType & Convert.ToInt32(eLicenseType_t.Invoices)) > 0)
				{
					bDraft = false;
				}
				else
				{
					bDraft = true;
				}
				// The range runs from a fixed start date in the code to five years after now, so
				// the date range does not narrow the search.
				DateTime dtFrom = Convert.ToDateTime("01/01/2001");
				DateTime dtTo = dt.Now().AddYears(5);
				if (bDraft)
				{
					sRptTitle += " טיוטא";
				}
				short iHPIndex = 0;
				// If the iHPIndex parameter cannot be converted, the error is swallowed and the
				// index stays 0.
				try
				{
					iHPIndex = Convert.ToInt16(mdb.GetParam(_Settings.Token.iInvoiceItemId, "iHPIndex"));
				}
				catch
				{
				}
				// The last two arguments select the text search: 1 together with the text when
				// text was entered, otherwise 0 and an empty string.
				DataSet dsInvoices = CData.dsInvoiceRpt(_Settings.Token, mdb, _Settings.Token.bHeadOffice, _Settings.Token.iInvoiceItemId, _Settings.Token.iItemId, iHPIndex, sRptName, sRptTitle, -1, dtFrom, dtTo, bDraft, 0, 0, iInvoiceNo, eInvoiceStatus_t.All, sSearchText.Length > 0 ? 1 : 0, sSearchText);
				if (dsInvoices.Tables[0].Rows.Count > 0)
				{
					frmSimpleHtml frmInvoicesHtml = new frmSimpleHtml(_Settings.Token);
					BCXmlRptFactory xmlRptFactory = new CXmlRpt_Invoices();
					xmlRptFactory.eRptHeader = eRptHeader_t.Invoice;
					xmlRptFactory.iItemId = _Settings.Token.iItemId;
					xmlRptFactory.iInvoiceItemId = _Settings.Token.iInvoiceItemId;
					xmlRptFactory.mdb = mdb;
					frmInvoicesHtml.dsData = dsInvoices;
					// Each filter slot takes a column name and options written as "value,label".
					// The first two slots also have their bZeroExists flag set.
					frmInvoicesHtml.sFilterName = "iInvoiceType";
					frmInvoicesHtml.bUseFilter = true;
					frmInvoicesHtml.sRptName = sRptTitle;
					frmInvoicesHtml.bInvoiceHeader = true;
					frmInvoicesHtml.bZeroExists1 = true;
					frmInvoicesHtml.AddFilterOption = "0," + token.Dictionary.Translate("All types", _Settings.Token.eLang);
					frmInvoicesHtml.AddFilterOption = "1," + token.Dictionary.Translate("Invoice", _Settings.Token.eLang);
					frmInvoicesHtml.AddFilterOption = "3," + token.Dictionary.Translate("Invoice", _Settings.Token.eLang) + " " + token.Dictionary.Translate("Receipt", _Settings.Token.eLang);
					frmInvoicesHtml.AddFilterOption = "2," + token.Dictionary.Translate("Receipt", _Settings.Token.eLang);
					frmInvoicesHtml.AddFilterOption = "4," + token.Dictionary.Translate("Credit Invoice", _Settings.Token.eLang);
					frmInvoicesHtml.AddFilterOption = "7," + token.Dictionary.Translate("ServiceInvoice", _Settings.Token.eLang);
					frmInvoicesHtml.AddFilterOption = "8," + token.Dictionary.Translate("ServiceInvoice", _Settings.Token.eLang) + " " + token.Dictionary.Translate("Credit", _Settings.Token.eLang);
					frmInvoicesHtml.bUseFilter2 = true;
					frmInvoicesHtml.sFilterName2 = "iStatus";
					frmInvoicesHtml.bZeroExists2 = true;
					frmInvoicesHtml.AddFilterOption2 = "0," + token.Dictionary.Translate("Status", _Settings.Token.eLang) + "-" + token.Dictionary.Translate("All", _Settings.Token.eLang);
					frmInvoicesHtml.AddFilterOption2 = "1," + token.Dictionary.Translate("Status", _Settings.Token.eLang) + "-" + token.Dictionary.Translate("Open", _Settings.Token.eLang);
					// The third filter exists only at head office. Its second option carries the
					// head office's own item id as its value.
					if (_Settings.Token.bHeadOffice)
					{
						frmInvoicesHtml.bUseFilter3 = true;
						frmInvoicesHtml.sFilterName3 = "bHeadOfficeOnly";
						frmInvoicesHtml.AddFilterOption3 = "0," + token.Dictionary.Translate("all", _Settings.Token.eLang) + "-" + token.Dictionary.Translate("Chain", _Settings.Token.eLang);
						frmInvoicesHtml.AddFilterOption3 = _Settings.Token.iItemId.ToString() + "," + token.Dictionary.Translate("HeadOffice", _Settings.Token.eLang) + "-" + token.Dictionary.Translate("only", _Settings.Token.eLang);
					}
					frmInvoicesHtml.bUseFilter4 = true;
					frmInvoicesHtml.sFilterName4 = "eVatForceFree";
					frmInvoicesHtml.AddFilterOption4 = "0," + token.Dictionary.Translate("all", _Settings.Token.eLang);
					frmInvoicesHtml.AddFilterOption4 = "1," + token.Dictionary.Translate("With", _Settings.Token.eLang) + " " + token.Dictionary.Translate("Vat", _Settings.Token.eLang) + "-" + token.Dictionary.Translate("only", _Settings.Token.eLang);
					frmInvoicesHtml.AddFilterOption4 = "2," + token.Dictionary.Translate("vat free", _Settings.Token.eLang) + "-" + token.Dictionary.Translate("only", _Settings.Token.eLang);
					frmInvoicesHtml.bXlsExport = true;
					frmInvoicesHtml.XmlRptFactory = xmlRptFactory;
					frmInvoicesHtml.sTitle = token.Dictionary.Translate(sRptName, _Settings.Token.eLang);
					frmInvoicesHtml.sXslPath = XslFactory.XmlXslPath(token, mdb, token.eLang, sRptName + ".xsl");
					frmInvoicesHtml.eType = eSimpleHtml_t.Invoices;
					frmInvoicesHtml.LoadHtml(500, 360, _Settings.mdb);
					frmInvoicesHtml.ShowDialog();
				}
				else
				{
					CMsg.Show(_Settings.Token, token.Dictionary.Translate("Doc") + " " + token.Dictionary.Translate("NotExists"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
				break;
			}
			case "MergeClients":
			{
				MergeClients mergeClients = new MergeClients(_Settings);
				mergeClients.ShowDialog();
				break;
			}
			case "GreetingsSettings":
			{
				// Both greeting and SMS settings forms receive Hebrew as a fixed language rather
				// than the session language.
				frmGreetings_Settings frmGreetingsSettings = new frmGreetings_Settings(_Settings, eLang_t.Hebrew);
				frmGreetingsSettings.ShowDialog();
				break;
			}
			case "SMSSettings":
			{
				frmSMSSettings frmSMSSettings = new frmSMSSettings(_Settings, eLang_t.Hebrew);
				frmSMSSettings.ShowDialog();
				break;
			}
			case "CleanTypes":
			{
				CleanTypes cleanTypes = new CleanTypes(_Settings.Token, mdb);
				cleanTypes.ShowDialog();
				break;
			}
			case "ResFormSettings":
			{
				ResForm_Settings resFormSettings = new ResForm_Settings(_Settings.Token, mdb);
				resFormSettings.ShowDialog();
				break;
			}
			case "GuestRegCard":
			{
				GuestRegCard_Settings guestRegCardSettings = new GuestRegCard_Settings(_Settings.Token, mdb);
				guestRegCardSettings.ShowDialog();
				break;
			}
			case "Advertisers":
			{
				Advertisers advertisers = new Advertisers(_Settings.Token, mdb);
				advertisers.ShowDialog();
				break;
			}
			case "ClientStatusTypes":
			{
				ClientStatusTypes clientStatusTypes = new ClientStatusTypes(_Settings.Token, mdb);
				clientStatusTypes.ShowDialog();
				break;
			}
			case "CouponsCreateSeries":
			{
				Coupons_CreateSeries couponsCreateSeries = new Coupons_CreateSeries(_Settings.Token, mdb);
				couponsCreateSeries.ShowDialog();
				break;
			}
			case "CouponsSaleSeries":
			{
				Coupons_SaleSeries couponsSaleSeries = new Coupons_SaleSeries(_Settings.Token, mdb);
				couponsSaleSeries.ShowDialog();
				break;
			}
			case "RoomStatus":
			{
				RoomStatus roomStatus = new RoomStatus(_Settings.Token, mdb);
				roomStatus.ShowDialog();
				break;
			}
			case "RoomMaintenance":
			{
				RoomMaintenance roomMaintenance = new RoomMaintenance(_Settings);
				roomMaintenance.ShowDialog();
				// After the maintenance dialog closes, the OnReplBroughtData event is raised with
				// an empty argument, so its handlers on the token run.
				_Settings.Token.GeneralEvent.RaiseEvent("OnReplBroughtData", "");
				break;
			}
			case "Operatives":
			{
				// The Operatives key opens the activity types form.
				ActivitiesTypes activitiesTypes = new ActivitiesTypes(_Settings.Token, mdb);
				activitiesTypes.ShowDialog();
				break;
			}
			}
		}
	}
}
