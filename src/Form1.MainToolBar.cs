/*
 * Checks the logged-in user's password age, fills the token's currency table, and builds the HTML
 * main toolbar shown in webBrowser1. ChngPwd reads the user's dtUpdate, then either reminds once
 * or reopens the change-password dialog until the stored date is recent enough.
 * InitToken_Currencies seeds four fixed currency slots, then applies database rows on top of them.
 * LoadMainToolBar sets the status labels, rewrites the toolbar HTML template and loads it, and
 * hooks webBrowser1_DocumentCompleted, which applies permissions, width and scroll height once the
 * page has loaded.
 */
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Security.Principal;
using System.Security.Permissions;
using System.Windows.Forms;
using EZCommon;

using _ez = EZCommon.eInvoiceCmd_t;

namespace MidaLia
	{
	public partial class Form1 : Form, EZCommon.IUiForm
	{
		#region #Region 2 - Methods - Form

		private void WebBrowserTopBar_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
		}

		/// <summary>
		/// Acts only for a logged-in user (iCurrUserId &gt; 0) in Backoffice mode while not
		/// temporarily offline; otherwise it does nothing.
		/// </summary>
		private void ChngPwd()
		{
			if (_Settings.iCurrUserId > 0)
			{
			
				if (_Settings.Token.eAppMode == AppMode.Backoffice && _Settings.Token.bTempOffLine == false)
				{
				string s = "select dtUpdate from Users where iItemId = "
						+ _Settings.Token.iRealParentItemId.ToString()
						+ " AND iUserId = " + _Settings.iCurrUserId.ToString();

					// If the query throws, this date is kept but both flags stay false, so no
					// prompt appears.
					DateTime dt = new DateTime(2001, 1, 1);
					bool bMustChngPwd = false;
					bool bJustRemind = false;
				try
				{
					dt = Convert.ToDateTime(_mdb.ExecuteScaler(s));
					// More than 180 days since dtUpdate forces a change; days 174 to 180 only
					// remind. For example, dtUpdate 175 days ago gives a reminder.
					if (DateTime.Today > dt.AddDays(180) == true)
					{
						bMustChngPwd = true;
					}
					else
					{
						if (DateTime.Today > dt.AddDays(173) == true)
						{
							bJustRemind = true;
						}
					} 
				}
				catch
				{
				}

				if (bJustRemind == true)
				{
						string sRemind = _mdb.Msg(1138, _Token.eLang);
						// @X in message 1138 becomes the days left; with dtUpdate 175 days ago,
						// 181 - 175 = 6.
						sRemind = sRemind.Replace("@X", (181 - (DateTime.Today - dt).Days).ToString());
						DialogResult diaRes = EZMiscForms.CMsg.Show(_Token, sRemind, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						if (diaRes == System.Windows.Forms.DialogResult.OK)
						{
							changePwdToolStripMenuItem_Click(this, new EventArgs());
						}
					}
				else
				{
					// Reopens the change-password dialog and re-reads dtUpdate until it is within
					// 180 days; if the re-read throws, the flag stays true and the dialog is shown
					// again.
					while (bMustChngPwd == true)
						{
						changePwdToolStripMenuItem_Click(this, new EventArgs());

						s = "select dtUpdate from Users where iItemId = "
							+ _Settings.Token.iRealParentItemId.ToString()
							+ " AND iUserId = " + _Settings.iCurrUserId.ToString();
						try
						{
							dt = Convert.ToDateTime(_mdb.ExecuteScaler(s));
							if (DateTime.Now > dt.AddDays(180) == true)
							{
								bMustChngPwd = true;
							}
							else
							{
								bMustChngPwd = false; break;
							}
						}
						catch
						{
						}
					}
				}
			}
				}
		}

		/// <summary>
		/// Slots 0 to 3 get default symbols from the he-IL, en-US, fr-FR and en-GB number formats,
		/// with the short names NIS, USD, EURO and GBP.
		/// </summary>
		private void InitToken_Currencies()
		{
			CultureInfo NISCultureInfo = CultureInfo.CurrentCulture; 
			NISCultureInfo = new CultureInfo("he-IL");
			_Settings.Token.lstCurrencyInfo.SetCurrencySymbol(0, NISCultureInfo.NumberFormat.CurrencySymbol);
			_Settings.Token.lstCurrencyInfo.SetShortDesc(0, "NIS");
			CultureInfo USCultureInfo = CultureInfo.CurrentCulture; 
			USCultureInfo = new CultureInfo("en-US");
			_Settings.Token.lstCurrencyInfo.SetCurrencySymbol(1, USCultureInfo.NumberFormat.CurrencySymbol);
			_Settings.Token.lstCurrencyInfo.SetShortDesc(1, "USD");
			CultureInfo EUROCultureInfo = CultureInfo.CurrentCulture; 
			EUROCultureInfo = new CultureInfo("fr-FR");
			_Settings.Token.lstCurrencyInfo.SetCurrencySymbol(2, EUROCultureInfo.NumberFormat.CurrencySymbol);
			_Settings.Token.lstCurrencyInfo.SetShortDesc(2, "EURO");
			CultureInfo UKCultureInfo = CultureInfo.CurrentCulture; 
			UKCultureInfo = new CultureInfo("en-GB");
			_Settings.Token.lstCurrencyInfo.SetCurrencySymbol(3, UKCultureInfo.NumberFormat.CurrencySymbol);
			_Settings.Token.lstCurrencyInfo.SetShortDesc(3, "GBP");

			// Rows from Currencies for the invoice item override the defaults by iCurrencyId or
			// add further ids; a row that fails conversion is skipped and the other rows are still
			// applied.
			DataSet ds = _mdb.ds("select iCurrencyId, sShortDesc, sCurrencySymbol from Currencies where iItemId = @iItemId".Replace("@iItemId", _Settings.Token.iInvoiceItemId.ToString()));
			for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
				{
				var dr = ds.Tables[0].Rows[i];
				short iCurrencyId = 0;
				string sShortDesc = "";
				string sCurrencySymbol = "";
				try
					{
					iCurrencyId = Convert.ToInt16(dr["iCurrencyId"]);
					sShortDesc = dr["sShortDesc"].ToString(); if (sShortDesc == null) sShortDesc = "xxx";
					sCurrencySymbol = dr["sCurrencySymbol"].ToString(); if (sCurrencySymbol == null) sCurrencySymbol = "x";
					_Settings.Token.lstCurrencyInfo.SetCurrencySymbol(iCurrencyId, sCurrencySymbol);
					_Settings.Token.lstCurrencyInfo.SetShortDesc(iCurrencyId, sShortDesc);
					}
				catch {}
				}
		}

		public void LoadMainToolBar()
		{
			try
				{
				// At a head-office station the label shows the call-center item for a foreign
				// item, and otherwise the parent item; if reading Item throws, the token's own
				// iItemId is kept.
				short iItemId = _Settings.Token.iItemId;
				try
					{
					if (_Settings.Token.bHeadOfficeStation == true)
						{
						if (_Settings.Token.Item.bForeignItem == true)
							iItemId = _Settings.Token.Item.iCallCntrItemId;
						else
							iItemId = _Settings.Token.Item.iParentItemId;
						}
					}
				catch {}
				toolStripStatusLabel2.Text = iItemId.ToString() + " - " + _Settings.mdb.ItemName(iItemId);
				toolStripStatusLabel_ver.RightToLeft = RightToLeft.No;
				toolStripStatusLabel_ver.Text = _Settings.mdb.GetParam("VersionDots") + (_Settings.Token.bBeta == true ? " Beta" : "");
				}
			catch (Exception ex) {EZMisc.CLogger.LogErr("LoadMainToolBar 3", ex);}

			try
				{
				string sHtml = "";
				
				sHtml = EZMiscForms.CWasMisc.InnerHTML("MainToolBar.htm", _mdb, _Settings.Token, _Settings.Token.eLang);

				try
					{
					//translate buttons text to desired language 
					if (_Settings.Token.eLang != eLang_t.eLang_Server)
						{
						sHtml = _mdb.TranslateSpecialButtons("", sHtml, _Settings.Token.eLang);
						}

					// For right-to-left languages the left and right arrow images are swapped
					// through a temporary name, so the second replace does not undo the first.
					if (_Settings.Token.eLangDir == eDir_t.RTL)
						{
						sHtml = sHtml.Replace("Arrow_Left_White.png", "Arrow_LXXXeft_White.png");
						sHtml = sHtml.Replace("Arrow_Right_White.png", "Arrow_Left_White.png");
						sHtml = sHtml.Replace("Arrow_LXXXeft_White.png", "Arrow_Right_White.png");
						}
					int iFontSize = 0;
					try {iFontSize = Convert.ToInt32(_mdb.GetParam("iFontSize"));} catch {
						}
					// A value of 0, from a missing or unparsable parameter, means the default of
					// 17. The template's 19px is base + 2, so iFontSize 20 yields 22px.
					if (iFontSize == 0)
						iFontSize = 17;
					if (iFontSize != 17)
						sHtml = sHtml.Replace("font-size:19px;", "font-size:" + (iFontSize + 2).ToString() + "px;");
					}
				catch (Exception ex) {EZMisc.CLogger.LogErr("LoadMainToolBar 6", ex);}

				// Prefixing window.external sends the page's button clicks to the browser
				// control's scripting object.
				sHtml = sHtml.Replace("bt_Click", "window.external.bt_Click");
				sHtml = sHtml.Replace("Css\\", _Settings.Token.sCssDir);
				// Default.css becomes Hotel.css for the server language and otherwise
				// Hotel_<iLang>.css, for example Hotel_2.css.
				sHtml = sHtml.Replace("Default.css", _Settings.Token.eLang == eLang_t.eLang_Server ? "Hotel.css" : "Hotel_" + _Settings.Token.iLang.ToString() + ".css");
				sHtml = sHtml.Replace("Images/", _Settings.Token.sImagesDir);

				webBrowser1.DocumentText = sHtml;
				// Permissions and sizing need the loaded toolbar DOM, so they wait for this event.
				webBrowser1.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser1_DocumentCompleted);
				}
			catch (Exception ex) {EZMisc.CLogger.LogErr("LoadMainToolBar", ex);}
		}

		private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			SetMainToolBarPermmissions();

			SetToolBarWidth(_eToolBarWidth);

			// Sets MainDiv's height to panel1's height so the toolbar scrolls vertically inside
			// the panel; if there is no MainDiv element, the style is left unchanged.
			HtmlElement ihtml = webBrowser1.Document.GetElementById("MainDiv");
			if (ihtml != null)
				{
				ihtml.Style = "OVERFLOW-X: hidden; OVERFLOW-Y: auto; WIDTH: 100%;height:" + panel1.Height.ToString() + "px";
				}

		}
		#endregion
	}
}
