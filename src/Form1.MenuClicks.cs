/*
 * Partial class of the main form that decides which menu items are enabled from the session
 * token's license bits, head-office flags and item identity, and handles the main menu clicks.
 * Most click handlers pass a string key to COpenForms.OpenFrm or COpenRpts.OpenRpt; a few build a
 * dialog directly and show it modally. LogOff and the change-password handler loop on the
 * LoginUser dialog until the credentials match, then set the user id and permission on _Settings
 * and refresh permissions through SetPermissions. The EZCredit handler clears the authorization on
 * a matching stored card and writes the line back, starting replication in REPL mode. The resize
 * handlers save the window geometry and lay out the clock for right-to-left languages.
 */
using System;
using System.Windows.Forms;

using EZBrain;
using EZdb;
using EZCommon;
using EZMisc;
using EZMiscForms;
using EZResMgr;
using EZInvoice;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using MidaLia.MyClasses;
using MidaLia.Forms;


namespace MidaLia
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	[PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
	public partial class Form1 : System.Windows.Forms.Form, EZCommon.IUiForm
	{
		/// <summary>
		/// Sets Enabled and Visible on the menu items from _Settings.Token. Some items are assigned
		/// more than once, so the order matters: the last assignment to an item is the one that
		/// sticks. License checks test one bit of iLicenseType. For example, a value with the
		/// vInvoice bit set gives a nonzero AND, which is &gt; 0, so the item is enabled.
		/// </summary>
		private void Chain_Item_EnableDisable_MenuItems()
		{
			try
			{

				//vInvoice

				invoiceBookToolStripMenuItem.Enabled = (_Settings.Token.iLicenseType & Convert.ToInt32(EZCommon.eLicenseType_t.vInvoice)) > 0;

				// In head-office invoice mode, the invoice book replaces the license-based value.
				// It is enabled only if some other item in lstItems names the current item as its
				// iInvoiceItemId. With an empty list it stays disabled.
				if (_Settings.Token.bHeadOffice && _Settings.Token.eHeadOfficeType == eHeadOffice_t.eHeadOfficeType_Invoice)
				{
					bool bItemWithInvBook = false;
					// The loop condition stops at the first match, so the rest of the list is not
					// scanned.
					for (int i = 0; !bItemWithInvBook && i < _Settings.Token.lstItems.Count; i++)
					{
						CItem item = (CItem)_Settings.Token.lstItems[i];
						// The current item is skipped, so its own iInvoiceItemId never counts as a
						// match.
						if (_Settings.Token.iItemId != item.iItemId)
							bItemWithInvBook = _Settings.Token.iItemId == item.iInvoiceItemId;
					}

					invoiceBookToolStripMenuItem.Enabled = bItemWithInvBook;
				}

				// הגדרות מגון
				setingsToolStripMenuItem.Enabled = _Settings.Token.iItemId == _Settings.Token.iParentItemId;

				// Coupon publication is off for foreign items. The head-office block below can
				// still turn it off for other items.
				couponPublicationToolStripMenuItem.Enabled = !_Settings.Token.Item.bForeignItem;

				// The items list needs both things: the current item is its own parent, and it is
				// not foreign.
				itemsListToolStripMenuItem.Enabled = _Settings.Token.iItemId == _Settings.Token.iParentItemId && !_Settings.Token.Item.bForeignItem;

				advertisersToolStripMenuItem.Enabled = true;

				// In head-office invoice mode, coupons and advertisers are forced off whatever was
				// assigned above.
				if (_Settings.Token.bHeadOffice && _Settings.Token.eHeadOfficeType == eHeadOffice_t.eHeadOfficeType_Invoice)
				{
					couponPublicationToolStripMenuItem.Enabled = false;
					advertisersToolStripMenuItem.Enabled = false;
				}

				roomsToolStripMenuItem.Enabled = true;

				// The room setup screens below are per-site, so every one of them is disabled on a
				// head office.
				frmSIRoomsNamesToolStripMenuItem.Enabled = !_Settings.Token.bHeadOffice;
				subItemsInfoToolStripMenuItem.Enabled = !_Settings.Token.bHeadOffice;
				roomsInfoToolStripMenuItem1.Enabled = !_Settings.Token.bHeadOffice;
				cleanTypesToolStripMenuItem.Enabled = !_Settings.Token.bHeadOffice;
				mngRoomsToolStripMenuItem.Enabled = !_Settings.Token.bHeadOffice;

				billsTypesToolStripMenuItem.Enabled = !_Settings.Token.bHeadOffice;
				roomGroupsToolStripMenuItem.Enabled = !_Settings.Token.bHeadOffice;

				// Invoice/Price List
				frmItemPriceToolStripMenuItem1.Enabled = priceListHotelsToolStripMenuItem.Enabled = !_Settings.Token.bHeadOffice;
				frmAddsPriceList2ToolStripMenuItem.Enabled = extrasAndDeptsMngToolStripMenuItem.Enabled = dayUsePriceListToolStripMenuItem.Enabled = !_Settings.Token.bHeadOffice;
				frmPriceLevels2ToolStripMenuItem.Enabled = !_Settings.Token.bHeadOffice;
				priceLevelsBetweenDatesToolStripMenuItem.Enabled = !_Settings.Token.bHeadOffice;
				// Activities joined to extras need two things: not a head office, and the vMICE
				// license bit.
				activitesJoinExtrasToolStripMenuItem1.Enabled = !_Settings.Token.bHeadOffice && (_Settings.Token.iLicenseType & Convert.ToInt32(EZCommon.eLicenseType_t.vMICE)) > 0;

				// Departments are disabled only on a head-office station that is not itself the
				// head office.
				deptsToolStripMenuItem.Enabled = !_Settings.Token.bHeadOfficeStation || _Settings.Token.bHeadOffice;
				ordersToolStripMenuItem.Enabled = !_Settings.Token.bHeadOffice || !(_Settings.Token.eHeadOfficeType == eHeadOffice_t.eHeadOfficeType_Invoice);
				// This replaces the value assigned to settings earlier, so the final state depends
				// only on head-office invoice mode.
				setingsToolStripMenuItem.Enabled = !_Settings.Token.bHeadOffice || !(_Settings.Token.eHeadOfficeType == eHeadOffice_t.eHeadOfficeType_Invoice);
				// Client status types are only reassigned while settings is enabled. Otherwise
				// they keep their previous Enabled value.
				if (setingsToolStripMenuItem.Enabled)
					clientStatusTypesToolStripMenuItem.Enabled = _Settings.Token.iItemId == _Settings.Token.iParentItemId;

				eZCreditToolStripMenuItem.Enabled = (_Settings.Token.iLicenseType & Convert.ToInt32(EZCommon.eLicenseType_t.cc)) > 0;


				// When the item type is undefined, it is read from the Items table and cached on
				// the token. Any failure is swallowed, so menu setup continues with the type still
				// undefined.
				try
				{
					if (_Settings.Token.Item.eItemType == eItemType_t.eItemType_Undefined)
					{
						string sSQL = "select iItemType from Items where iItemId = " + _Settings.Token.Item.iItemId.ToString();
						_Settings.Token.Item.eItemType = (eItemType_t)_mdb.ExecuteIntScalar(sSQL);
					}
				}
				catch { }

				// Marketing and inquiries share the vEMail license bit. Both are made visible even
				// when disabled.
				marketingToolStripMenuItem.Enabled = (_Settings.Token.iLicenseType & Convert.ToInt32(EZCommon.eLicenseType_t.vEMail)) > 0;
				inquiriesToolStripMenuItem.Enabled = (_Settings.Token.iLicenseType & Convert.ToInt32(EZCommon.eLicenseType_t.vEMail)) > 0;

				marketingToolStripMenuItem.Visible = true;
				inquiriesToolStripMenuItem.Visible = true;

				// The credit item is re-evaluated from the license of the item returned by
				// GetItem. This replaces the value set from the token's own license above.
				eZCreditToolStripMenuItem.Enabled = (_Settings.Token.GetItem(_Token.iItemId).iLicenseType & Convert.ToInt32(EZCommon.eLicenseType_t.cc)) > 0;

			}
			catch (Exception x)
			{
				// An exception stops the remaining assignments. Those already made stay applied,
				// and the error is only logged.
				CLogger.LogErr("Chain_Item_EnableDisable_MenuItems", x);
			}
		}

		private void helpToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Only one help window is kept. If a form registered as ClientHelp is open, it is
			// activated; otherwise a new one is shown modeless.
			frmClientHelp frm = (frmClientHelp)_Settings.Token.Forms.IsFormOpen("ClientHelp");
			if (frm == null)
			{
				frm = new frmClientHelp(this._Settings);
				frm.Show();
			}
			else
				frm.Activate();
		}

		private void aboutToolStripMenuItem1_Click(object sender, EventArgs e)
		{
			// Shown modally with this form as owner, so the main form is blocked until it closes.
			frmPre frmPre = new frmPre(_Settings, true);
			frmPre.ShowDialog(this);
		}

		private void reservationFormSettingsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
		}

		private void frmGreetingsSettingsToolStripMenuItem_Click_1(object sender, System.EventArgs e)
		{
			COpenForms.OpenFrm(this, _Settings, "GreetingsSettings");
		}

		private void setingsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
		}

		private void rptOrdersToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
		}

		private void rptCanceledOrdersToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenRpts.OpenRpt(_Settings, "CanceledOrders");
		}


		private void rptMailsLogToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenRpts.OpenRpt(_Settings, "MailsLog");

		}

		private void peletDocsTotalToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Runs DataPeletDocsTotal directly on a new CMofGovTaxes built from the settings; no
			// form is opened here.
			CMofGovTaxes govtaxes = new CMofGovTaxes(_Settings);
			govtaxes.DataPeletDocsTotal();
		}

		private void exportToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
		}

		private void rptAgentsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenRpts.OpenRpt(_Settings, "Agents");
		}

		private void rptServiciesToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
		}

		private void frmAddsPriceList2ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			MyClasses.COpenForms.OpenFrm(this, _Settings, "frmAddsPriceList");
		}

		private void frmItemPriceToolStripMenuItem1_Click(object sender, System.EventArgs e)
		{
			COpenForms.OpenFrm(this, _Settings, "ItemPrice");
		}

		private void frmPriceLevels2ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenForms.OpenFrm(this, _Settings, "PriceLevels");
		}

		private void paramsToolStripMenuItem_Click_1(object sender, System.EventArgs e)
		{
			COpenForms.OpenFrm(this, _Settings, "SMTPSettings");
		}

		private void generalParamsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenForms.OpenFrm(this, _Settings, "GeneralParams");
		}

		private void resFormSettingsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenForms.OpenFrm(this, _Settings, "ResFormSettings");
		}

		private void priceListsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{

		}


		private void generalSettingsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
		}

		private void ordersToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
		}

		private void invoiceBookParamsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Unlike most handlers, InvBookParams takes the token and database directly, and it is
			// shown modally without an owner.
			Forms.InvBookParams frm = new Forms.InvBookParams(_Token, _mdb);
			frm.ShowDialog();
		}

		private void taxSettingsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			TaxSettings frm = new TaxSettings(_Settings);
			frm.ShowDialog(this);
		}

		private void exportExcelToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Export is refused for foreign items with a translated "Access denied" message.
			if (!_Settings.Token.Item.bForeignItem)
			{
				frmExport frm = new frmExport(_Settings);
				frm.ShowDialog(this);
			}
			else
				CMsg.Show(_Settings.Token, _mdb.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void exportHashavshevetToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// The bookkeeping export runs only when the current item is its own invoice item.
			// Head-office invoice mode shows database message 155 instead.
			if (_Settings.Token.iInvoiceItemId != _Settings.Token.iItemId)
				CMsg.Show(_Settings.Token, _mdb.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Information);
			else if (_Settings.Token.bHeadOffice && _Settings.Token.eHeadOfficeType == eHeadOffice_t.eHeadOfficeType_Invoice)
			{
				CMsg.Show(_Settings.Token, _mdb.Msg(155, _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			else
			{
				try
				{
					CBookKeepingExport exp = new CBookKeepingExport(_Settings);
					// The target directory comes from the invoice item's parameter. Null or empty
					// falls back to sDataDir + "Hash", joined with no separator, so sDataDir must
					// end with one.
					string sDir = _mdb.GetParam(_Settings.Token.iInvoiceItemId, "sHashExportDir");
					if (sDir == null)
						sDir = "";

					if (sDir.Length == 0)
						sDir = _Settings.Token.sDataDir + "Hash";

					// The wait cursor covers MakeFiles. A failure is only logged, and the cursor
					// is reset after the whole if/else.
					this.Cursor = Cursors.WaitCursor;
					exp.MakeFiles(sDir);
				}
				catch (Exception x)
				{
					CLogger.LogErr("exportHashavshevetToolStripMenuItem_Click", x);
				}
			}
			// This runs on every path, including the denied paths that never set the wait cursor.
			this.Cursor = Cursors.Default;
		}

		private void hashExportSettingsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			EZInvoice.Forms.HashExport_Settings frm = new EZInvoice.Forms.HashExport_Settings(_Settings.Token, _mdb);
			frm.ShowDialog(this);
		}

		private void expensesTypesToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			EZInvoice.Forms.ExpensesTypes frm = new EZInvoice.Forms.ExpensesTypes(_Settings.Token, _mdb);
			frm.ShowDialog(this);
		}

		private void tblBarcodesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			EZInvoice.Forms.frmItemBarcodes frm = new EZInvoice.Forms.frmItemBarcodes(_Settings.Token, _mdb);
			frm.ShowDialog(this);
		}

		private void guestRegCardToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenForms.OpenFrm(this, _Settings, "GuestRegCard");
		}

		private void cleaningTypesToolStripMenuItem_Click(object sender, System.EventArgs e)
		{

		}

		private void cleanTypesToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenForms.OpenFrm(this, _Settings, "CleanTypes");
		}
		private void roomsInfoToolStripMenuItem1_Click(object sender, System.EventArgs e)
		{
			COpenForms.OpenFrm(this, _Settings, "RoomsInfo");
		}
		private void frmSIRoomsNamesToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenForms.OpenFrm(this, _Settings, "SIRoomsNames");
		}

		private void mngRoomsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenForms.OpenFrm(this, _Settings, "MngRooms");
		}

		private void cleaningsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
		}

		private void billsTypesToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenForms.OpenFrm(this, _Settings, "Bills");
		}

		private void billsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenRpts.OpenRpt(_Settings, "Bills");
		}

		private void frmAgentsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenForms.OpenFrm(this, _Settings, "frmAgents");
		}

		private void couponTypesToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenForms.OpenFrm(this, _Settings, "CouponTypes");
		}
		private void holidaysEventsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			COpenForms.OpenFrm(this, _Settings, "Holidays");
		}

		private void rptCouponsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenRpts.OpenRpt(_Settings, "Coupons");
		}

		private void findReservationToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenForms.OpenFrm(this, _Settings, "FindReservation");
		}

		private void addNoticeToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// The wait cursor covers the time OpenFrm takes to build the form. If OpenFrm throws,
			// the cursor is not restored.
			this.Cursor = Cursors.WaitCursor;
			COpenForms.OpenFrm(this, _Settings, "AddNotice");
			this.Cursor = Cursors.Default;

		}

		private void roomMaintenanceToolStripMenuItem1_Click(object sender, System.EventArgs e)
		{
			COpenForms.OpenFrm(this, _Settings, "RoomMaintenance");
		}

		private void openingCreditsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			COpenForms.OpenFrm(this, _Settings, "OpeningCredits");
		}



		private void subItemsInfoToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenForms.OpenFrm(this, _Settings, "SubItemsInfo");
		}

		private void findInvoiceToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenForms.OpenFrm(this, _Settings, "FindInvoice");
		}

		private void kremmer1ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenRpts.OpenRpt(_Settings, "kremmer");
		}

		private void rptNationalityToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenRpts.OpenRpt(_Settings, "Nationality");
		}

		private void eZCreditToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Users whose permission is exactly ePermission_High are refused before the
			// minimum-permission check.
			if (_Settings.Token.eUserPermission == eUserPermission_t.ePermission_High)
			{
				CMsg.Show(_Settings.Token, _mdb.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
			{
				int nMinPermission = 0;
				try
				{
					// A missing or non-numeric parameter leaves nMinPermission at 0, which means
					// no minimum applies.
					nMinPermission = Convert.ToInt32(_mdb.GetParam(_Token.iItemId, "iMinUserPermission_ManualCCCredit"));
				}
				catch
				{
				}

				// Plain integer comparison. For example, a minimum of 3 refuses a user whose
				// permission value is 2 and lets a value of 5 through.
				if (nMinPermission > 0 && nMinPermission > (int)_Settings.Token.eUserPermission)
					CMsg.Show(_Settings.Token, _mdb.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Information);
				else
				{
					// After the dialog closes, the code goes on only when all of these hold: the
					// result is OK, item and order ids are nonzero, and a card number was entered.
					EZResMgr.Forms.EZCredit credit = new EZResMgr.Forms.EZCredit(_Settings.Token, _mdb, 0);
					credit.ShowDialog(this);

					if (credit.DialogResult != DialogResult.OK)
						return;

					if (credit.iItemId == 0 || credit.iOrderId == 0)
						return;

					if (string.IsNullOrEmpty(credit.sCardNumber))
						return;

					// Any failure while loading or writing cards is silently ignored, and the user
					// sees no message.
					try
					{
						// Loads the cards stored on the order's join lines, in the order their
						// positions are numbered.
						EZResMgr.MyClasses.CreditCards ccs = EZResMgr.frmOrder.QueryCreditCards(_mdb, _Token.iLicenseType, (int)credit.iItemId, credit.iOrderId, (int)EZResMgr.frmOrder.LineToJoin(EZCommon.eOrderLineType_t.OrderLine));
						int iIdx = -1;

						foreach (CCard cc in ccs)
						{
							iIdx++;
							if (cc.sCardNo == credit.sCardNumber && !string.IsNullOrEmpty(cc.sAouthorizationNo) && !string.IsNullOrEmpty(cc.sAouthorizationNo))
							{
								// The authorization is cleared only when the dialog's authorized
								// number equals the one stored on the card.
								if (!string.IsNullOrEmpty(credit.sAthorizedNumber) && cc.sAouthorizationNo == credit.sAthorizedNumber)
								{
									cc.sAouthorizationNo = string.Empty;
									cc.cAouthorization = 0;

									// In REPL mode, the database interface gets a web service so
									// the update also goes through it, and replication then starts
									// on another thread.
									EZdb.CWebService rWebService = null;
									if (_Token.eAppMode == AppMode.REPL)
										rWebService = new EZdb.CWebService(_Token);


									EZBrain.CtblJoinLine jl = new EZBrain.CtblJoinLine(new CDBInterface(_mdb, rWebService));

									jl.iItemId = credit.iItemId;
									jl.eJoinType = EZResMgr.frmOrder.LineToJoin(EZCommon.eOrderLineType_t.OrderLine);
									jl.iLeftId = credit.iOrderId;
									jl.iRightId = iIdx + 1;
									// The whole card, with its authorization now blank, is written
									// back as the line text.
									jl.sText = cc.ToString();
									jl.InsUpd();

									if (_Token.eAppMode == AppMode.REPL)
										CDoRepl.ReplOnDiferentThread(_Token);

									// Only the first matching card is changed.
									break;
								}
							}
						}
					}
					catch
					{
					}
				}
			}
		}

		private void rptEZCreditToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenRpts.OpenRpt(_Settings, "EZCredit");
		}

		private void usersToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenForms.OpenFrm(this, _Settings, "Users");
		}

		/// <summary>
		/// Callable from any thread. When off the UI thread, it re-enters itself through Invoke
		/// using the parameterless Refresh_ThreadSafeCallback delegate. Exceptions from Invoke are
		/// swallowed.
		/// </summary>
		public void LogOff_ThreadSafe()
		{
			if (this.InvokeRequired)
			{
				Refresh_ThreadSafeCallback d = LogOff_ThreadSafe;
				try
				{
					this.Invoke(d, new object[] { });
				}
				catch
				{
				}
			}
			else
				LogOff();
		}

		/// <summary>
		/// If the real parent item's bUserMustLogin parameter equals bool.TrueString ("True"), the
		/// login dialog is shown again; otherwise the form closes.
		/// </summary>
		void LogOff()
		{
			if (_mdb.GetParam(_Settings.Token.iRealParentItemId, "bUserMustLogin") == true.ToString())
			{
				MidaLia.Forms.LoginUser l = new MidaLia.Forms.LoginUser(_Settings);
				// The dialog repeats until either a credential check succeeds or the user cancels.
				// A wrong user or password simply shows it again.
				while (true)
				{
					l.ShowDialog(this);
					if (l.DialogResult == System.Windows.Forms.DialogResult.OK)
					{
						string sUserName = l.sUserName;
						string sPwd = l.sPwd;
						// Single quotes are doubled before the name is placed in the SQL text, so
						// a name like O'Neil becomes O''Neil. A null name becomes empty.
						string sSafeUserName = sUserName == null ? "" : sUserName.Replace("'", "''");

						// The admin login from parameters maps to user id 0 with
						// ePermission_VeryHigh.
						if (sUserName == _mdb.GetParam(_Settings.Token.iRealParentItemId, "sAdminUserName") && sPwd == _mdb.GetParam(_Settings.Token.iRealParentItemId, "sAdminPassword"))
						{
							_Settings.iCurrUserId = 0;
							_Settings.Token.eUserPermission = eUserPermission_t.ePermission_VeryHigh;
							SetPermissions();
							toolStripStatusLabel_Clerk.Text = _mdb.Translate("Admin", _Settings.Token.eLang);
							break;
						}
						else
						{
							short nId = 0;
							string sSQL = "select iUserId from Users where iItemId = " + _Settings.Token.iRealParentItemId.ToString() + " AND bActive = 1 and sUserName = '" + sSafeUserName + "'";
							try
							{
								// A failed lookup or no row leaves nId at 0, so the dialog is
								// shown again.
								nId = Convert.ToInt16(_mdb.ExecuteScaler(sSQL));

							}
							catch
							{
							}

							if (nId > 0)
							{

								// Each user's password is kept as a parameter named "UsrPwd" plus
								// the id. For example, user 7 is checked against "UsrPwd7".
								if (sPwd == _mdb.GetParam(_Settings.Token.iRealParentItemId, "UsrPwd" + nId.ToString()))//USER'S PWD
								{
									_Settings.iCurrUserId = nId;

									// A stored permission of 0 is read as 5.
									sSQL = "select case when iPermission = 0 then 5 else iPermission end as iPermission from Users where iItemId = " + _Settings.Token.iRealParentItemId.ToString() + " AND sUserName = '" + sSafeUserName + "'";
									_Settings.Token.eUserPermission = (eUserPermission_t)Convert.ToInt32(_mdb.ExecuteScaler(sSQL));
									SetPermissions();

									sSQL = "select sFullName from Users where iItemId = " + _Settings.Token.iRealParentItemId.ToString() + " AND iUserId = " + nId.ToString();
									toolStripStatusLabel_Clerk.Text = _mdb.sClerkName2(_Settings.Token.Item, nId);
									break;
								}
							}
						}
					}
					else if (l.DialogResult == System.Windows.Forms.DialogResult.Cancel)
					{
						break;
					}
				}

				// A cancelled dialog closes the form. ChngPwd is still called after the loop,
				// whichever way it ended.
				if (l.DialogResult != DialogResult.OK)
					Close();

				ChngPwd();
			}
			else
				Close();
		}
		private void logOffToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			LogOff();
		}

		private void invoiceBookToolStripMenuItem_Click(object sender, System.EventArgs e)
		{

		}

		private void mergeClientsToolStripMenuItem1_Click(object sender, System.EventArgs e)
		{
			COpenForms.OpenFrm(this, _Settings, "MergeClients");
		}

		/// <summary>
		/// Loops on the LoginUser dialog in change-password mode until a change succeeds or the
		/// dialog is not OK. A wrong old password or an empty new one shows it again.
		/// </summary>
		private void changePwdToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MidaLia.Forms.LoginUser l = new MidaLia.Forms.LoginUser(_Settings);
			l.IsChangePwd = true;
			string sUserName, sPwd, sNewPwd, sChainPwd;
			while (true)
			{
				l.ShowDialog();
				if (l.DialogResult == System.Windows.Forms.DialogResult.OK)
				{
					sUserName = l.sUserName;
					sPwd = l.sPwd;
					sNewPwd = l.sPwdNew;

					// User id 0 is the admin. Its password is checked against sAdminPassword on
					// iParentItemId, while the other users' passwords are read from
					// iRealParentItemId.
					if (_Settings.iCurrUserId == 0)
					{
						sChainPwd = _mdb.GetParam(_Settings.Token.iParentItemId, "sAdminPassword");

						if (sPwd == sChainPwd)
						{
							if (sNewPwd.Length > 0)
							{
								// In REPL mode, the new password is written through the web
								// service and replication is started on another thread; otherwise
								// the parameter is set locally.
								if (_Settings.eAppMode == AppMode.REPL)
								{
									EZdb.CWebService ws = new EZdb.CWebService(_Settings.Token);

									ws.InsUpdItemParam(_Settings.Token.iParentItemId, "sAdminPassword", sNewPwd);

									CDoRepl.ReplOnDiferentThread(_Settings.Token);
								}
								else
									_mdb.SetParam(_Settings.Token.iParentItemId, "sAdminPassword", sNewPwd);

								// A successful change goes through log-off, so the user has to log
								// in again with the new password.
								logOffToolStripMenuItem_Click(sender, e);
								break;
							}
						}
					}

					else if (_mdb.GetParam(_Settings.Token.iRealParentItemId, "UsrPwd" + _Settings.iCurrUserId.ToString()) == sPwd)//USER'S PWD
					{
						if (sNewPwd.Length > 0)
						{
							CUsersLine ul = new CUsersLine();
							// Rows[0] throws if the user row for this id is missing.
							ul.iUserId = _Settings.iCurrUserId;
							// the user's own row goes on as it is: only its password changes
							System.Data.DataRow drUser = _mdb.ds("select * from Users where iItemId = " + _Settings.Token.iRealParentItemId.ToString() + " AND iUserId = " + ul.iUserId.ToString()).Tables[0].Rows[0];
							ul.sFullName = drUser["sFullName"].ToString();
							ul.sUserName = drUser["sUserName"].ToString();
							ul.ePermission = (eUserPermission_t)Convert.ToInt32(drUser["iPermission"]);
							ul.bActive = Convert.ToBoolean(drUser["bActive"]);
							ul.iBranchItemId = Convert.ToInt16(drUser["iBranchItemId"]);

							// In REPL mode, both the password parameter and the user row are sent
							// through the web service before replication starts. Locally, SetParam
							// and InsUpd write them directly.
							if (_Settings.eAppMode == AppMode.REPL)
							{
								EZdb.CWebService ws = new EZdb.CWebService(_Settings.Token);
								ws.InsUpdItemParam(_Settings.Token.iRealParentItemId, "UsrPwd" + _Settings.iCurrUserId.ToString(), sNewPwd);
								ws.InsUpdUsers(_Token.iRealParentItemId, ul.iUserId,
									ul.sFullName, ul.sUserName, ul.sUserPwd,
									((short)ul.ePermission),
									ul.bActive, ul.sEMaillAdd,
									ul.iBranchItemId, ul.sTel1, ul.bMidaliaNewsLetter);
								EZdb.CDoRepl.ReplOnDiferentThread(_Settings.Token);
							}
							else
							{
								_mdb.SetParam(_Settings.Token.iRealParentItemId, "UsrPwd" + _Settings.iCurrUserId.ToString(), sNewPwd);
								// InsUpd needs mdb, so it is assigned first.
								ul.mdb = _mdb;
								ul.InsUpd(_Token.iRealParentItemId);
							}

							logOffToolStripMenuItem_Click(sender, e);
							break;
						}
					}
				}
				else
					break;
			}
		}

		private void rptMonthStatisticsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			COpenRpts.OpenRpt(_Settings, "MonthStatistics");
		}


		private void cleaningsToolStripMenuItem2_Click(object sender, EventArgs e)
		{
			COpenRpts.OpenRpt(_Settings, "Cleanings");
		}

		private void cleaningsTotalsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenRpts.OpenRpt(_Settings, "CleaningsTotals");
		}

		private void rptSeToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			COpenRpts.OpenRpt(_Settings, "RptServices");
		}

		private void rptDailyServicedToolStripMenuItem_Click(object sender, EventArgs e)
		{
			COpenRpts.OpenRpt(_Settings, "DailyServices");
		}

		private void kitchenRptToolStripMenuItem1_Click(object sender, System.EventArgs e)
		{
			COpenRpts.OpenRpt(_Settings, "kitchen");
		}

		private void dinningRoomRptToolStripMenuItem1_Click(object sender, System.EventArgs e)
		{
			COpenRpts.OpenRpt(_Settings, "dinningRoom");
		}

		private void dailyDinningRoomRptToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			COpenRpts.OpenRpt(_Settings, "DailyDinningRoom");
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// In REPL mode, the paid marks are refreshed first. The Need_Drop_tblResLines_Paid
		/// parameter is then set to "False" in either mode.
		/// </summary>
		private void Init_tblResLines_Paid()
		{
			if (_Settings.Token.eAppMode == AppMode.REPL)
				MyClasses.CMisc.Refresh_Paid_Mark(_Token, _mdb, null);

			_mdb.SetParam("Need_Drop_tblResLines_Paid", false.ToString());
		}

		/// <summary>
		/// Passes the current item, token, database, true and this form to
		/// EZReports.Upd_tblStatistics.
		/// </summary>
		private void Init_tblStatistics()
		{
			EZReports.Upd_tblStatistics(_Settings.Token.iItemId, _Settings.Token, _mdb, true, this);
		}

		private void rptOrdersByDtStartToolStripMenuItem_Click(object sender, EventArgs e)
		{
			COpenRpts.OpenRpt(_Settings, "OrdersByDtStart");
		}

		private void rptOrdersByDtCreatedToolStripMenuItem_Click(object sender, EventArgs e)
		{
			COpenRpts.OpenRpt(_Settings, "OrdersByDtCreated");
		}

		private void rptLMSToolStripMenuItem_Click(object sender, EventArgs e)
		{
			COpenRpts.OpenRpt(_Settings, "LMS");
		}

		#region Events
		/// <summary>
		/// Forwards every general event, with its description and parameter, to Form1Ext together
		/// with this form's settings.
		/// </summary>
		private void GeneralEvent_GeneralEvent_Event(string sDesc, string sParam)
		{
			Form1Ext.GeneralEvent_Event(this, _Settings, _Settings.Token, _Settings.mdb, sDesc, sParam);
		}

		private void DisplayConnectToServer_Event_DisplayConnectToServer_Event(bool bShow, bool bError)
		{
			DisplayConnectToServer(bShow, bError);
		}

		/// <summary>
		/// A resource-change notification is handled the same way as data brought in by
		/// replication.
		/// </summary>
		private void ResChangedEvent_ResChangedEvent(System.EventArgs eArgs)
		{
			this.OnReplBroughtData(eArgs);
		}

		/// <summary>
		/// Saves the geometry as "width,height,left,top". For example, a 1024×768 window at 10,20
		/// is saved as "1024,768,10,20". The main toolbar is then rebuilt.
		/// </summary>
		private void Form1_ResizeEnd(object sender, EventArgs e)
		{
			_mdb.SetParam("Form1PosSize", (this.Width).ToString() + "," + this.Height.ToString() + "," + this.Left.ToString() + "," + this.Top.ToString());

			LoadMainToolBar();
		}

		private void Form1_MaximumSizeChanged(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Lays out the clock only for right-to-left languages. The first digit starts 100 pixels
		/// left of the form's right edge, and each next digit sits right after the previous one.
		/// For example, a form 1200 wide puts ClockDigit_0 at 1100. The date, contact button and
		/// progress bar then step leftwards with gaps of 20, 20 and 50.
		/// </summary>
		private void Form1_Resize(object sender, EventArgs e)
		{
			try
			{
				if (_Token.eLangDir == eDir_t.RTL)
				{
					lblRelpStop.Dock = DockStyle.Right;
					lblTempOffLine.Dock = DockStyle.Right;

					ClockDigit_0.Left = (this.Width - 100);
					ClockDigit_1.Left = ClockDigit_0.Left + ClockDigit_0.Width;
					ClockDigit_Center.Left = ClockDigit_1.Left + ClockDigit_1.Width;
					ClockDigit_2.Left = ClockDigit_Center.Left + ClockDigit_Center.Width;
					ClockDigit_3.Left = ClockDigit_2.Left + ClockDigit_2.Width;

					lblClockDate.Left = ClockDigit_0.Left - lblClockDate.Width - 20;
					btContactUs.Left = lblClockDate.Left - btContactUs.Width - 20;
					progressBar1.Left = btContactUs.Left - progressBar1.Width - 50;
				}
			}
			catch { }
			// Layout errors above are swallowed, so the item list and toolbar are still
			// repositioned on every resize.
			SetddlItemLocation();

			LoadMainToolBar();
		}
		#endregion
	}
}
