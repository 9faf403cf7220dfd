/*
 * Works out how each cell of the room calendar board looks: an inline CSS string, a CSS class
 * name, and the style and small marker images of the cell's first div. All three methods act only
 * on cells whose RoomDay has bVacancy set, except CellStyle, which also gives the other cells a
 * transparent background and highlights today's date. Each method takes an EzCell, writes its
 * Style, Class, or FirstDivStyle and FirstDiv, and returns the cell. The methods read the form
 * fields _ePeriodMode, _Token and webBrowser2. Marker images are HtmlElement objects created in
 * webBrowser2's document, with sources from ToImageSrc and tooltips from _Token.Dictionary, so
 * that document must exist whenever images are to be shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MidaLia
{
    public partial class CalendarRooms : Form {

        /// <summary>
        /// Sets Cell.Style to an inline CSS string. For cells with bVacancy and EchResGetColor
        /// true, it picks one of the patterned styles keyed by a two-digit number taken from the
        /// reservation id, so cells sharing an iOrderId get the same look on every day they cover.
        /// With EchResGetColor false those cells get an empty Style. Cells without bVacancy get a
        /// transparent background, or a light blue one when the cell's date is today.
        /// </summary>
        private EzCell CellStyle(EzCell Cell, bool EchResGetColor) {
            // Stays empty when bVacancy is set but EchResGetColor is false, so Style is cleared in
            // that case.
            string Color = "";
            if (Cell.RoomDay.bVacancy) {
                if (EchResGetColor) {
                    // Prefers the order id; when iOrderId is zero or negative, the cell's ItemId
                    // becomes the key instead.
                    string ReservationId = Cell.RoomDay.iOrderId > 0 ? Cell.RoomDay.iOrderId.ToString() : Cell.ItemId.ToString();
                    // Keeps only the last two characters, e.g. 1234 becomes "34" and 100 becomes
                    // "00".
                    if (ReservationId.Length > 2) {
                        ReservationId = ReservationId.Substring(ReservationId.Length - 2);
                    }
                    // Folds 51..99 down to 1..49 by subtracting 50, so for a non-negative id the
                    // key always lands in 0..50; e.g. "75" becomes 25 and "99" becomes 49.
                    if ((Convert.ToInt32(ReservationId) > 50)) {
                        ReservationId = (Convert.ToInt32(ReservationId) - 50).ToString();
                    }
                    // Pads a single digit so it matches the two-character case labels; e.g. 7 and
                    // 1207 both end as "07", and 55 folds to "5" and then becomes "05".
                    if (ReservationId.Length == 1) {
                        ReservationId = "0" + ReservationId;
                    }
                    Color = "color:white;background-image:url(" + ToImageSrc("BK_01.png") + ");background-repeat:repeat;background-color1:red;cursor:pointer;border:1px solid black";
                    // The case labels run from "00" to "50", one per value of the folded key. Each
                    // sets the text colour, a repeating background image, the pointer cursor and a
                    // one-pixel black border. Some images serve more than one key: BK_15 is used
                    // for 05, 13 and 15, and BK_16 for 14 and 16. So reservations with those keys
                    // share a pattern and differ only in text colour, if at all.
                    switch (ReservationId) {
                        case "00":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_02.png") + ");background-repeat:repeat;background-color1:#FF5050;cursor:pointer;border:1px solid black";
                            break;
                        case "01":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_03.png") + ");background-repeat:repeat;background-color1:#903C39;cursor:pointer;border:1px solid black";
                            break;
                        case "02":
                            Color = "color:black;background-image:url(" + ToImageSrc("BK_24.png") + ");background-repeat:repeat;background-color1:#758C48;cursor:pointer;border:1px solid black";
                            break;
                        case "03":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_05.png") + ");background-repeat:repeat;background-color1:#456287;cursor:pointer;border:1px solid black";
                            break;
                        case "04":
                            Color = "color:black;background-image:url(" + ToImageSrc("BK_06.png") + ");background-repeat:repeat;background-color1:#3B8194;cursor:pointer;border:1px solid black";
                            break;
                        case "05":
                            Color = "color:black;background-image:url(" + ToImageSrc("BK_15.png") + ");background-repeat:repeat;background-color1:#BA1419;cursor:pointer;border:1px solid black";
                            break;
                        case "06":
                            Color = "color:black;background-image:url(" + ToImageSrc("BK_08.png") + ");background-repeat:repeat;background-color1:silver;cursor:pointer;border:1px solid black";
                            break;
                        case "07":
                            Color = "color:black;background-image:url(" + ToImageSrc("BK_09.png") + ");background-repeat:repeat;background-color1:#6F3198;cursor:pointer;border:1px solid black;";
                            break;
                        case "08":
                            Color = "color:black;background-image:url(" + ToImageSrc("BK_10.png") + ");background-repeat:repeat;background-color1:#0094FF;cursor:pointer;border:1px solid black";
                            break;
                        case "09":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_11.png") + ");background-repeat:repeat;background-color1:#FF6A00;cursor:pointer;border:1px solid black";
                            break;
                        case "10":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_12.png") + ");background-repeat:repeat;background-color1:#22B14C;cursor:pointer;border:1px solid black";
                            break;
                        case "11":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_13.png") + ");background-repeat:repeat;background-color1:#F59D56;cursor:pointer;border:1px solid black";
                            break;
                        case "12":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_14.png") + ");background-repeat:repeat;background-color1:#8066A0;cursor:pointer;border:1px solid black";
                            break;
                        case "13":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_15.png") + ");background-repeat:repeat;background-color1:#9DBB61;cursor:pointer;border:1px solid black";
                            break;
                        case "14":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_16.png") + ");background-repeat:repeat;background-color1:#C0504D;cursor:pointer;border:1px solid black";
                            break;
                        case "15":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_15.png") + ");background-repeat:repeat;background-color1:#5C83B4;cursor:pointer;border:1px solid black";
                            break;
                        case "16":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_16.png") + ");background-repeat:repeat;background-color1:#1F497D;cursor:pointer;border:1px solid black";
                            break;
                        case "17":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_17.png") + ");background-repeat:repeat;background-color1:#4800FF;cursor:pointer;border:1px solid black";
                            break;
                        case "18":
                            Color = "color:black;background-image:url(" + ToImageSrc("BK_18.png") + ");background-repeat:repeat;background-color1:#FF006E;cursor:pointer;border:1px solid black";
                            break;
                        case "19":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_19.png") + ");background-repeat:repeat;background-color1:#B200FF;cursor:pointer;border:1px solid black";
                            break;
                        case "20":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_20.png") + ");background-repeat:repeat;background-color1:#22B14C;cursor:pointer;border:1px solid black";
                            break;
                        case "21":
                            Color = "color:black;background-image:url(" + ToImageSrc("BK_21.png") + ");background-repeat:repeat;background-color1:#DFE5ED;cursor:pointer;border:1px solid black";
                            break;
                        case "22":
                            Color = "color:black;background-image:url(" + ToImageSrc("BK_22.png") + ");background-repeat:repeat;background-color1:#00FFFF;cursor:pointer;border:1px solid black";
                            break;
                        case "23":
                            Color = "color:black;background-image:url(" + ToImageSrc("BK_23.png") + ");background-repeat:repeat;background-color1:#FF00DC;cursor:pointer;border:1px solid black";
                            break;
                        case "24":
                            Color = "color:black;background-image:url(" + ToImageSrc("BK_04.png") + ");background-repeat:repeat;background-color1:#FCE6D4;cursor:pointer;border:1px solid black";
                            break;
                        case "25":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_25.png") + ");background-repeat:repeat;background-color1:#D1EAF0;cursor:pointer;border:1px solid black";
                            break;
                        case "26":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_26.png") + ");background-repeat:repeat;background-color1:#DFDBE7;cursor:pointer;border:1px solid black";
                            break;
                        case "27":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_27.png") + ");background-repeat:repeat;background-color1:#FF0000;cursor:pointer;border:1px solid black";
                            break;
                        case "28":
                            Color = "color:black;background-image:url(" + ToImageSrc("BK_28.png") + ");background-repeat:repeat;background-color1:#EFD3D2;cursor:pointer;border:1px solid black";
                            break;
                        case "29":
                            Color = "color:black;background-image:url(" + ToImageSrc("BK_29.png") + ");background-repeat:repeat;background-color1:#D6DFEC;cursor:pointer;border:1px solid black";
                            break;
                        case "30":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_30.png") + ");background-repeat:repeat;background-color1:#F9CDAA;cursor:pointer;border:1px solid black";
                            break;
                        case "31":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_31.png") + ");background-repeat:repeat;background-color1:#2F3650;cursor:pointer;border:1px solid black";
                            break;
                        case "32":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_32.png") + ");background-repeat:repeat;background-color1:#0072BC;cursor:pointer;border:1px solid black";
                            break;
                        case "33":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_33.png") + ");background-repeat:repeat;background-color1:#22B14C;cursor:pointer;border:1px solid black";
                            break;
                        case "34":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_34.png") + ");background-repeat:repeat;background-color1:#A7DA4E;cursor:pointer;border:1px solid black";
                            break;
                        case "35":
                            Color = "color:black;background-image:url(" + ToImageSrc("BK_35.png") + ");background-repeat:repeat;background-color1:#FFF200;cursor:pointer;border:1px solid black";
                            break;
                        case "36":
                            Color = "color:black;background-image:url(" + ToImageSrc("BK_36.png") + ");background-repeat:repeat;background-color1:#FFC20E;cursor:pointer;border:1px solid black";
                            break;
                        case "37":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_43.png") + ");background-repeat:repeat;background-color1:#FF3399;cursor:pointer;border:1px solid black";
                            break;
                        case "38":
                            Color = "color:black;background-image:url(" + ToImageSrc("BK_38.png") + ");background-repeat:repeat;background-color1:#BA1419;cursor:pointer;border:1px solid black";
                            break;
                        case "39":
                            Color = "color:black;background-image:url(" + ToImageSrc("BK_39.png") + ");background-repeat:repeat;background-color1:#fcfda4;cursor:pointer;border:1px solid black";
                            break;
                        case "40":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_40.png") + ");background-repeat:repeat;background-color1:#22B14C;cursor:pointer;border:1px solid black";
                            break;
                        case "41":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_41.png") + ");background-repeat:repeat;background-color1:#A4D5E2;cursor:pointer;border:1px solid black";
                            break;
                        case "42":
                            Color = "color:white; background-image:url(" + ToImageSrc("BK_42.png") + ");background-repeat:repeat;background-color1:#BFB2CF;cursor:pointer;border:1px solid black";
                            break;
                        case "43":
                            Color = "color:white; background-image:url(" + ToImageSrc("BK_37.png") + ");background-repeat:repeat;background-color1:#CDDCAF;cursor:pointer;border:1px solid black";
                            break;
                        case "44":
                            Color = "color:black;background-image:url(" + ToImageSrc("BK_44.png") + ");background-repeat:repeat;background-color1:#DFA7A5;cursor:pointer;border:1px solid black";
                            break;
                        case "45":
                            Color = "color:white;background-image:url(" + ToImageSrc("BK_45.png") + ");background-repeat:repeat;background-color1:#ADC0D9;cursor:pointer;border:1px solid black";
                            break;
                        case "46":
                            Color = "color:black;background-image:url(" + ToImageSrc("BK_46.png") + ");background-repeat:repeat;background-color1:#8EA3BD;cursor:pointer;border:1px solid black";
                            break;
                        case "47":
                            Color = "color:black;background-image:url(" + ToImageSrc("BK_47.png") + ");background-repeat:repeat;background-color1:#A29D96;cursor:pointer;border:1px solid black";
                            break;
                        case "48":
                            Color = "color:black;background-image:url(" + ToImageSrc("BK_48.png") + ");background-repeat:repeat;background-color1:#727272;cursor:pointer;border:1px solid black";
                            break;
                        case "49":
                            Color = "color:black;background-image:url(" + ToImageSrc("BK_49.png") + ");background-repeat:repeat;background-color1:#BFBFBF;cursor:pointer;border:1px solid black";
                            break;
                        case "50":
                            Color = "color:black;background-image:url(" + ToImageSrc("BK_50.png") + ");background-repeat:repeat;background-color1:#7A4E2B;cursor:pointer;border:1px solid black";
                            break;
                        // Reached only when the key is not one of "00".."50", for instance a
                        // negative id that keeps its minus sign. Such a cell gets a plain black
                        // background with no image.
                        default:
                            Color = "background-color:black;";
                            break;
                    }
                }
            } else {
                // Cells without bVacancy stay transparent but keep the pointer cursor, so they
                // still look clickable.
                Color = "background-color:transparent;cursor:pointer;";
                // Comparing ToShortDateString results matches on the calendar day alone and
                // ignores the time of day. The == comparisons in CellFirstDiv compare exact
                // DateTime values instead.
                if (Cell.Date.ToShortDateString() == DateTime.Now.ToShortDateString()) {
                    Color = "background-color000:#E8F1F8;background-color:#E6F4FF;cursor:pointer";
                }
            }

            // Whatever was chosen replaces any earlier Style on the cell, including an empty
            // string.
            Cell.Style = Color;

            return Cell;
        }

        /// <summary>
        /// Sets the CSS class only for bVacancy cells; other cells keep whatever Class they already
        /// had. A cell with an order id gets a status class whose suffix is MoreData.iRoomStatus
        /// and whose prefix follows RoomBoard_CellDblHeight. For example, status 3 on a tall board
        /// gives "TallBoardCell_Status_3", and the same status on a short board gives
        /// "ShortBoardCell_Status_3".
        /// </summary>
        private EzCell CellClass(EzCell Cell, bool RoomBoard_CellDblHeight) {
            if (Cell.RoomDay.bVacancy) {
                if (Cell.RoomDay.iOrderId > 0) {
                    if (RoomBoard_CellDblHeight) {
                        Cell.Class = string.Format("TallBoardCell_Status_{0}", Cell.RoomDay.MoreData.iRoomStatus);
                    } else {
                        Cell.Class = string.Format("ShortBoardCell_Status_{0}", Cell.RoomDay.MoreData.iRoomStatus);
                    }
                } else {
                    // A bVacancy cell whose iOrderId is zero or negative gets this fixed class,
                    // whatever its room status.
                    Cell.Class = "BoardCell_OOO";
                }
            }
            return Cell;
        }

        /// <summary>
        /// Builds a cell's top div in the monthly view only: its alignment or highlight style and a
        /// row of small marker images. It changes nothing for cells without bVacancy or in any
        /// other period mode. Images go into Cell.FirstDiv in a fixed order: check-in, room not
        /// chosen, early or late arrival and departure marks, internet booking, guest confirmation,
        /// then room lock. Each image is added only when ShowImgsOnMonthly is true, so with it
        /// false only FirstDivStyle changes.
        /// </summary>
        private EzCell CellFirstDiv(EzCell Cell, bool ShowImgsOnMonthly) {
            if (Cell.RoomDay.bVacancy) {
                if (_ePeriodMode == EZCommon.ePeriod_t.Monthly) {
                    // Hebrew aligns the div's text right; every other language aligns it left.
                    Cell.FirstDivStyle = _Token.eLang == EZCommon.eLang_t.Heb ? "text-align:right" : "text-align:left";

                    // An iOTH_HU of 2 replaces the alignment with a yellow border and background;
                    // any other value keeps the alignment set above.
                    if (Cell.RoomDay.MoreData.iOTH_HU == 2) {
                        Cell.FirstDivStyle = "border:3px solid yellow;background-color:yellow";
                    }
                    // DateTime == compares full values, so the check-in mark appears only when
                    // Cell.Date equals dtStart exactly, including the time of day.
                    if (Cell.Date == Cell.RoomDay.dtStart) {
                        if (ShowImgsOnMonthly) {
                            HtmlElement divImgCheckIn = webBrowser2.Document.CreateElement("Img");
                            divImgCheckIn.SetAttribute("src", ToImageSrc("Designer/TinyMarks_CheckIn2.png"));
                            divImgCheckIn.SetAttribute("title", _Token.Dictionary.Translate("checkin"));
                            Cell.FirstDiv.Add(divImgCheckIn);
                        }
                    }

                    // An iRoomId of 0 adds the not-blocked mark with the RoomNotChosen tooltip.
                    if (Cell.RoomDay.MoreData.iRoomId == 0) {
                        if (ShowImgsOnMonthly) {
                            HtmlElement divImgNeedRoom = webBrowser2.Document.CreateElement("Img");
                            // The element is added to FirstDiv before its attributes are set.
                            // HtmlElement is a class, so the list holds the same object and the
                            // src and title set afterwards still apply to it.
                            Cell.FirstDiv.Add(divImgNeedRoom);
                            divImgNeedRoom.SetAttribute("src", ToImageSrc("Designer/TinyMark_NotBlocked.png"));
                            divImgNeedRoom.SetAttribute("title", _Token.Dictionary.Translate("RoomNotChosen"));
                        }
                    }

                    // The early check-in mark appears on either the first or the last day of the
                    // stay when EarlyCheckIn is set. Its tooltip starts as EarlyCheckIn and is
                    // then refined below.
                    if (Cell.Date == Cell.RoomDay.dtEnd || Cell.Date == Cell.RoomDay.dtStart) {
                        if (Cell.EarlyCheckIn) {
                            if (ShowImgsOnMonthly) {
                                HtmlElement divImg = webBrowser2.Document.CreateElement("Img");
                                Cell.FirstDiv.Add(divImg);
                                divImg.SetAttribute("src", ToImageSrc("Designer/TinyMark_EarlyCheckIn.png"));
                                divImg.SetAttribute("title", _Token.Dictionary.Translate("EarlyCheckIn"));
                                // When LateCheckOut is also set and the stay starts and ends on
                                // this same date, the tooltip names both. Otherwise, if
                                // LateCheckOut is set and this is the last day, the tooltip reads
                                // LateCheckOut alone. For example, EarlyCheckIn and LateCheckOut
                                // on a cell that is dtEnd but not dtStart give the LateCheckOut
                                // tooltip.
                                if (Cell.LateCheckOut && Cell.EarlyCheckIn && Cell.RoomDay.dtEnd == Cell.Date && Cell.RoomDay.dtStart == Cell.Date) {
                                    divImg.SetAttribute("title", string.Format("{0} + {1}", _Token.Dictionary.Translate("LateCheckOut"),  _Token.Dictionary.Translate("EarlyCheckIn$")));
                                } else if (Cell.LateCheckOut && Cell.RoomDay.dtEnd == Cell.Date) {
                                    divImg.SetAttribute("title", _Token.Dictionary.Translate("LateCheckOut"));
                                }
                            }
                        }
                    }

                    // && binds tighter than ||, so this reads as (last day and EarlyCheckOut) or
                    // (first day and LateCheckIn). It reuses the early check-in image, with its
                    // own tooltip.
                    if (Cell.RoomDay.dtEnd == Cell.Date && Cell.EarlyCheckOut || Cell.RoomDay.dtStart == Cell.Date && Cell.LateCheckIn) {
                        if (ShowImgsOnMonthly) {
                            HtmlElement divImgLateCheckOut = webBrowser2.Document.CreateElement("Img");
                            Cell.FirstDiv.Add(divImgLateCheckOut);
                            divImgLateCheckOut.SetAttribute("src", ToImageSrc("Designer/TinyMark_EarlyCheckIn.png"));
                            divImgLateCheckOut.SetAttribute("title", _Token.Dictionary.Translate("LateCheckIn"));
                            // EarlyCheckOut takes the tooltip even when the match came through the
                            // LateCheckIn side. For example, a first day with both LateCheckIn and
                            // EarlyCheckOut set shows EarlyCheckOut.
                            if (Cell.EarlyCheckOut) {
                                divImgLateCheckOut.SetAttribute("title", _Token.Dictionary.Translate("EarlyCheckOut"));
                            }
                        }
                    }

                    // Internet reservations get their own mark, whose tooltip joins two translated
                    // words with a dash.
                    if (Cell.RoomDay.MoreData.bInternetRes) {
                        if (ShowImgsOnMonthly) {
                            HtmlElement divImgInternetRes = webBrowser2.Document.CreateElement("Img");
                            Cell.FirstDiv.Add(divImgInternetRes);
                            divImgInternetRes.SetAttribute("src", ToImageSrc("Designer/TinyMarks_Internet.png"));
                            divImgInternetRes.SetAttribute("title", string.Format("{0} - {1}", _Token.Dictionary.Translate("Internet"), _Token.Dictionary.Translate("NewReservation")));
                        }
                    }

                    // Bit 2 of iFlag, the orange not-confirmed mark, takes precedence over bit 4,
                    // the green confirmed mark. So iFlag 6 shows only orange, 4 shows green, and 0
                    // or 1 shows neither.
                    if ((Cell.RoomDay.MoreData.iFlag & 2) != 0) {
                        if (ShowImgsOnMonthly) {
                            HtmlElement divImgGuestGreen = webBrowser2.Document.CreateElement("Img");
                            Cell.FirstDiv.Add(divImgGuestGreen);
                            divImgGuestGreen.SetAttribute("src", ToImageSrc("Designer/TinyMark_V_Orange.png"));
                            divImgGuestGreen.SetAttribute("title", string.Format("{0} - {1} {2}", _Token.Dictionary.Translate("guest"), _Token.Dictionary.Translate("not"), _Token.Dictionary.Translate("confirmed")));
                        }
                    } else if ((Cell.RoomDay.MoreData.iFlag & 4) != 0) {
                        if (ShowImgsOnMonthly) {
                            HtmlElement divImgGuestGreen = webBrowser2.Document.CreateElement("Img");
                            Cell.FirstDiv.Add(divImgGuestGreen);
                            divImgGuestGreen.SetAttribute("src", ToImageSrc("Designer/TinyMark_V_Green.png"));
                            divImgGuestGreen.SetAttribute("title", string.Format("{0} - {1}", _Token.Dictionary.Translate("guest"), _Token.Dictionary.Translate("confirmed")));
                        }
                    }

                    // A set bRoomBlock adds the lock mark last in the row, after any guest mark.
                    if (Cell.RoomDay.MoreData.bRoomBlock) {
                        if (ShowImgsOnMonthly) {
                            HtmlElement divImgRoomBlock = webBrowser2.Document.CreateElement("Img");
                            Cell.FirstDiv.Add(divImgRoomBlock);
                            divImgRoomBlock.SetAttribute("src", ToImageSrc("Designer/TinyMarks_RoomBlock.png"));
                            divImgRoomBlock.SetAttribute("title", string.Format("{0} - {1}", _Token.Dictionary.Translate("room"), _Token.Dictionary.Translate("locked")));
                        }
                    }
                }
            }
            // Returns the cell whether or not anything was changed, including outside the monthly
            // view.
            return Cell;
        }

    }
}
