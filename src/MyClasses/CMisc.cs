/*
 * Static helpers used around reservations, all reading the local database through CMdb and keyed
 * by the token's item ids. Refresh_Paid_Mark finds recently invoiced orders that still have unpaid
 * active lines and updates their paid marks through EZResMgr. ShowMsg_After_StatusChanged shows
 * notice text after a line moves to status 8 or 9. SetRoamind_Flag_By_Checking_WritingPermmissions
 * probes fixed drive folders and application-data folders for a MidaLia directory and tries to
 * create one where none is found.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using EZCommon;
using EZdb;
using EZMisc;
using EZMiscForms;

using EZResMgr;
using EZBrain;

namespace MidaLia.MyClasses
{
	public static class CMisc
	{
		/// <summary>
		/// Works in three steps. It takes orders with invoices created in the last two months,
		/// keeps those that still have unpaid active reservation lines or added lines dated later
		/// than seven days ago, and then calls Upd_Paid_Marks with HasInvoices for each. It stops
		/// at the first failed update, and any exception returns false.
		/// </summary>
		public static bool Refresh_Paid_Mark(CInfoToken _Token,
			CMdb _mdb, CWebService _Service)
		{
			bool bRet = true;
			try
			{
				string sSql;
				System.Data.DataSet dsRet;
				int iOrderId;
				List<int> lstFilterOut = new List<int>();
				List<int> lstAreSettled = new List<int>();

                //1 - get orders that have invoices
                sSql = string.Format("select iOrderId from InvoiceHeader where iResItemId = {0} and dtCreated > '{1}'",
                    _Token.iItemId, DateTime.Now.AddMonths(-2).ToString("yyyy-MM-dd"));
                dsRet = _mdb.ds(sSql);
                // Duplicate order ids are dropped, so each invoiced order appears once however
                // many invoices it has.
                for (int i = 0; i < dsRet.Tables[0].Rows.Count; ++i)
                {
                    iOrderId = System.Convert.ToInt32(dsRet.Tables[0].Rows[i]["iOrderId"]);
                    if (lstFilterOut.IndexOf(iOrderId) == -1)
                    {
                        lstFilterOut.Add(iOrderId);
                    }
                }
				// With no invoiced orders, steps 2 and 3 are skipped, lstAreSettled stays empty
				// and the method returns true.
				if (lstFilterOut.Count > 0)
				{
					//2
					sSql = string.Format(
						"select iOrderId from Reservations where iItemId = {0} and dtEnd > '{1}' and iLineType = 0 and iStatus = 1 and iLineStatus = 1 and (bPaid is null or bPaid = 0)",
							_Token.iItemId,
							DateTime.Now.AddDays(-7).ToString("yyyy-MM-dd"));
					dsRet = _mdb.ds(sSql);
					for (int i = 0; i < dsRet.Tables[0].Rows.Count; ++i)
					{
						iOrderId = System.Convert.ToInt32(dsRet.Tables[0].Rows[i]["iOrderId"]);
						if (lstFilterOut.IndexOf(iOrderId) > -1 && lstAreSettled.IndexOf(iOrderId) == -1)
                        {
							lstAreSettled.Add(iOrderId);
						}
					}
                    //3
                    sSql = string.Format(
                        "select O.iOrderId from Orders as O " +
                        "inner join Adds as A on O.iItemId = A.iItemId and O.iOrderId = A.iOrderId and O.iLineType = A.iLineType " +
                        "where O.iItemId = {0} and case when A.dtValue='2001-01-01' then O.dtStart else A.dtValue end > '{1}' and O.iLineType = 0 and O.iStatus = 1 and A.iLineStatus = 1 and (O.bPaid is null or O.bPaid = 0)",
                            _Token.iItemId,
                            DateTime.Now.AddDays(-7).ToString("yyyy-MM-dd"));
                    // When A.dtValue equals 2001-01-01, the Orders row dtStart is compared against
                    // the cutoff instead.
                    dsRet = _mdb.ds(sSql);
                    for (int i = 0; i < dsRet.Tables[0].Rows.Count; ++i)
                    {
                        iOrderId = System.Convert.ToInt32(dsRet.Tables[0].Rows[i]["iOrderId"]);
                        if (lstFilterOut.IndexOf(iOrderId) > -1 && lstAreSettled.IndexOf(iOrderId) == -1)
                        {
                            lstAreSettled.Add(iOrderId);
                        }
                    }
				}

				if (lstAreSettled.Count > 0)
				{
					// _Service is a by-value parameter, so creating it here does not change the
					// caller's variable.
					if (_Service == null)
						_Service = new CWebService(_Token);
					// The bRet guard stops at the first order whose update fails; the remaining
					// orders are not processed.
					for (int i = 0; bRet && i < lstAreSettled.Count; ++i)
					{
						iOrderId = lstAreSettled[i];
						bRet = EZResMgr.CMisc.Upd_Paid_Marks(_mdb, _Service, _Token.iInvoiceItemId,
							_Token.iItemId, iOrderId, eResPaidMark_WhatChanged_t.HasInvoices);
					}
				}
			}
			catch (Exception x)
			{
				bRet = false;
			}
			return bRet;
		}

		/// <summary>
		/// Only statuses 8 and 9 produce text; any other status leaves sMsg empty and nothing is
		/// shown.
		/// </summary>
		public static void ShowMsg_After_StatusChanged(CInfoToken _Token,
			CMdb _mdb, short iItemId, int iOrderId, eOrderLineType_t eLineType, short iStatus)
		{
			string sMsg = "";
			string sMsg1 = "";
			string sSql;
			switch (iStatus)
			{
				case 8:
					sSql = string.Format(
							"select sText from Notices where iItemId = {0} and iOrderId = {1} and iOrderType = {2} and iType = 0 and iTypeValue = 2",
							iItemId,
							iOrderId,
							(int)eLineType);
					sMsg = _mdb.ExecuteScaler(sSql);
					if (sMsg == null) sMsg = "";
					break;

				case 9:
					//Notice about particular order
					sSql = string.Format(
							"select sText from Notices where iItemId = {0} and iOrderId = {1} and iOrderType = {2} and iType = 0 and iTypeValue = 4",
							iItemId,
							iOrderId,
							(int)eLineType);
					sMsg = _mdb.ExecuteScaler(sSql);
					if (sMsg == null) sMsg = "";

					// global notice
					sMsg1 = _mdb.GetParamLong(iItemId, "MsgRoomStatusChng_9");
					if (sMsg1 == null) sMsg1 = "";

					// The global text moves into sMsg when there is no order notice. For example,
					// no notice plus global "X" shows only "X", while both present are joined by a
					// blank line below.
					if (sMsg.Length == 0 && sMsg1.Length > 0)
					{
						sMsg = sMsg1;
						sMsg1 = "";
					}
					break;
			}
			if (sMsg != null && sMsg.Length > 0)
			{
				if (sMsg1 != null && sMsg1.Length > 0)
				{
					sMsg = sMsg + "\n\n" + sMsg1;
				}
				CMsg.Show(_Token, sMsg, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		/// <summary>
		/// Checks D:\MidaLia\, then C:\MidaLia\, then a MidaliaRoaming.txt marker under the roaming
		/// and then the local AppData MidaLia folder. If none is found, it tries creating and
		/// write-testing the drive folders, and finally creates the roaming folder and marker. No
		/// exception leaves the method.
		/// </summary>
		public static void SetRoamind_Flag_By_Checking_WritingPermmissions()
		{
			bool bPathExists = false;
			string sPath = "";

            string sRootStd = "D:";
			string sRootBkp = "C:";
			string sPath1 = "";
			string sPath2 = "";
			try
			{
				try
				{
					// If a lookup fails, the path stays empty, and the later probes become
					// \MidaLia\ under the current drive root.
					sPath1 = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				}
				catch { }
				try
				{
					sPath2 = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
				}
				catch { }

				sPath = sRootStd + "\\MidaLia\\";
				// For the drive folders the directory alone is enough; for the AppData folders the
				// marker file must exist.
				bPathExists = System.IO.Directory.Exists(sPath);
				if (!bPathExists)
				{
					sPath = sRootBkp + "\\MidaLia\\";
					bPathExists = System.IO.Directory.Exists(sPath);
				}
				if (!bPathExists)
				{
					sPath = sPath1 + "\\MidaLia\\";
					bPathExists = System.IO.File.Exists(sPath + "MidaliaRoaming.txt");
				}
				if (!bPathExists)
				{
					sPath = sPath2 + "\\MidaLia\\";
					bPathExists = System.IO.File.Exists(sPath + "MidaliaRoaming.txt");
				}

				if (!bPathExists)
				{
					// try to create folders
					if (!bPathExists)
					{
						sPath = sRootStd + "\\MidaLia\\";
						// try D:
						try
						{
							if (!System.IO.Directory.Exists(sPath))
							{
								System.IO.Directory.CreateDirectory(sPath);
							}
							// try to create a write a file
							System.IO.File.Create(sPath + "\\EZ_WRITE_TEST.txt").Dispose();
							bPathExists = true;
							// now try to delete it
							try
							{
								System.IO.File.Delete(sPath + "\\EZ_WRITE_TEST.txt");
							}
							catch
							{
							}
						}
						catch (Exception x)
						{
						}
					}
					if (!bPathExists)
					{
						sPath = sRootBkp + "\\MidaLia\\";
						// try C:
						if (!System.IO.Directory.Exists(sPath))
						{
							try
							{
								System.IO.Directory.CreateDirectory(sPath);
								// to create a write a file
								System.IO.File.Create(sPath + "\\EZ_WRITE_TEST.txt").Dispose();
								bPathExists = true;
								// now try to delete it
								try
								{
									System.IO.File.Delete(sPath + "\\EZ_WRITE_TEST.txt");
								}
								catch
								{
								}
							}
							catch
							{
							}
						}
					}
					if (!bPathExists)
					{
						sPath = sPath1 + "\\MidaLia\\";
						if (!System.IO.Directory.Exists(sPath))
						{
							try
							{
								System.IO.Directory.CreateDirectory(sPath);
								bPathExists = true;
							}
							catch
							{
							}
						}
						if (!System.IO.File.Exists(sPath1 + "\\MidaLia\\" + "MidaliaRoaming.txt"))
						{
							System.IO.File.Exists(sPath2 + "\\MidaLia\\" + "MidaliaRoaming.txt");
						}
						// Runs even when the folder already existed. It creates the marker or
						// overwrites it as empty, and any failure is caught by the outer catch.
						System.IO.File.Create(sPath1 + "\\MidaLia\\" + "MidaliaRoaming.txt").Dispose();
					}
				}
			}
			catch
			{
				// must not raise an exception
			}
		}
	}
}
