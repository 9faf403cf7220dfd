/*
 * Holds the state of one rooms-board cell and its small images and labels. EzImg and EzLbl each
 * wrap one page element, created lazily in the owner's webBrowser2 document the first time it is
 * shown. After that the element is kept and hidden or shown through its style. Their OnOff result
 * tells the caller when the element must be put into the cell's div. The constructor turns the
 * guest's own check-in and check-out times into four early/late flags. Equals and GetHashCode let
 * ViewCal compare a new cell with the one it holds.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MidaLia
{
    public partial class CalendarRooms
    {
        /// <summary>
        /// One cell of the rooms board (a room on a night): the night it shows, the marks computed for it
        /// (style, class, the two divs) and the small images and labels that its second div holds.
        /// </summary>
        public class EzCell
        {
            public class EzImg
            {
                /// <summary>
                /// _sSrc and _sTitle keep values set before the element exists, so OnOff can apply
                /// them when it creates the element.
                /// </summary>
                EzCell _Cell;
                string _sSrc = "";
                string _sTitle = "";
                public HtmlElement Img;

                public EzImg(EzCell a_Cell) { _Cell = a_Cell; }

                /// <summary>Shows (true) or hides the image; true when it was hidden before and must be added.</summary>
                public bool OnOff(bool bOn)
                {
                    // Worked example: the first OnOff(true) with Img null returns true and creates
                    // the element. A second OnOff(true) finds style "" and returns false.
                    // OnOff(false) hides it and returns false. A later OnOff(true) returns true
                    // again.
                    bool bAdd = bOn && (Img == null || Img.Style == "display:none");
                    // OnOff(false) before any showing creates nothing, so a cell that never shows
                    // an image gets no element.
                    if (bOn && Img == null)
                    {
                        Img = _Cell.CreateElement("Img");
                        Src = _sSrc;
                        Title = _sTitle;
                    }
                    if (Img != null)
                        Img.Style = bOn ? "" : "display:none";
                    return bAdd;
                }
                public string Src
                {
                    get { return _sSrc; }
                    // The page is updated only when the element exists. Until then the value waits
                    // in _sSrc.
                    set { _sSrc = value; if (Img != null) Img.SetAttribute("src", value); }
                }
                public string Title
                {
                    get { return _sTitle; }
                    set { _sTitle = value; if (Img != null) Img.SetAttribute("title", value); }
                }
            }

            public class EzLbl
            {
                EzCell _Cell;
                string _sTag;
                string _sTxt = "";
                public HtmlElement Lbl;

                public EzLbl(EzCell a_Cell, string a_sTag) { _Cell = a_Cell; _sTag = a_sTag; }

                public bool OnOff(bool bOn)
                {
                    // Labels follow the same show-and-hide pattern as EzImg. _sTag chooses the
                    // element's tag, which is "Label" or "Span" as the constructor sets it.
                    bool bAdd = bOn && (Lbl == null || Lbl.Style == "display:none");
                    if (bOn && Lbl == null)
                    {
                        Lbl = _Cell.CreateElement(_sTag);
                        Txt = _sTxt;
                    }
                    if (Lbl != null)
                        Lbl.Style = bOn ? "" : "display:none";
                    return bAdd;
                }
                /// <summary>
                /// Another name for Lbl, with no element of its own.
                /// </summary>
                public HtmlElement Spn { get { return Lbl; } }
                public string Txt
                {
                    get { return _sTxt; }
                    // Null is stored as "", so neither the getter nor InnerText ever receives
                    // null.
                    set { _sTxt = value ?? ""; if (Lbl != null) Lbl.InnerText = _sTxt; }
                }
            }

            CalendarRooms _Owner;
            public CRoom_DayInfo RoomDay;
            public DateTime Date;
            public Int16 ItemId;
            public Int16 RoomId;
            public int SubItemId;
            public HtmlElement Html;
            public bool Paint = true;
            public string Style;
            public string Class;
            public List<HtmlElement> FirstDiv = new List<HtmlElement>();
            public string FirstDivStyle;
            public List<HtmlElement> SecondDiv = new List<HtmlElement>();
            public string SecondDivStyle;
            public bool EarlyCheckIn;
            public bool LateCheckIn;
            public bool EarlyCheckOut;
            public bool LateCheckOut;

            public EzImg AgentImg, BoardImg, CheckinImg, ConfirmedImg, LongStayImg, NetImg, NotConfirmedImg, NotSelectedImg, RoomBlockImg, SelectedImg, ShortStayImg;
            public EzLbl ClientNameLbl, HashLbl, OthLbl, StatLbl, PeopleSpn;

            public EzCell(CalendarRooms a_Owner, CRoom_DayInfo a_RoomDay, DateTime dtInTime, DateTime dtOutTime, DateTime dtDate, Int16 iItemId, Int16 iRoomId, int iSubItemId)
            {
                _Owner = a_Owner;
                // A null day info is replaced by an empty one, so the time checks below and Equals
                // can read it without a null test.
                RoomDay = a_RoomDay ?? new CRoom_DayInfo();
                Date = dtDate.Date;
                ItemId = iItemId;
                RoomId = iRoomId;
                SubItemId = iSubItemId;

                // the guest's own check-in/out times against the property's (CheckInTime / CheckOutTime)
                DateTime dt;
                // The guest's time is parsed onto the fixed date 2001-01-01 and compared as a full
                // DateTime. dtInTime must therefore carry that same date for only the time to
                // matter. For example, "14:00" against 15:00 sets EarlyCheckIn, equal times set
                // neither flag, and an unparsable time leaves both flags false.
                if (RoomDay.MoreData != null && !string.IsNullOrEmpty(RoomDay.MoreData.sCheckInTime) && DateTime.TryParse("2001-01-01 " + RoomDay.MoreData.sCheckInTime, out dt))
                {
                    EarlyCheckIn = dt < dtInTime;
                    LateCheckIn = dt > dtInTime;
                }
                if (RoomDay.MoreData != null && !string.IsNullOrEmpty(RoomDay.MoreData.sCheckOutTime) && DateTime.TryParse("2001-01-01 " + RoomDay.MoreData.sCheckOutTime, out dt))
                {
                    EarlyCheckOut = dt < dtOutTime;
                    LateCheckOut = dt > dtOutTime;
                }

                // Every image and label gets its own wrapper, with no page element until it is
                // first shown.
                AgentImg = new EzImg(this); BoardImg = new EzImg(this); CheckinImg = new EzImg(this);
                ConfirmedImg = new EzImg(this); LongStayImg = new EzImg(this); NetImg = new EzImg(this);
                NotConfirmedImg = new EzImg(this); NotSelectedImg = new EzImg(this); RoomBlockImg = new EzImg(this);
                SelectedImg = new EzImg(this); ShortStayImg = new EzImg(this);
                ClientNameLbl = new EzLbl(this, "Label"); HashLbl = new EzLbl(this, "Label"); OthLbl = new EzLbl(this, "Label");
                StatLbl = new EzLbl(this, "Label"); PeopleSpn = new EzLbl(this, "Span");
            }

            public bool Today
            {
                // Read against the local clock on every call, so a cell built before midnight
                // stops being today after it.
                get { return Date == DateTime.Now.Date; }
            }

            HtmlElement CreateElement(string sTag)
            {
                // webBrowser2 must have a loaded Document by the time any image or label is first
                // shown.
                return _Owner.webBrowser2.Document.CreateElement(sTag);
            }

            public override bool Equals(object Obj)
            {
                EzCell O = Obj as EzCell;
                if (O == null)
                    return false;
                // Cells are equal when they share the night, property, room and sub-item and their
                // day infos are equal. The marks, flags and wrappers are not compared.
                return Date == O.Date && ItemId == O.ItemId && RoomId == O.RoomId && SubItemId == O.SubItemId && RoomDay.Equals(O.RoomDay);
            }

            public override int GetHashCode()
            {
                // Only Date, ItemId and RoomId go into the hash, all of which Equals also
                // compares, so equal cells always hash alike. For example, ItemId 3 and RoomId 7
                // give 0x30007, which is then XORed with the date's hash.
                return Date.GetHashCode() ^ (ItemId << 16) ^ RoomId;
            }
        }
    }
}
