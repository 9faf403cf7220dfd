/*
 * Decides which buttons of the HTML main toolbar hosted in webBrowser1 are shown or hidden, and
 * finds open forms by name. The toolbar method reads the user permission, station mode and license
 * bits from _Settings.Token and _Token, plus parameters and a row sum from _mdb. It passes each
 * button id to the page's "Show" or "Hide" script function, usually once for the id and once for
 * the id with ";2" appended. Steps run in a fixed order, and a later step can overwrite an earlier
 * step's choice for the same id, so moving a block changes the final toolbar. IsFormOpen searches
 * the MDI children first and then every open form of the application.
 */
using System;
using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>
    /// Summary description for Form1.
    /// </summary>
    public partial class Form1 : System.Windows.Forms.Form, EZCommon.IUiForm
    {

        /// <summary>
        /// Runs in sequence: a permission/mode pass, invoices, a per-mode block, cash register,
        /// restaurant, and finally a hide pass for basic users. Each later step wins for the ids it
        /// touches. For example, an above-basic user on a TrainersBoard station has every listed
        /// button hidden by the first loop, but the frmCRM loop then shows frmCRM again.
        /// </summary>
        private void SetMainToolBarPermmissions()
        {
            // Reused for every lookup; each GetElementById result is checked for null before its
            // Id is passed to the script, so ids missing from the page are skipped.
            HtmlElement e = null;
            // Holds the id currently being toggled so that the ";2" twin can be built from it.
            string sObj = "";

            // The outer try ends in a catch that swallows everything, so an exception stops all
            // remaining steps. Ids after the failing step keep whatever state they had before.
            try
            {
                //Hide the main toolbar items that are not permitted for the user
                _mdb.bKeepConnOpen = true;

                // Reused for both the first permission pass and the basic-user pass near the end.
                string[] btns;


                // Computed in two stages: a permission check, then, only if that passes, a
                // station-mode check. A basic user therefore always gets false, whatever the mode.
                bool bVisible;

                //Boards are visible only on the main board for users above basic permission
                try
                {
                    //Main and Activity boards
                    bVisible = (this._Settings.Token.eUserPermission > EZCommon.eUserPermission_t.eUserBasic);
                    // The mode check runs only for users above basic. Any mode other than
                    // MainBoard turns the whole list below to Hide.
                    if (bVisible == true)
                        bVisible = (_Token.eStationMode == EZCommon.eStationMode_t.MainBoard);

                    // These 16 ids are all forced to one state here. The mode, license and
                    // parameter blocks further down may then re-show or re-hide individual ids.
                    btns = new string[] { "ActivitiesBoard", "AttractionsBoard", "CashRegister", "frmStatistics", "frmReports", "frmInvoices", "frmCRM", "frmReservations", "Reception", "PlanningBoard", "Marketing", "DayUseBoard", "frmOccupancy", "ActvAirPortBoard", "Restaurant", "Inquiries" };
                    // Each id is handled twice, plain and with ";2", and each of the two is sent
                    // to the script only if the element exists.
                    for (int iBtns = 0; iBtns < btns.Length; iBtns++)
                    {
                        e = webBrowser1.Document.GetElementById(btns[iBtns]);
                        if (e != null)
                            webBrowser1.Document.InvokeScript((bVisible == true ? "Show" : "Hide"), new object[] { e.Id });

                        e = webBrowser1.Document.GetElementById(btns[iBtns] + ";2");
                        if (e != null)
                            webBrowser1.Document.InvokeScript((bVisible == true ? "Show" : "Hide"), new object[] { e.Id });
                    }


                    //Trainers board
                    bVisible = (this._Settings.Token.eUserPermission > EZCommon.eUserPermission_t.eUserBasic);
                    // True only for users above basic at a station whose mode is not
                    // ActvAirportBoard. Unlike the first list, this does not require MainBoard.
                    if (bVisible == true)
                        bVisible = !(_Token.eStationMode == EZCommon.eStationMode_t.ActvAirportBoard);

                    // Only frmCRM is re-evaluated here, overriding the result the first loop gave
                    // it. In any mode except ActvAirportBoard, an above-basic user sees frmCRM
                    // again.
                    btns = new string[] { "frmCRM" };
                    for (int iBtns = 0; iBtns < btns.Length; iBtns++)
                    {
                        e = webBrowser1.Document.GetElementById(btns[iBtns]);
                        if (e != null)
                            webBrowser1.Document.InvokeScript((bVisible == true ? "Show" : "Hide"), new object[] { e.Id });

                        e = webBrowser1.Document.GetElementById(btns[iBtns] + ";2");
                        if (e != null)
                            webBrowser1.Document.InvokeScript((bVisible == true ? "Show" : "Hide"), new object[] { e.Id });
                    }
                }
                catch { }


                //Invoices
                if (_Token.eStationMode == EZCommon.eStationMode_t.MainBoard)
                {
                    // Any exception in this block is logged through CLogger and execution
                    // continues, unlike the silent catches elsewhere in the method.
                    try
                    {
                        // Each license test masks iLicenseType with the enum value converted to
                        // int; any shared bit counts. For illustration, iLicenseType 6 and a mask
                        // of 2 give 6 & 2 = 2 > 0, so invoices are shown.
                        if ((_Settings.Token.iLicenseType & System.Convert.ToInt32(EZCommon.eLicenseType_t.Station1)) > 0 ||
                        (_Settings.Token.iLicenseType & System.Convert.ToInt32(EZCommon.eLicenseType_t.Station2)) > 0)
                        {
                            // These calls pass the literal ids straight to the script without
                            // first checking that the elements exist.
                            webBrowser1.Document.InvokeScript("Show", new object[] { "frmInvoices" });
                            webBrowser1.Document.InvokeScript("Show", new object[] { "frmInvoices;2" });
                        }
                        else
                        {
                            webBrowser1.Document.InvokeScript("Hide", new object[] { "frmInvoices" });
                            webBrowser1.Document.InvokeScript("Hide", new object[] { "frmInvoices;2" });
                        }
                    }
                    catch (Exception Err)
                    {
                        // The error is written to the log and not rethrown, so the remaining
                        // toolbar steps still run.
                        EZMisc.CLogger.LogErr("Form1.webBrowser1_DocumentCompleted", Err);
                    }
                }


                //Group reservations
                if (_Token.eStationMode == EZCommon.eStationMode_t.ActvAirportBoard)
                {
                    // Group reservations are hidden in ActvAirportBoard, TrainersBoard and
                    // AttractionsBoard modes. In every other mode they are left as the page
                    // already had them.
                    webBrowser1.Document.InvokeScript("Hide", new object[] { "btGroupReservations" });
                    webBrowser1.Document.InvokeScript("Hide", new object[] { "btGroupReservations;2" });
                }
                else if (_Token.eStationMode == EZCommon.eStationMode_t.TrainersBoard)
                {
                    webBrowser1.Document.InvokeScript("Hide", new object[] { "btGroupReservations" });
                    webBrowser1.Document.InvokeScript("Hide", new object[] { "btGroupReservations;2" });
                }
                else if (_Token.eStationMode == EZCommon.eStationMode_t.AttractionsBoard)
                {
                    webBrowser1.Document.InvokeScript("Hide", new object[] { "btGroupReservations" });
                    webBrowser1.Document.InvokeScript("Hide", new object[] { "btGroupReservations;2" });

                    // In AttractionsBoard mode, only the plain "AttractionsBoard" id is shown for
                    // the attractions license. Its ";2" twin is not touched here.
                    if ((_Settings.Token.iLicenseType & System.Convert.ToInt32(EZCommon.eLicenseType_t.eAttractionsLicense)) > 0)
                        webBrowser1.Document.InvokeScript("Show", new object[] { "AttractionsBoard" });
                }
                else
                {
                    // This branch covers every mode not named above, MainBoard included.
                    // ActvAirPortBoard is hidden first and re-shown below only when the license
                    // and the item parameter allow it.
                    webBrowser1.Document.InvokeScript("Hide", new object[] { "ActvAirPortBoard" });
                    webBrowser1.Document.InvokeScript("Hide", new object[] { "ActvAirPortBoard;2" });

                    //Only visible with the attractions license
                    if ((_Settings.Token.iLicenseType & System.Convert.ToInt32(EZCommon.eLicenseType_t.eAttractionsLicense)) > 0)
                    {
                        // With the attractions license, the activities and attractions boards are
                        // shown even if the first permission loop hid them, for example for a
                        // basic user. The basic-user pass at the end of the method hides them
                        // again.
                        webBrowser1.Document.InvokeScript("Show", new object[] { "ActivitiesBoard" });
                        webBrowser1.Document.InvokeScript("Show", new object[] { "ActivitiesBoard;2" });

                        webBrowser1.Document.InvokeScript("Show", new object[] { "AttractionsBoard" });
                        webBrowser1.Document.InvokeScript("Show", new object[] { "AttractionsBoard;2" });


                        // bVis becomes true if the station's own item or any item in
                        // _Token.lstItems has "bResourcesAirPortBoard" equal to true.ToString(),
                        // which is "True". The comparison is an exact string match.
                        bool bVis = false;
                        bVis = _mdb.GetParam(_Token.iItemId, "bResourcesAirPortBoard") == true.ToString();
                        try
                        {
                            // The loop condition stops at the first item whose parameter matches.
                            // When lstItems is null, only the station's own item counts.
                            for (int i = 0; (bVis == false) && (_Token.lstItems != null) && (i < _Token.lstItems.Count); i++)
                            {
                                // A cast failure or any other exception inside the loop jumps to
                                // the catch below.
                                EZCommon.CItem Item = (EZCommon.CItem)_Token.lstItems[i];
                                bVis = _mdb.GetParam(Item.iItemId, "bResourcesAirPortBoard") == true.ToString();
                            }
                        }
                        catch
                        {
                            // On any exception the result falls back to the station's own item
                            // setting alone, dropping whatever the loop had reached.
                            bVis = _mdb.GetParam(_Token.iItemId, "bResourcesAirPortBoard") == true.ToString();
                        }

                        // Only shows the button; if no item matches, the Hide issued at the top of
                        // this branch stands.
                        if (bVis == true)
                        {
                            webBrowser1.Document.InvokeScript("Show", new object[] { "ActvAirPortBoard" });
                            webBrowser1.Document.InvokeScript("Show", new object[] { "ActvAirPortBoard;2" });
                        }
                    }
                    else
                    {
                        // Without the attractions license, all three boards are hidden, each plain
                        // id and its ";2" twin.
                        sObj = "ActivitiesBoard";
                        e = webBrowser1.Document.GetElementById(sObj);
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });

                        e = webBrowser1.Document.GetElementById(sObj + ";2");
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });



                        sObj = "AttractionsBoard";
                        e = webBrowser1.Document.GetElementById(sObj);
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });

                        e = webBrowser1.Document.GetElementById(sObj + ";2");
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });



                        sObj = "ActvAirPortBoard";
                        e = webBrowser1.Document.GetElementById(sObj);
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });

                        e = webBrowser1.Document.GetElementById(sObj + ";2");
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });
                    }

                    // The one-argument GetParam is read without an item id, unlike the per-item
                    // "bResourcesAirPortBoard" lookups above. Only the exact string "True" shows
                    // the button; any other value, including a differently cased one, hides it.
                    if (_mdb.GetParam("showPlanBoardOnToolBar") == true.ToString())
                    {
                        sObj = "PlanningBoard";
                        e = webBrowser1.Document.GetElementById(sObj);
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Show", new object[] { e.Id });
                        e = webBrowser1.Document.GetElementById(sObj + ";2");
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Show", new object[] { e.Id });
                    }
                    else
                    {
                        sObj = "PlanningBoard";
                        e = webBrowser1.Document.GetElementById(sObj);
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });

                        e = webBrowser1.Document.GetElementById(sObj + ";2");
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });
                    }


                    // Same pattern as PlanningBoard: the "showMarketingOnToolBar" parameter must
                    // equal "True" for Marketing to be shown.
                    if (_mdb.GetParam("showMarketingOnToolBar") == true.ToString())
                    {
                        sObj = "Marketing";
                        e = webBrowser1.Document.GetElementById(sObj);
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Show", new object[] { e.Id });

                        e = webBrowser1.Document.GetElementById(sObj + ";2");
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Show", new object[] { e.Id });
                    }
                    else
                    {
                        sObj = "Marketing";
                        e = webBrowser1.Document.GetElementById(sObj);
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });

                        e = webBrowser1.Document.GetElementById(sObj + ";2");
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });
                    }

                    // Same pattern again, with "showInquiriesOnToolBar" deciding Inquiries.
                    if (_mdb.GetParam("showInquiriesOnToolBar") == true.ToString())
                    {
                        sObj = "Inquiries";
                        e = webBrowser1.Document.GetElementById(sObj);
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Show", new object[] { e.Id });

                        e = webBrowser1.Document.GetElementById(sObj + ";2");
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Show", new object[] { e.Id });
                    }
                    else
                    {
                        sObj = "Inquiries";
                        e = webBrowser1.Document.GetElementById(sObj);
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });

                        e = webBrowser1.Document.GetElementById(sObj + ";2");
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });
                    }


                    // Shows DayUseBoard only when the station's item type is DayUseProperty. The
                    // quantity check below runs later and can override this either way.
                    if (_Settings.Token.Item.eItemType == EZCommon.eItemType_t.DayUseProperty)
                    {
                        sObj = "DayUseBoard";
                        e = webBrowser1.Document.GetElementById(sObj);
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Show", new object[] { e.Id });

                        e = webBrowser1.Document.GetElementById(sObj + ";2");
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Show", new object[] { e.Id });
                    }
                    else
                    {
                        // The plain id is sent as the literal "DayUseBoard", while its twin uses
                        // e.Id.
                        sObj = "DayUseBoard";
                        e = webBrowser1.Document.GetElementById(sObj);
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { "DayUseBoard" });

                        e = webBrowser1.Document.GetElementById(sObj + ";2");
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });
                    }



                    // The sum of iQty over all SubItems rows decides the next blocks. A result of
                    // 0 sets bStay to true, which hides reservations, occupancy, day use and
                    // reception. For example, quantities 2 and 3 give 5, so bStay is false and
                    // those buttons are shown.
                    string s = "select sum(iQty) from SubItems";
                    // A failing query throws to the outer catch, which skips the rest of the
                    // method, including cash register and restaurant.
                    bool bStay = (_mdb.ExecuteIntScalar(s) == 0);
                    if (bStay == false)
                    {
                        sObj = "frmReservations";
                        e = webBrowser1.Document.GetElementById(sObj);
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Show", new object[] { e.Id });

                        e = webBrowser1.Document.GetElementById(sObj + ";2");
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Show", new object[] { e.Id });

                        sObj = "frmOccupancy";
                        e = webBrowser1.Document.GetElementById(sObj);
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Show", new object[] { e.Id });

                        e = webBrowser1.Document.GetElementById(sObj + ";2");
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Show", new object[] { e.Id });

                        // Because this block runs after the item-type check above, DayUseBoard
                        // finally follows bStay alone. It is shown for a non-DayUse item when the
                        // sum is non-zero.
                        sObj = "DayUseBoard";
                        e = webBrowser1.Document.GetElementById(sObj);
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Show", new object[] { e.Id });

                        e = webBrowser1.Document.GetElementById(sObj + ";2");
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Show", new object[] { e.Id });
						
						// Reception's state set here is replaced by the block that follows, which
						// makes the final decision for Reception.
						sObj = "Reception";
                        e = webBrowser1.Document.GetElementById(sObj);
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Show", new object[] { e.Id });

                        e = webBrowser1.Document.GetElementById(sObj + ";2");
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Show", new object[] { e.Id });
                    }
                    else
                    {
                        // A zero quantity sum hides these four ids, plain and ";2".
                        sObj = "frmReservations";
                        e = webBrowser1.Document.GetElementById(sObj);
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });


                        e = webBrowser1.Document.GetElementById(sObj + ";2");
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });

                        sObj = "frmOccupancy";
                        e = webBrowser1.Document.GetElementById(sObj);
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });


                        e = webBrowser1.Document.GetElementById(sObj + ";2");
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });

                        sObj = "DayUseBoard";
                        e = webBrowser1.Document.GetElementById(sObj);
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });

                        e = webBrowser1.Document.GetElementById(sObj + ";2");
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });
						
						sObj = "Reception";
                        e = webBrowser1.Document.GetElementById(sObj);
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });

                        e = webBrowser1.Document.GetElementById(sObj + ";2");
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });
                    }

                    // Final Reception rule: shown only when the item type is DayUseProperty and
                    // the quantity sum is non-zero. For example, a DayUse item with a sum of 0 has
                    // Reception hidden.
                    if ((_Settings.Token.Item.eItemType == EZCommon.eItemType_t.DayUseProperty) && (bStay == false))
                    {
                        sObj = "Reception";
                        e = webBrowser1.Document.GetElementById(sObj);
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Show", new object[] { e.Id });

                        e = webBrowser1.Document.GetElementById(sObj + ";2");
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Show", new object[] { e.Id });
                    }
                    else
                    {
                        sObj = "Reception";
                        e = webBrowser1.Document.GetElementById(sObj);
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });

                        e = webBrowser1.Document.GetElementById(sObj + ";2");
                        if (e != null)
                            webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });
                    }
                }

                // Runs in every station mode, after the first loop, so the license alone decides
                // CashRegister. A basic user with AddCashReg still sees it, because the basic-user
                // list below does not include CashRegister.
                if ((_Settings.Token.iLicenseType & System.Convert.ToInt32(EZCommon.eLicenseType_t.AddCashReg)) > 0)
                {
                    webBrowser1.Document.InvokeScript("Show", new object[] { "CashRegister" });
                    webBrowser1.Document.InvokeScript("Show", new object[] { "CashRegister;2" });
                }
                else
                {
                    webBrowser1.Document.InvokeScript("Hide", new object[] { "CashRegister" });
                    webBrowser1.Document.InvokeScript("Hide", new object[] { "CashRegister;2" });
                }


                // The restaurant check and the basic-user hide pass are skipped entirely for
                // ActvAirportBoard and TrainersBoard stations.
                if (_Token.eStationMode != EZCommon.eStationMode_t.ActvAirportBoard &&
                    _Token.eStationMode != EZCommon.eStationMode_t.TrainersBoard)
                {

                    // Restaurant needs the AddCashReg license bit and a stored text line. Without
                    // the license it is hidden directly, without touching the database.
                    if ((_Settings.Token.iLicenseType & System.Convert.ToInt32(EZCommon.eLicenseType_t.AddCashReg)) > 0)
                    {
                        // Wraps _mdb in a CDBInterface and loads the text line for this item with
                        // ref type ePosTerminalLocation and iRefId 2.
                        EZBrain.CtblTextLine Line = new EZBrain.CtblTextLine(new EZdb.CDBInterface(_mdb));
                        Line.iItemId = _Settings.Token.iItemId;
                        Line.etblTextRefType = EZCommon.etblTextRefType_t.ePosTerminalLocation;
                        Line.iRefId = 2;
                        Line.LoadFromDB();
                        // The text must be longer than 3 characters: "abcd" shows Restaurant,
                        // while "abc", an empty string or null hides it.
                        if (Line.sText != null && Line.sText.Length > 3)
                        {
                            webBrowser1.Document.InvokeScript("Show", new object[] { "Restaurant" });
                            webBrowser1.Document.InvokeScript("Show", new object[] { "Restaurant;2" });
                        }
                        else
                        {
                            webBrowser1.Document.InvokeScript("Hide", new object[] { "Restaurant" });
                            webBrowser1.Document.InvokeScript("Hide", new object[] { "Restaurant;2" });
                        }
                    }
                    else
                    {
                        webBrowser1.Document.InvokeScript("Hide", new object[] { "Restaurant" });
                        webBrowser1.Document.InvokeScript("Hide", new object[] { "Restaurant;2" });
                    }

                    

                    // Swallows its own exceptions, so a failure here does not skip the finally
                    // below.
                    try
                    {
                        // This pass runs last, so for basic users it re-hides ids that the mode,
                        // license and parameter blocks may have shown, such as ActivitiesBoard
                        // with the attractions license.
                        if (_Settings.Token.eUserPermission == EZCommon.eUserPermission_t.eUserBasic)
                        {
                            // These 14 ids include "Help", which no earlier step touches, and
                            // leave out CashRegister, Restaurant and ActvAirPortBoard, so those
                            // keep their earlier state.
                            btns = new string[] {"ActivitiesBoard", "frmStatistics", "frmReports", "frmInvoices", "frmCRM", "frmReservations", "Help", "Reception", "PlanningBoard", "Marketing", "DayUseBoard", "frmOccupancy", "AttractionsBoard", "Inquiries"};
                        for (int iBtns = 0; iBtns < btns.Length; iBtns++)
                            {
                                e = webBrowser1.Document.GetElementById(btns[iBtns]);
                                if (e != null)
                                    webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });

                                e = webBrowser1.Document.GetElementById(btns[iBtns] + ";2");
                                if (e != null)
                                    webBrowser1.Document.InvokeScript("Hide", new object[] { e.Id });
                            }
                        }
                    }
                    catch { }
                }
            }
            catch { }
            finally
            {
                // Runs on every exit path, including the swallowed exceptions, so the
                // bKeepConnOpen flag set at the start is always cleared again.
                _mdb.bKeepConnOpen = false;
            }
        }

        /// <summary>
        /// Returns the first form whose Name exactly equals a_sFormName, checking this form's MDI
        /// children before Application.OpenForms. The match is case-sensitive, and the method
        /// returns null when nothing matches or when enumerating OpenForms throws.
        /// </summary>
        public System.Windows.Forms.Form IsFormOpen(string a_sFormName)
        {
            // MDI children are checked first, so a child with the requested name is returned
            // before any other open form with the same name.
            foreach (Form oForm in this.MdiChildren)
            {
                if (oForm.Name == a_sFormName)
                    return oForm;
            }

            // Any exception while enumerating the open forms is swallowed and the method falls
            // through to return null.
            try
            {
                FormCollection Forms = Application.OpenForms;
                foreach (Form oForm in Forms)
                {
                    if (oForm.Name == a_sFormName)
                        return oForm;
                }
            }
            catch
            { }

            // Reached when neither collection has a form with that name, or after a swallowed
            // exception.
            return null;
        }

    }
}
