/*
 * Renders a room-board calendar into the HTML document hosted in webBrowser2. Each visible
 * room-day cell is compared with the EzCell cached in ViewCalendar and repainted only when it
 * differs, and footer cells per day show no-room counts, activity markers, occupancy and guest
 * counts. TryFillCalCells drives the work: it clears the cache when the view settings saved on the
 * previous call no longer match, then walks rooms and days, calling FillCallCell for changed cells
 * and summing per-day totals. GetNoRooms and HasActivities read the per-day footer data from the
 * database. Click handlers on generated buttons are kept in _Listeners so a reset can detach them.
 * The handlers read the day back from the element id before calling Cell_Click.
 */
using EZCommon;
using EZdb;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace MidaLia
{
    public partial class CalendarRooms : Form
    {
        /// <summary>
        /// Rebuilds or refreshes the whole board in one pass; From and To bound which visible
        /// rooms, counted in display order, are actually repainted, while day totals still use
        /// every visible room. Any exception ends the method silently through the outer catch,
        /// leaving whatever was drawn so far.
        /// </summary>
        private void TryFillCalCells(bool bHighlightCells, bool bRepl, int From, int To, bool EchResGetColor, bool ShowRoomBoard, bool RoomBoard_CellDblHeight, bool ShowPersonsCount, bool ShowImgsOnMonthly)
        {
            try
            {
                // init out time
                string sOutTime = _mdb.GetParam(_Token.iItemId, "CheckInTime");
                // The CheckInTime parameter, defaulting to 15:00, becomes dtInTime below, and
                // CheckOutTime, defaulting to 11:00, becomes dtOutTime.
                if (string.IsNullOrEmpty(sOutTime))
                    sOutTime = "15:00";
                string sInTime = _mdb.GetParam(_Token.iItemId, "CheckOutTime");
                if (string.IsNullOrEmpty(sInTime))
                    sInTime = "11:00";
                DateTime dtInTime;
                DateTime dtOutTime;
                try
                {
                    // A fixed date is prefixed so both values differ only in time of day; an
                    // unparsable parameter makes the catch fall back to both defaults together.
                    dtInTime = Convert.ToDateTime("2001-01-01 " + sOutTime);
                    dtOutTime = Convert.ToDateTime("2001-01-01 " + sInTime);
                }
                catch
                {
                    dtInTime = Convert.ToDateTime("2001-01-01 15:00");
                    dtOutTime = Convert.ToDateTime("2001-01-01 11:00");
                }

                // init view pars
                if (!(ViewCalendar.Period.HasValue &&
                    ViewCalendar.Period.Value == _ePeriodMode &&
                    ViewCalendar.Filter != null && ViewCalendar.Filter.Equals(_Filter) &&
                    (!LastRoomBoard_CellDblHeight.HasValue || LastRoomBoard_CellDblHeight.Value == RoomBoard_CellDblHeight) &&
                    (!LastShowImgsOnMonthly.HasValue || LastShowImgsOnMonthly.Value == _RoomCal.ShowImgOnMonthly) &&
                    ViewCalendar.Categories.HasValue && ViewCalendar.Categories.Value == _bFilterCategories &&
                    (!ViewCalendar.Rows.HasValue || ViewCalendar.Rows.Value == _RoomCal.RoomList.Count) && ViewCalendar.RoomNameColWidth == _RoomCal.iRoomNameColWidth &&
                    (bHighlightCells || (bRepl == false)) &&
                    _ePeriodMode != ePeriod_t.Weekly))
                {
                    // reset or reset part of cells
                    ViewCalendar.Reset(_RoomCal.Rooms.Count, _RoomCal.Days - 1);
                    // Reached when any setting saved by the previous call differs from the current
                    // one: period, filter, double-height rows, monthly images, category filtering,
                    // row count or name column width. It is also reached whenever the period is
                    // Weekly, and when bRepl is true without bHighlightCells. The cache is sized
                    // to the room count and Days - 1, and the old click handlers are detached
                    // because the cells will be rebuilt.
                    ReleaseListeners();
                }

                // init view pars
                ViewCalendar.Period = _ePeriodMode;
                // Only three filter fields are copied into a fresh object, so the Equals check on
                // the next call compares against the values this call used.
                ViewCalendar.Filter = new EZResMgr.MyClasses.CRoomsBoardFilter
                {
                    iSubItemId = _Filter.iSubItemId,
                    iRoomsGroup = _Filter.iRoomsGroup,
                    iItemBranchId = _Filter.iItemBranchId
                };
                ViewCalendar.Categories = _bFilterCategories;
                // These are stored only after the reset check, so each call compares against the
                // settings of the call before it.
                LastRoomBoard_CellDblHeight = RoomBoard_CellDblHeight;
                LastShowImgsOnMonthly = _RoomCal.ShowImgOnMonthly;
                ViewCalendar.Rows = _RoomCal.RoomList.Count;
                ViewCalendar.RoomNameColWidth = _RoomCal.iRoomNameColWidth;

                // Per-day totals indexed by day: a counts occupied rooms and b counts rooms with a
                // negative order id, both skipping rooms with bExcStat. c and d sum adults and
                // children, e and f record whether any cell that day is waiting-list or quotation.
                // g starts true and turns false after a dorm room with an order, stopping further
                // occupied counts that day.
                Septuple<int, int, int, int, bool, bool, bool>[] aCellHaveRsv =
                    new Septuple<int, int, int, int, bool, bool, bool>[_RoomCal.Days];
                // True only when a previous value exists and the colouring option has changed,
                // which forces every cell to repaint even if its data is the same.
                bool bEchResGetColor = LastEchResGetColor != null && LastEchResGetColor != EchResGetColor;
                LastEchResGetColor = EchResGetColor;

                // fill cal
                int iRoomNum = -1;
                // iRoom is the index into the full room list and is used for cell ids and the
                // cache, so hidden rooms still occupy index positions.
                for (int iRoom = 0; iRoom < _RoomCal.RoomList.Count; iRoom++)
                {
                    CRoom room = _RoomCal.RoomList[iRoom];
                    bool bHide = false;
                    // A room is hidden if flagged, or if a category mask is set and the room lacks
                    // any of its bits; for example a mask of 5 with room categories 7 gives 7 & 5
                    // = 5 and shows, while categories 4 give 4 & 5 = 4 and hide.
                    bHide = ((room.bHide) ? true :
                        ((_RoomCal.iFilterCategories <= 0) ? false :
                            ((_RoomCal.iFilterCategories & room.iCategories) != _RoomCal.iFilterCategories)));
                    // The rooms-group filter applies only to rooms that passed the category test
                    // and only when a group id above zero is set.
                    if (bHide == false)
                        if (_RoomCal._Filter.iRoomsGroup > 0)
                            bHide = (!(room.iRoomsGroup == _RoomCal._Filter.iRoomsGroup));

                    if (!bHide)
                    {
                        // Counts visible rooms only, starting at 0 for the first one, and is what
                        // From and To are compared against.
                        iRoomNum++;
                        // Visits indices 0 up to one less than the array's upper bound. Weekly
                        // mode and the by-categories mode skip day 0; the other periods start at
                        // day 0.
                        for (int iDay = 0; iDay < room.aDayInfo.GetUpperBound(0); iDay++)
                            if (((_eRoomCalMode != eRoomCalMode_t.ByCategories) &&
                                ((_ePeriodMode == ePeriod_t.Monthly)
                                 || (_ePeriodMode == ePeriod_t.Daily)
                                 || (_ePeriodMode == ePeriod_t.Range)
                                 || ((_ePeriodMode == ePeriod_t.Weekly) && (iDay > 0))))
                                || ((_eRoomCalMode == eRoomCalMode_t.ByCategories) && (iDay > 0)))
                            {
                                // Cell ids take the form Cell[room][day], matching the format
                                // CellFromId parses back.
                                string sCellId = string.Format("Cell[{0}][{1}]", iRoom, iDay);
                                HtmlElement htmlCell = webBrowser2.Document.GetElementById(sCellId);

                                bool bChanged = false;
                                EzCell tCell = null;

                                bool bCopy = true;
                                // A cached cell is rebuilt from the current day info and compared.
                                // It counts as changed when its data differs or its Today flag has
                                // flipped, so a cell is repainted when the current day moves even
                                // if its data did not change.
                                if (ViewCalendar.TryGetValue(iRoom, iDay, out EzCell oldCell))
                                {
                                    tCell = new EzCell(this, (CRoom_DayInfo)room.aDayInfo.GetValue(iDay), dtInTime,
                                                dtOutTime, _RoomCal.dtStart.AddDays(iDay), room.iItemId, room.iRoomId,
                                                room.iSubItemId);
                                    // bCopy stays true for cells that were not cached, so only a
                                    // cached cell whose data differs can blink below.
                                    bCopy = (oldCell.Equals(tCell));
                                    if ((oldCell.Today != tCell.Today) || (bCopy == false))
                                        bChanged = true;
                                    ViewCalendar[iRoom, iDay] = tCell;
                                }
                                else
                                {
                                    // First sight of this room-day: the cell is created, cached
                                    // and always drawn.
                                    tCell = new EzCell(this, (CRoom_DayInfo)room.aDayInfo.GetValue(iDay), dtInTime,
                                        dtOutTime, _RoomCal.dtStart.AddDays(iDay), room.iItemId, room.iRoomId,
                                        room.iSubItemId);
                                    ViewCalendar[iRoom, iDay] = tCell;
                                    bChanged = true;
                                }

                                // A changed colouring option marks every cell changed, as computed
                                // above.
                                if ((bChanged == false) & bEchResGetColor)
                                    bChanged = true;

                                // The element is re-attached on every pass, changed or not, so the
                                // cached cell always holds the element currently found under its
                                // id.
                                ViewCalendar[iRoom, iDay].Html = htmlCell;

                                // The first visible room to reach a day creates its totals entry;
                                // days no room reaches stay null and get no occupancy or guest
                                // footer.
                                if (aCellHaveRsv[iDay] == null)
                                    aCellHaveRsv[iDay] = new Septuple<int, int, int, int, bool, bool, bool>(0, 0, 0, 0, false, false, true);

                                // Positive order ids count as occupied while g is still true;
                                // negative ids count into b, which later reduces the room total
                                // used for occupancy.
                                if (tCell.RoomDay.iOrderId > 0)
                                {
                                    if (aCellHaveRsv[iDay].g)
                                    {
                                        if (!room.bExcStat)
                                            aCellHaveRsv[iDay].a++;
                                        if (room.bDorm)
                                            aCellHaveRsv[iDay].g = false;
                                    }
                                }
                                else if (tCell.RoomDay.iOrderId < 0)
                                    if (!room.bExcStat)
                                        aCellHaveRsv[iDay].b++;

                                // Guest sums skip rooms with bExcStat, as the room counts above
                                // do.
                                if (!room.bExcStat)
                                {
                                    aCellHaveRsv[iDay].c += tCell.RoomDay.MoreData.iAdults;
                                    aCellHaveRsv[iDay].d += tCell.RoomDay.MoreData.iChilds;
                                }
                                    
                                // Each flag latches: once any cell that day is waiting-list or
                                // quotation it stays true.
                                if (aCellHaveRsv[iDay].e == false)
                                    aCellHaveRsv[iDay].e = tCell.RoomDay.WaitList;
                                if (aCellHaveRsv[iDay].f == false)
                                    aCellHaveRsv[iDay].f = tCell.RoomDay.Quotation;

                                if (bChanged)
                                {
                                    // Changed cells outside the From..To window are cached with
                                    // their new data but not redrawn on this pass.
                                    if (iRoomNum >= From && iRoomNum <= To)
                                        FillCallCell(tCell, htmlCell, EchResGetColor, ShowRoomBoard, RoomBoard_CellDblHeight, ShowPersonsCount, ShowImgsOnMonthly);
                                    // Blinking requires highlighting to be on and a cached cell
                                    // whose data differs.
                                    if (bHighlightCells)
                                        if (!bCopy)
                                            new EzBlink(htmlCell);
                                }
                            }
                    }
                }

                // fill OccKey NoRoomKey
                Tuple<short?, bool>[] aNoRooms = GetNoRooms();
                // HasActivities adds activity flags to the no-room counts in the same array,
                // creating entries with a null count for days that have only activities.
                aNoRooms = HasActivities(aNoRooms);
                // Weekly mode starts at day 1, matching the cell loop that skips day 0 in that
                // mode.
                for (int iDay = (_ePeriodMode == ePeriod_t.Weekly) ? 1 : 0; iDay < _RoomCal.Days; iDay++)
                {
                    // With a positive count the cell gets the number, a show button and an add
                    // button; otherwise, including a null count from an activity-only day, only
                    // the add button is built.
                    if ((aNoRooms[iDay] != null) && (aNoRooms[iDay].a != null) && (aNoRooms[iDay].a.Value > 0))
                    {
                        string sCellId1 = string.Format("NoRmKey[{0}]", iDay);
                        HtmlElement htmlCell1 = webBrowser2.Document.GetElementById(sCellId1);
                        // The cell is emptied before rebuilding so repeated calls do not stack
                        // duplicate buttons.
                        htmlCell1.InnerHtml = string.Empty; // Clear
                        if (_ePeriodMode == ePeriod_t.Weekly)
                            htmlCell1.SetAttribute("colspan", "7");
                        HtmlElement l = webBrowser2.Document.CreateElement("Label");
                        htmlCell1.SetAttribute("title", aNoRooms[iDay].a.ToString());
                        l.InnerText = aNoRooms[iDay].a.ToString();
                        // Controls float to the left in right-to-left layouts and to the right
                        // otherwise.
                        l.Style = $"float:{((_Token.eLangDir == eDir_t.RTL) ? "left" : "right")}";
                        htmlCell1.AppendChild(l);
                        HtmlElement h = webBrowser2.Document.CreateElement("Img");
                        h.SetAttribute("id", string.Format("btNoRoom_[{0}]", iDay));
                        h.SetAttribute("src", ToImageSrc("Lorrelio/btMore.png"));
                        h.SetAttribute("className", "btSmall");
                        h.Style = $"float:{((_Token.eLangDir == eDir_t.RTL) ? "left" : "right")}";
                        h.SetAttribute("title", _Token.Dictionary.Translate("Show"));
                        h.Click += OnNoRmCellClick;
                        // Recorded so ReleaseListeners can detach the handler when the board is
                        // reset.
                        _Listeners.Add(h);
                        htmlCell1.AppendChild(h);
                        HtmlElement htmlNoRmAdd = webBrowser2.Document.CreateElement("Img");
                        htmlNoRmAdd.SetAttribute("id", string.Format("btAddNoRoom[{0}]", iDay));
                        htmlNoRmAdd.SetAttribute("src", ToImageSrc("Lorrelio/btPlus.png"));
                        htmlNoRmAdd.SetAttribute("className", "btSmall");
                        htmlNoRmAdd.Style = $"float:{((_Token.eLangDir == eDir_t.RTL) ? "left" : "right")}";
                        htmlNoRmAdd.SetAttribute("title", _Token.Dictionary.Translate("add"));
                        htmlNoRmAdd.Click += OnAddNoRmCellClick;
                        _Listeners.Add(htmlNoRmAdd);
                        htmlCell1.AppendChild(htmlNoRmAdd);
                    }
                    else
                    {
                        // The empty catch skips a day whose footer element cannot be found or
                        // changed.
                        string sCellId = string.Format("NoRmKey[{0}]", iDay);
                        HtmlElement htmlCell = webBrowser2.Document.GetElementById(sCellId);
                        try
                        {
                            htmlCell.InnerHtml = string.Empty; // Clear
                            if (_ePeriodMode == ePeriod_t.Weekly)
                                htmlCell.SetAttribute("colspan", "7");
                            htmlCell.SetAttribute("title", string.Empty);
                            HtmlElement htmlNoRmAdd = webBrowser2.Document.CreateElement("Img");
                            htmlNoRmAdd.SetAttribute("id", string.Format("btAddNoRoom[{0}]", iDay));
                            htmlNoRmAdd.SetAttribute("src", ToImageSrc("Lorrelio/btPlus.png"));
                            htmlNoRmAdd.SetAttribute("className", "btSmall");
                            htmlNoRmAdd.Style = $"float:{((_Token.eLangDir == eDir_t.RTL) ? "left" : "right")}";
                            htmlNoRmAdd.SetAttribute("title", _Token.Dictionary.Translate("add"));
                            htmlNoRmAdd.Click += OnAddNoRmCellClick;
                            _Listeners.Add(htmlNoRmAdd);
                            htmlCell.AppendChild(htmlNoRmAdd);
                        }
                        catch
                        {
                        }
                    }

                    try
                    {
                        string sCellId = string.Format("NoRmKey[{0}]", iDay);
                        HtmlElement htmlCell = webBrowser2.Document.GetElementById(sCellId);
                        // The activity marker floats to the side opposite the buttons, so the two
                        // do not collide.
                        if ((aNoRooms[iDay] != null) && (aNoRooms[iDay].b != false))
                        {
                            HtmlElement htmlSomeAct = webBrowser2.Document.CreateElement("Img");
                            htmlSomeAct.SetAttribute("src", ToImageSrc("Lorrelio/TinyMark_SPA.png"));
                            htmlSomeAct.Style = $"float:{((_Token.eLangDir == eDir_t.RTL) ? "right" : "left")}";
                            htmlSomeAct.SetAttribute("title", _Token.Dictionary.Translate("Activity"));
                            htmlCell.AppendChild(htmlSomeAct);
                        }
                    }
                    catch
                    {
                    }


                    // Occupancy and guest footers are written only for days at least one visible
                    // room reached.
                    if (aCellHaveRsv[iDay] != null)
                    {
                        try
                        {
                            string sCellId = string.Format("OccKey[{0}]", iDay);
                            HtmlElement htmlCell = webBrowser2.Document.GetElementById(sCellId);
                            htmlCell.InnerHtml = string.Empty; // Clear

                            // arrange occupancy button
                            int iOccRooms = aCellHaveRsv[iDay].a;
                            int iNoRooms = aCellHaveRsv[iDay].b;
                            // Rooms with negative orders are taken out of the base; for example 20
                            // rooms with 2 such rooms and 8 occupied gives 8 / 18 * 100 = 44.4,
                            // shown as 44 by the N0 format.
                            int iRooms = _RoomCal.NumberOfRooms - iNoRooms;
                            string sTitle = null;
                            string sOcc = null;
                            HtmlElement imgWaingListMore = null;
                            HtmlElement imgQuotationMore = null;
                            // Monthly puts the full text into the tooltip and only the percentage
                            // in the label; Daily and Range show the full text and also build two
                            // hidden detail buttons; Weekly shows the full text only.
                            switch (_ePeriodMode)
                            {
                                case ePeriod_t.Monthly:
                                    if ((iOccRooms > 0) && (iRooms > 0))
                                    {
                                        // The base must be positive, so a zero or negative room
                                        // count falls to the zero text instead of dividing.
                                        sOcc = ((double)iOccRooms / (double)iRooms * 100).ToString("N0");
                                        sTitle = string.Format("{0}/{1} - {2}%", iOccRooms, iRooms, sOcc);
                                    }
                                    else
                                    {
                                        sTitle = string.Format("0/{0} - 0%", iRooms);
                                        sOcc = ("0");
                                    }
                                    break;
                                case ePeriod_t.Daily:
                                case ePeriod_t.Range:
                                    if ((iOccRooms > 0) && (iRooms > 0))
                                    {
                                        sOcc = ((double)iOccRooms / (double)iRooms * 100).ToString("N0");
                                        sOcc = string.Format("{0}/{1} - {2}%", iOccRooms, iRooms, sOcc);
                                    }
                                    else
                                    {
                                        sOcc = string.Format("0/{0} - 0%", iRooms);
                                    }
                                    imgWaingListMore = webBrowser2.Document.CreateElement("Img");
                                    imgWaingListMore.SetAttribute("id", string.Format("btWaingList_[{0}]", iDay));
                                    imgWaingListMore.SetAttribute("src", ToImageSrc("Lorrelio/btMore.png"));
                                    imgWaingListMore.SetAttribute("className", "btSmall");
                                    // Starts hidden; the page script Show reveals it below only on
                                    // days with a waiting-list or quotation entry.
                                    imgWaingListMore.Style = "float:left;display:none";
                                    imgWaingListMore.SetAttribute("title", _mdb.Translate("WaitingList", _Settings.Token.eLang));
                                    imgWaingListMore.Click += OnOccCellClick;
                                    _Listeners.Add(imgWaingListMore);
                                    imgQuotationMore = webBrowser2.Document.CreateElement("Img");
                                    imgQuotationMore.SetAttribute("id", string.Format("bQuotation_[{0}]", iDay));
                                    imgQuotationMore.SetAttribute("src", ToImageSrc("Lorrelio/btMore.png"));
                                    imgQuotationMore.SetAttribute("className", "btSmall");
                                    imgQuotationMore.Style = "float:left;display:none";
                                    imgQuotationMore.SetAttribute("title", _mdb.Translate("Quotation", _Settings.Token.eLang));
                                    imgQuotationMore.Click += OnOccCellClick;
                                    _Listeners.Add(imgQuotationMore);
                                    break;
                                case ePeriod_t.Weekly:
                                    if ((iOccRooms > 0) && (iRooms > 0))
                                    {
                                        sOcc = ((double)iOccRooms / (double)iRooms * 100).ToString("N0");
                                        sOcc = string.Format("{0}/{1} - {2}%", iOccRooms, iRooms, sOcc);
                                    }
                                    else
                                    {
                                        sOcc = string.Format("0/{0} - 0%", iRooms);
                                    }
                                    break;
                            }

                            htmlCell.SetAttribute("title", string.Empty); // Clear
                            if (!string.IsNullOrEmpty(sTitle))
                                htmlCell.SetAttribute("title", sTitle);
                            if (!string.IsNullOrEmpty(sOcc))
                            {
                                HtmlElement l1 = webBrowser2.Document.CreateElement("Label");
                                l1.InnerText = sOcc;
                                htmlCell.AppendChild(l1);
                            }
                            if (imgWaingListMore != null)
                                htmlCell.AppendChild(imgWaingListMore);
                            if (imgQuotationMore != null)
                                htmlCell.AppendChild(imgQuotationMore);
                            htmlCell.Style = string.Empty;
                            // The waiting-list style wins over quotation, and a translated tooltip
                            // plus pointer cursor is added only when no occupancy tooltip was
                            // already set.
                            if (aCellHaveRsv[iDay].e)
                            {
                                SetCellStyle(htmlCell, eCellStyle_t.WaitingList);
                                if (htmlCell.GetAttribute("title") == "")
                                {
                                    htmlCell.SetAttribute("title", _mdb.Translate("WaitingList", _Settings.Token.eLang));
                                    if (htmlCell.Style.IndexOf("cursor") == -1)
                                        htmlCell.Style += ";cursor:pointer";
                                }
                                if (imgWaingListMore != null)
                                    webBrowser2.Document.InvokeScript("Show", new string[] { string.Format("btWaingList_[{0}]", iDay) });
                            }
                            if (aCellHaveRsv[iDay].f)
                            {
                                // Quotation styling applies only when no waiting-list style was
                                // set, but its detail button is still shown in either case.
                                if (!aCellHaveRsv[iDay].e)
                                {
                                    SetCellStyle(htmlCell, eCellStyle_t.Quotation);
                                    if (htmlCell.GetAttribute("title") == "")
                                    {
                                        htmlCell.SetAttribute("title", _mdb.Translate("Quotation", _Settings.Token.eLang));
                                        if (htmlCell.Style.IndexOf("cursor") == -1)
                                            htmlCell.Style += ";cursor:pointer";
                                    }
                                }
                                if (imgQuotationMore != null)
                                    webBrowser2.Document.InvokeScript("Show", new string[] { string.Format("bQuotation_[{0}]", iDay) });
                            }
                        }
                        catch
                        {
                        }

                        // PosKey
                        try
                        {
                            // The guest footer reads as adults + children; for example c = 5 and d
                            // = 2 gives "5 + 2", c = 0 and d = 3 gives "3", and zero for both
                            // leaves the cell empty.
                            string sCellId = string.Format("PosKey[{0}]", iDay);
                            HtmlElement htmlCell = webBrowser2.Document.GetElementById(sCellId);
                            htmlCell.InnerHtml = string.Empty; // Clear

                            string sCount = null;

                            switch (_ePeriodMode)
                            {
                                case ePeriod_t.Monthly:
                                case ePeriod_t.Daily:
                                case ePeriod_t.Weekly:
                                case ePeriod_t.Range:
                                    if (aCellHaveRsv[iDay].c > 0)
                                        sCount = aCellHaveRsv[iDay].c.ToString();
                                    if (aCellHaveRsv[iDay].d > 0)
                                    {
                                        if (!string.IsNullOrEmpty(sCount))
                                            sCount += " + ";
                                        sCount += $"{aCellHaveRsv[iDay].d}";
                                    }
                                    break;
                            }

                            if (!string.IsNullOrEmpty(sCount))
                            {
                                HtmlElement l = webBrowser2.Document.CreateElement("Label");
                                l.InnerText = sCount;
                                htmlCell.AppendChild(l);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Detaches the show-list and occupancy handlers from each recorded element, then empties
        /// the list so later clicks and additions start from nothing.
        /// </summary>
        private void ReleaseListeners()
        {
            foreach (HtmlElement item in _Listeners)
            {
                item.Click -= OnNoRmCellClick;
                item.Click -= OnOccCellClick;
            }
            _Listeners.Clear();
        }
        /// <summary>
        /// Null means no previous call stored a value; the reset test in TryFillCalCells treats a
        /// null as matching for the double-height and images settings.
        /// </summary>
        private bool? LastEchResGetColor
        {
            get { return _bLastEchResGetColor; }
            set { _bLastEchResGetColor = value; }
        }
        private bool? LastRoomBoard_CellDblHeight
        {
            get { return _bRoomBoard_CellDblHeight; }
            set { _bRoomBoard_CellDblHeight = value; }
        }
        private bool? LastShowImgsOnMonthly
        {
            get { return _bShowImgsOnMonthly; }
            set { _bShowImgsOnMonthly = value; }
        }

        /// <summary>
        /// Counts the database rows per day offset from the calendar start, giving an array with
        /// one slot per day where null means no rows.
        /// </summary>
        private Tuple<short?, bool>[] GetNoRooms()
        {
            Tuple<short?, bool>[] aReturn = new Tuple<short?, bool>[_RoomCal.Days];

            string sSQLCmd = _mdb.SQLQuery("RoomsBoard");
            // The named query is stripped of remarks and only its second segment split on a tilde
            // is used, with placeholders replaced by plain text substitution.
            sSQLCmd = _mdb.RemoveRemarks(sSQLCmd).Split(Convert.ToChar("~"))[1];
            sSQLCmd = sSQLCmd.Replace("@bHeadOffice", (_Token.bHeadOffice ? "1" : "0"));
            sSQLCmd = sSQLCmd.Replace("@iItemId", _Token.iItemId.ToString());
            // In Weekly mode the start placeholder also receives the end date, so the query covers
            // only the last day.
            if (_ePeriodMode == ePeriod_t.Weekly)
                sSQLCmd = sSQLCmd.Replace("@dtStart", _RoomCal.dtEnd.ToString("yyyy-MM-dd"));
            else
                sSQLCmd = sSQLCmd.Replace("@dtStart", _RoomCal.dtStart.ToString("yyyy-MM-dd"));
            sSQLCmd = sSQLCmd.Replace("@dtEnd", _RoomCal.dtEnd.ToString("yyyy-MM-dd"));
            DataSet ds = _mdb.ds(sSQLCmd);
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // Each row's day is its whole-day distance from the calendar start; for example a
                // row two days after the start adds to slot 2.
                TimeSpan ts = (Convert.ToDateTime(ds.Tables[0].Rows[i]["dtStart"])
                - _RoomCal.dtStart);
                int iDay = ts.Days;
                if (aReturn[iDay] == null)
                    aReturn[iDay] = new Tuple<short?, bool>(0, false);
                Tuple<short?, bool> add = aReturn[iDay];
                // Adding 1 to the nullable count keeps it nullable; the entry was created with 0
                // above, so the sum always has a value here.
                add.a = (short?)(add.a + 1);
            }
            return aReturn;
        }
        /// <summary>
        /// Sets the activity flag on each day that has at least one activity starting on it,
        /// editing and returning the same array it was given.
        /// </summary>
        private Tuple<short?, bool>[] HasActivities(Tuple<short?, bool>[] NoRooms)
        {
            List<EzSqlParam> Params = new List<EzSqlParam>();
            Params.Add(new EzSqlParam(SqlDbType.DateTime, _RoomCal.dtStart, "@start"));
            // The end bound is the day after dtEnd and is compared with <, so activities ending on
            // the last calendar day still qualify.
            Params.Add(new EzSqlParam(SqlDbType.DateTime, _RoomCal.dtEnd.AddDays(1), "@end"));
            string sSQL = "SELECT dtStart AS Date, COUNT(*) AS Count FROM Activities WHERE @start <= dtStart AND dtEnd < @end";
            if (_Token.bHeadOfficeStation == false)
            {
                sSQL += " AND iItemId = @iid";
                Params.Add(new EzSqlParam(SqlDbType.SmallInt, _Token.iItemId, "@iid"));
            }
            sSQL += " GROUP BY dtStart";
            // Unlike GetNoRooms, the values go in as typed parameters; the item filter is added
            // only when not at the head-office station.
            DataSet ds = _mdb.Fill(sSQL, Params.ToArray());
            // An empty or missing result returns the input unchanged.
            if ((ds == null) || (ds.Tables == null) || (ds.Tables.Count == 0) || (ds.Tables[0].Rows == null) || (ds.Tables[0].Rows.Count == 0))
                return NoRooms;
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                if (Convert.ToInt32(row["Count"]) > 0)
                {
                    int iDay = (Convert.ToDateTime(row["Date"]) - _RoomCal.dtStart).Days;
                    // A day with activities but no no-room rows gets a null count, which
                    // TryFillCalCells treats like having no no-room entries.
                    if (NoRooms[iDay] == null)
                        NoRooms[iDay] = new Tuple<short?, bool>(null, false);
                    NoRooms[iDay].b = true;
                }
            }
            return NoRooms;
        }

        /// <summary>
        /// Redraws one cell element from scratch by passing the cell through CellStyle, CellClass,
        /// CellFirstDiv and CellSecondDiv in order, each returning the cell with the styles, class
        /// and child elements to append.
        /// </summary>
        private void FillCallCell(EzCell Cell, HtmlElement Html,
            bool EchResGetColor, bool ShowRoomBoard, bool RoomBoard_CellDblHeight,
            bool ShowPersonsCount, bool ShowImgsOnMonthly)
        {
            // Paint is cleared and the element's style, content and class are reset first so no
            // output from an earlier draw survives.
            Cell.Paint = false;
            Html.Style = string.Empty;
            Html.SetAttribute("name", "DragDrop");
            Html.InnerHtml = string.Empty;

            // The double-height option doubles the fixed row height from 27 to 54 pixels.
            short sCellHeight;
            if (RoomBoard_CellDblHeight)
                sCellHeight = 54;
            else
                sCellHeight = 27;

            Html.Style = string.Format("white-space:nowrap;overflow:hidden;text-overflow:ellipsis;height:{0}px;", sCellHeight);
            // Styles append to the base height style in order, so later fragments can override
            // earlier ones.
            Cell = CellStyle(Cell, EchResGetColor);
            if (!string.IsNullOrEmpty(Cell.Style))
                Html.Style += Cell.Style;
            Cell = CellClass(Cell, RoomBoard_CellDblHeight);
            if (!string.IsNullOrEmpty(Cell.Class))
                Html.SetAttribute("className", Cell.Class);
            else
                Html.SetAttribute("className", string.Empty);
            Cell = CellFirstDiv(Cell, ShowImgsOnMonthly);
            foreach (HtmlElement div in Cell.FirstDiv)
                Html.AppendChild(div);
            if (!string.IsNullOrEmpty(Cell.FirstDivStyle))
                Html.Style += Cell.FirstDivStyle;
            Cell = CellSecondDiv(Cell, EchResGetColor, ShowRoomBoard, RoomBoard_CellDblHeight, ShowPersonsCount);
            foreach (HtmlElement div in Cell.SecondDiv)
                Html.AppendChild(div);
            if (!string.IsNullOrEmpty(Cell.SecondDivStyle))
                Html.Style += Cell.SecondDivStyle;
            // As with the day totals, the waiting-list style wins over the quotation style.
            if (Cell.RoomDay.WaitList)
                SetCellStyle(Html, eCellStyle_t.WaitingList);
            else if (Cell.RoomDay.Quotation)
                SetCellStyle(Html, eCellStyle_t.Quotation);
            if (Cell.RoomDay.RoomStatus != null)
            {
                // A room status of 9 selects the checked-out day-use style; any other non-null
                // status selects the plain day-use style.
                if (Cell.RoomDay.RoomStatus.Value == 9)
                    SetCellStyle(Html, eCellStyle_t.bHasDayUse_CheckedOut);
                else
                    SetCellStyle(Html, eCellStyle_t.bHasDayUse);
            }
        }

        /// <summary>
        /// Turns a cell id back into cache indices; for example "Cell[3][12]" becomes "3][12]",
        /// then "3,12]", then "3,12", giving row 3 and day 12.
        /// </summary>
        private EzCell CellFromId(string sCellId)
        {
            sCellId = sCellId.Substring(5);
            sCellId = sCellId.Replace("][", ",");
            sCellId = sCellId.Replace("]", "");
            string[] ids = sCellId.Split(Convert.ToChar(","));
            return ViewCalendar[Convert.ToInt32(ids[0]), Convert.ToInt32(ids[1])];
        }

        /// <summary>
        /// Reads the day from the button id and takes the date from the first non-null cached cell
        /// in that day column. It forwards a waiting-list or quotation key built from that date to
        /// Cell_Click. If every row is null the resulting exception is swallowed and the click does
        /// nothing.
        /// </summary>
        private void OnOccCellClick(object Sender, HtmlElementEventArgs e)
        {
            try
            {
                string sKey = ((HtmlElement)Sender).Id;
                string sType = null;
                if (sKey.Contains("btWaingList_"))
                {
                    sType = "WaingList_";
                    sKey = sKey.Replace("btWaingList_[", "");
                }
                else
                {
                    sType = "Quotation_";
                    sKey = sKey.Replace("bQuotation_[", "");
                }

                sKey = sKey.Replace("]", "");
                int iDay = Convert.ToInt32(sKey);
                EzCell Cell = null;
                // Any row serves, since every cell in a day column shares the same date.
                for (int iRow = 0; iRow < ViewCalendar.Rows.Value; iRow++)
                {
                    Cell = ViewCalendar[iRow, iDay];
                    if (Cell != null)
                        break;
                }

                Cell_Click(string.Format("{0}{1}", sType, Cell.Date.ToShortDateString()));
            }
            catch
            {
            }
        }
        /// <summary>
        /// Same day recovery as the occupancy handler, forwarding a no-rooms key with the date of
        /// that column.
        /// </summary>
        private void OnNoRmCellClick(object Sender, HtmlElementEventArgs e)
        {
            try
            {
                string sKey = ((HtmlElement)Sender).Id;
                sKey = sKey.Replace("btNoRoom_[", "");
                sKey = sKey.Replace("]", "");
                int iDay = Convert.ToInt32(sKey);
                EzCell Cell = null;
                for (int iRow = 0; iRow < ViewCalendar.Rows.Value; iRow++)
                {
                    Cell = ViewCalendar[iRow, iDay];
                    if (Cell != null)
                        break;
                }
                Cell_Click(string.Format("iNoRooms_{0}", Cell.Date.ToShortDateString()));
            }
            catch
            {
            }
        }
        /// <summary>
        /// Same day recovery, using the id format btAddNoRoom[day] built in TryFillCalCells.
        /// </summary>
        private void OnAddNoRmCellClick(object Sender, HtmlElementEventArgs e)
        {
            try
            {
                HtmlElement btAdd = (HtmlElement)Sender;
                int iDay = Convert.ToInt32(btAdd.Id.Replace("btAddNoRoom[", "").Replace("]", ""));
                EzCell Cell = null;
                for (int iRow = 0; iRow < ViewCalendar.Rows.Value; iRow++)
                {
                    Cell = ViewCalendar[iRow, iDay];
                    if (Cell != null)
                        break;
                }
                // The key carries the item id, the date and the button id, with zeros fixed in the
                // other positions.
                Cell_Click($"iNoRoomAdd_{Cell.ItemId}_{0}_{Cell.Date.ToShortDateString()}_{0}_{0}_{btAdd.Id}");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a cell's multi-line tooltip. With bVacancy set, a positive order gives
        /// reservation details and any other order id gives an OOO line with id and client. Without
        /// bVacancy the text is only the translated word for order.
        /// </summary>
        public string CellTitle(EzCell Cell)
        {
            string Title = string.Empty;
            if (Cell.RoomDay.bVacancy)
            {
                if (Cell.RoomDay.iOrderId > 0)
                {
                    Title = $"{_Token.Dictionary.Translate("reservationNo")}: {Cell.RoomDay.iOrderId}";
                    // The client name is added only in Daily, Range and Monthly, so Weekly
                    // tooltips omit it.
                    if (_ePeriodMode == ePeriod_t.Daily || _ePeriodMode == ePeriod_t.Range || _ePeriodMode == ePeriod_t.Monthly)
                    {
                        if (!string.IsNullOrEmpty(Cell.RoomDay.sClientName))
                            Title += $"{Environment.NewLine}{_Token.Dictionary.Translate("ClientName")}: {Cell.RoomDay.sClientName}";
                    }

                    CRoomInfo mInf = Cell.RoomDay.MoreData;
                    Title += $"{Environment.NewLine}{_Token.Dictionary.Translate("persons")}: {mInf.iAdults} + {mInf.iChilds} + {mInf.iInfants}";
                    Title += $"{Environment.NewLine}{_Token.Dictionary.Translate("Nights")}: {mInf.iNights}";

                    // Check-out is the day after the last booked night; for example dtStart the
                    // 3rd and dtEnd the 5th gives the 6th. When dtEnd precedes dtStart, dtStart
                    // itself is shown.
                    DateTime dtOut = Cell.RoomDay.dtStart;
                    if (Cell.RoomDay.dtStart <= Cell.RoomDay.dtEnd)
                        dtOut = Cell.RoomDay.dtEnd.AddDays(1);
                    Title += $"{Environment.NewLine}{_Token.Dictionary.Translate("dtCheckOut")}: {dtOut.ToShortDateString()}";
                    // Both remark lines depend on the room remark being non-empty, so an operation
                    // remark alone is not shown.
                    if (mInf.sRemark.Length > 0)
                    {
                        if (!string.IsNullOrEmpty(mInf.sRemark))
                            Title += $"{Environment.NewLine}{_Token.Dictionary.Translate("Room")} {_Token.Dictionary.Translate("Remark")}: {mInf.sRemark}";
                        if (!string.IsNullOrEmpty(mInf.sOperationRemark))
                            Title += $"{Environment.NewLine}{_Token.Dictionary.Translate("operation")}: {mInf.sOperationRemark.Trim()}";
                    }
                    if ((Cell.EarlyCheckIn) && (!string.IsNullOrEmpty(mInf.sCheckInTime)))
                        Title += $"{Environment.NewLine}{_Token.Dictionary.Translate("EarlyCheckIn")}: {mInf.sCheckInTime}";
                    if ((Cell.LateCheckOut) && (!string.IsNullOrEmpty(mInf.sCheckOutTime)))
                        Title += $"{Environment.NewLine}{_Token.Dictionary.Translate("LateCheckOut")}: {mInf.sCheckOutTime}";
                    if ((Cell.LateCheckIn) && (!string.IsNullOrEmpty(mInf.sCheckInTime)))
                        Title += $"{Environment.NewLine}{_Token.Dictionary.Translate("LateCheckIn")}: {mInf.sCheckInTime}";
                    if ((Cell.EarlyCheckOut) && (!string.IsNullOrEmpty(mInf.sCheckOutTime)))
                        Title += $"{Environment.NewLine}{_Token.Dictionary.Translate("EarlyCheckOut")}: {mInf.sCheckOutTime}";
                }
                else
                    Title = $"{_Token.Dictionary.Translate("OOO")} - {Cell.RoomDay.iOrderId} - {(string.IsNullOrEmpty(Cell.RoomDay.sClientName) ? string.Empty : Cell.RoomDay.sClientName)}";
            }
            else
                Title = _Token.Dictionary.Translate("order");

            // Empty only if a translation returns empty, since every branch assigns text.
            return Title;
        }
    }
}
