/*
 * Fills in the second content area of one room-calendar cell for a booked day. It appends CSS text
 * to the cell's SecondDivStyle and switches small marker images and labels on or off, adding
 * switched-on ones to the cell's SecondDiv. The period mode in _ePeriodMode picks the path: week
 * and two-week views take one, breakdown view another, and a day whose RoomDay.bVacancy is false
 * has its markers switched off. In both booked paths a cascade of checks picks one style segment
 * and a goto then jumps to the marker blocks. Tooltip text comes from _Token.Dictionary.Translate,
 * and image paths pass through ToImageSrc.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net.Security;

using System.Security.Permissions;
using System.Drawing.Drawing2D;

using EZCommon;
using EZMisc;
using EZBrain;
using EZdb;
using EZMiscForms;

using BaseDon;
using EZResMgr;
using EZInvoice;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Xsl;

#endregion

namespace MidaLia
{
    public partial class CalendarRooms : Form
    {
        #region private methods
        /// <summary>
        /// Changes the passed Cell in place and returns the same instance. EchResGetColor turns on
        /// the room-status symbol label and picks a colour variant in some strike-through rules.
        /// ShowRoomBoard turns on the board-base image. RoomBoard_CellDblHeight chooses which style
        /// cascade runs and, in breakdown mode, adds a second board-base pass. ShowPersonsCount
        /// turns on the adult/child/infant count, which only the week path shows.
        /// </summary>
        private EzCell CellSecondDiv(EzCell Cell, bool EchResGetColor, bool ShowRoomBoard, bool RoomBoard_CellDblHeight, bool ShowPersonsCount)
        {
            // Only a day with bVacancy set gets content; otherwise the final else switches markers
            // off. A day with bVacancy set but a period mode other than week, two-week or
            // breakdown, or a non-positive iOrderId, matches neither inner branch, and the cell
            // comes back unchanged.
            if (Cell.RoomDay.bVacancy)
            {
                // Week and two-week views share this path. It is the only one that adds the agent
                // image and the persons count.
                if (_ePeriodMode == EZCommon.ePeriod_t.ep_week ||
                   _ePeriodMode == EZCommon.ePeriod_t.ep_bi_week)
                {
                    // An iOrderId of zero or below gives no order to draw, so in these views the
                    // cell is left exactly as it came in.
                    if (Cell.RoomDay.iOrderId > 0)
                    {
                        // Alignment is appended first with no leading semicolon, and each later
                        // segment starts with one. A Hebrew session with a paid day and no coupon,
                        // for example, ends up with
                        // text-align:right;overflow:hidden;text-decoration:underline; appended.
                        Cell.SecondDivStyle += _Token.eLang == EZCommon.eLang_t.l_hebrew ? "text-align:right" : "text-align:left";

                        // The double-height cascade and the single-height one below test the same
                        // conditions in the same order, but read payment from different fields.
                        // This one reads Cell.RoomDay.bPaid and the other reads
                        // Cell.RoomDay.MoreData.bPaid. A few style strings also differ, so an edit
                        // to one should be checked against the other.
                        if (RoomBoard_CellDblHeight)
                        {
                            // Rules run from most to least specific. Each rule that matches jumps
                            // to esecondDiv1, so only one style segment is appended per call.
                            if (Cell.RoomDay.MoreData.iOTH_HU == 2 && Cell.RoomDay.bPaid == true)
                            {
                                // This coupon test passes when there is no coupon or the coupon
                                // has been received. With bCoupon true and bCouponRecieved false
                                // it fails, and the day drops to the later, unpaid-style rules
                                // even though it is marked paid.
                                if (!Cell.RoomDay.MoreData.bCoupon || (Cell.RoomDay.MoreData.bCoupon && Cell.RoomDay.MoreData.bCouponRecieved))
                                {
                                    // Trace: iOTH_HU 2, paid, no coupon and iRoomStatus 9 stops
                                    // here, giving underline plus line-through in white on yellow.
                                    // The same day with iRoomStatus 5 skips this rule and matches
                                    // the next one, giving underline on yellow.
                                    if (Cell.RoomDay.MoreData.iRoomStatus == 9)
                                    {
                                        Cell.SecondDivStyle += ";overflow:hidden;text-decoration:underline line-through;color:white;background-color:yellow";
                                        goto esecondDiv1;
                                    }
                                }
                            }
                            // Reached only when the status-9 rule above did not fire. It covers
                            // paid, coupon-settled iOTH_HU 2 days with any other status.
                            if (Cell.RoomDay.MoreData.iOTH_HU == 2 && Cell.RoomDay.bPaid == true)
                            {
                                if (!Cell.RoomDay.MoreData.bCoupon || (Cell.RoomDay.MoreData.bCoupon && Cell.RoomDay.MoreData.bCouponRecieved))
                                {
                                    Cell.SecondDivStyle += ";overflow:hidden;text-decoration:underline;background-color:yellow";
                                    goto esecondDiv1;
                                }
                            }
                            // iOTH_HU 2 days reaching this point are unpaid or have an unreceived
                            // coupon. Status 9 still strikes them through on yellow, and no goto
                            // is needed because the else branch is skipped.
                            if (Cell.RoomDay.MoreData.iOTH_HU == 2 && Cell.RoomDay.MoreData.iRoomStatus == 9)
                                Cell.SecondDivStyle += ";overflow:hidden;text-decoration:line-through;background-color:yellow";
                            else
                            {
                                // For the other iOTH_HU values, a paid, coupon-settled day is
                                // underlined, and line-through is added when iRoomStatus is 9.
                                if (Cell.RoomDay.bPaid == true)
                                {
                                    if (!Cell.RoomDay.MoreData.bCoupon || (Cell.RoomDay.MoreData.bCoupon && Cell.RoomDay.MoreData.bCouponRecieved))
                                    {
                                        if (Cell.RoomDay.MoreData.iRoomStatus == 9)
                                        {
                                            // EchResGetColor picks between two status-9 strings
                                            // that differ only in their colour property.
                                            if (EchResGetColor)
                                                Cell.SecondDivStyle += ";overflow:hidden;text-decoration:underline line-through;color000:white";
                                            else
                                                Cell.SecondDivStyle += ";overflow:hidden;text-decoration:underline line-through;color:white";
                                            goto esecondDiv1;
                                        }
                                    }
                                }
                                // Paid and coupon-settled with any status but 9: underline only,
                                // then jump past the unpaid rules.
                                if (Cell.RoomDay.bPaid == true)
                                {
                                    if (!Cell.RoomDay.MoreData.bCoupon || (Cell.RoomDay.MoreData.bCoupon && Cell.RoomDay.MoreData.bCouponRecieved))
                                    {
                                        Cell.SecondDivStyle += ";overflow:hidden;text-decoration:underline;";
                                        goto esecondDiv1;
                                    }
                                }

                                // Unpaid or unsettled-coupon days: status 9 gives line-through,
                                // iOTH_HU 2 gets a yellow border and background, and anything else
                                // gets only overflow:hidden. An iOTH_HU 2 day with status 9 never
                                // reaches here, because the test above already handled it.
                                if (Cell.RoomDay.MoreData.iRoomStatus == 9)
                                {
                                    if (EchResGetColor)
                                        Cell.SecondDivStyle += ";overflow:hidden;text-decoration:line-through;color000:white";
                                    else
                                        Cell.SecondDivStyle += ";overflow:hidden;text-decoration:line-through;color:white";
                                }
                                else if (Cell.RoomDay.MoreData.iOTH_HU == 2)
                                {
                                    // Reached only by iOTH_HU 2 days that are neither settled-paid
                                    // nor status 9.
                                    Cell.SecondDivStyle += ";overflow:hidden;border:3px solid yellow;background-color:yellow";
                                }
                                else Cell.SecondDivStyle += ";overflow:hidden";
                            }
                        }
                        else
                        {
                            // Single-height cascade. It keeps the same rule order as the
                            // double-height one, ends at esecondDiv2 and takes payment from
                            // MoreData.bPaid.
                            if (Cell.RoomDay.MoreData.iOTH_HU == 2 && Cell.RoomDay.MoreData.bPaid == true)
                            {
                                if (!Cell.RoomDay.MoreData.bCoupon || (Cell.RoomDay.MoreData.bCoupon && Cell.RoomDay.MoreData.bCouponRecieved))
                                {
                                    if (Cell.RoomDay.MoreData.iRoomStatus == 9)
                                    {
                                        Cell.SecondDivStyle += ";overflow:hidden;text-decoration:underline line-through;color:white;background-color:yellow";
                                        goto esecondDiv2;
                                    }
                                }
                            }
                            // Like the double-height rule: paid, coupon-settled iOTH_HU 2 days
                            // with a status other than 9 are underlined on yellow.
                            if (Cell.RoomDay.MoreData.iOTH_HU == 2 && Cell.RoomDay.MoreData.bPaid == true)
                            {
                                if (!Cell.RoomDay.MoreData.bCoupon || (Cell.RoomDay.MoreData.bCoupon && Cell.RoomDay.MoreData.bCouponRecieved))
                                {
                                    Cell.SecondDivStyle += ";overflow:hidden;text-decoration:underline;background-color: yellow";
                                    goto esecondDiv2;
                                }
                            }
                            // Unpaid iOTH_HU 2 days with status 9 get line-through on yellow here.
                            // Every other day goes to the else branch.
                            if (Cell.RoomDay.MoreData.iOTH_HU == 2 && Cell.RoomDay.MoreData.iRoomStatus == 9)
                                Cell.SecondDivStyle += ";overflow:hidden;text-decoration:line-through;background-color:yellow";
                            else
                            {
                                // Paid and coupon-settled days of other iOTH_HU values: status 9
                                // adds line-through to the underline, and EchResGetColor again
                                // picks the colour variant.
                                if (Cell.RoomDay.MoreData.bPaid == true)
                                {
                                    if (!Cell.RoomDay.MoreData.bCoupon || (Cell.RoomDay.MoreData.bCoupon && Cell.RoomDay.MoreData.bCouponRecieved))
                                    {
                                        if (Cell.RoomDay.MoreData.iRoomStatus == 9)
                                        {
                                            if (EchResGetColor)
                                                Cell.SecondDivStyle += ";overflow:hidden;text-decoration:underline line-through;color000:white";
                                            else
                                                Cell.SecondDivStyle += ";overflow:hidden;text-decoration:underline line-through;color:white";
                                            goto esecondDiv2;
                                        }
                                    }
                                }
                                if (Cell.RoomDay.MoreData.bPaid == true)
                                {
                                    if (!Cell.RoomDay.MoreData.bCoupon || (Cell.RoomDay.MoreData.bCoupon && Cell.RoomDay.MoreData.bCouponRecieved))
                                    {
                                        Cell.SecondDivStyle += ";overflow:hidden;text-decoration:underline;";
                                        goto esecondDiv2;
                                    }
                                }

                                // Unlike the double-height cascade, iOTH_HU 1 is tested first
                                // here. An unpaid iOTH_HU 1 day is therefore underlined even when
                                // iRoomStatus is 9. The last fallback appends color:none instead
                                // of plain overflow:hidden.
                                if (Cell.RoomDay.MoreData.iOTH_HU == 1)
                                    Cell.SecondDivStyle += ";overflow:hidden;text-decoration:underline;";
                                else if (Cell.RoomDay.MoreData.iRoomStatus == 9)
                                {
                                    // With EchResGetColor set, the status-9 line-through carries
                                    // no colour property; without it the text is white.
                                    if (EchResGetColor)
                                        Cell.SecondDivStyle += ";overflow:hidden;text-decoration:line-through;";
                                    else
                                        Cell.SecondDivStyle += ";overflow:hidden;text-decoration:line-through;color:white";
                                }
                                else if (Cell.RoomDay.MoreData.iOTH_HU == 2)
                                {
                                    Cell.SecondDivStyle += ";overflow:hidden;border:3px solid yellow;background-color: yellow";
                                }
                                else
                                    Cell.SecondDivStyle += ";overflow:hidden;color:none";
                            }
                        }
                    // Both labels mark the same point, the end of the two style cascades.
                    // Everything after this runs for each booked day in these views, whatever
                    // style was chosen. Each marker below is added to SecondDiv only when
                    // OnOff(true) returns true, and the blocks run in a fixed order.
                    esecondDiv1:
                    esecondDiv2:

                        if (Cell.RoomDay.MoreData.iAgentId > 0)
                        {
                            // Src is set after this if, so the agent image source is updated even
                            // when OnOff(true) returns false. Title is set only when it returns
                            // true.
                            if (Cell.AgentImg.OnOff(true))
                            {
                                Cell.SecondDiv.Add(Cell.AgentImg.Img);
                                Cell.AgentImg.Title = _Token.Dictionary.Translate("Agent");
                            }

                            // Ids in this fixed list get an image named after the id; for example,
                            // 242 gives Agents/channels_242.png. Any other positive id uses
                            // Agents/channels_0.png.
                            if (Cell.RoomDay.MoreData.iAgentId == 180 || Cell.RoomDay.MoreData.iAgentId == 210
                                || Cell.RoomDay.MoreData.iAgentId == 233 || Cell.RoomDay.MoreData.iAgentId == 234
                                || Cell.RoomDay.MoreData.iAgentId == 242 || Cell.RoomDay.MoreData.iAgentId == 244
                                || Cell.RoomDay.MoreData.iAgentId == 251 || Cell.RoomDay.MoreData.iAgentId == 252
                                || Cell.RoomDay.MoreData.iAgentId == 191)
                                Cell.AgentImg.Src = ToImageSrc(String.Format("Agents/channels_{0}.png", Cell.RoomDay.MoreData.iAgentId));
                            else
                                Cell.AgentImg.Src = ToImageSrc("Agents/channels_0.png");
                        }
                        else Cell.AgentImg.OnOff(false);

                        // The check-in mark appears only on the cell whose Date equals the stay's
                        // dtStart. Src and Title are set only when OnOff(true) returns true.
                        if (Cell.Date == Cell.RoomDay.dtStart)
                        {
                            if (Cell.CheckinImg.OnOff(true))
                            {
                                Cell.SecondDiv.Add(Cell.CheckinImg.Img);
                                Cell.CheckinImg.Src = ToImageSrc("Lorrelio/TinyMarks_CheckIn2.png");
                                Cell.CheckinImg.Title = _Token.Dictionary.Translate("checkin");
                            }
                        }
                        else Cell.CheckinImg.OnOff(false);

                        // An iRoomId of 0 shows the not-selected mark.
                        if (Cell.RoomDay.MoreData.iRoomId == 0)
                        {
                            if (Cell.NotSelectedImg.OnOff(true))
                            {
                                Cell.SecondDiv.Add(Cell.NotSelectedImg.Img);
                                Cell.NotSelectedImg.Src = ToImageSrc("Lorrelio/TinyMark_NotBlocked.png");
                                Cell.NotSelectedImg.Title = _Token.Dictionary.Translate("RoomNotChosen");
                            }
                        }
                        else Cell.NotSelectedImg.OnOff(false);

                        // One image covers two cases: a late check-out on the end date and an
                        // early check-in on the start date. Both use the same file, and only the
                        // title tells them apart.
                        if ((Cell.RoomDay.dtEnd == Cell.Date && Cell.LateCheckOut) || (Cell.RoomDay.dtStart == Cell.Date && Cell.EarlyCheckIn))
                        {
                            if (Cell.LongStayImg.OnOff(true))
                            {
                                Cell.SecondDiv.Add(Cell.LongStayImg.Img);
                                Cell.LongStayImg.Src = ToImageSrc("Lorrelio/TinyMark_EarlyCheckIn.png");
                            }

                            // Title choice: both flags set on a date that is both start and end
                            // gives the joined text. LateCheckOut on the end date alone gives
                            // LateCheckOut. Any other way in, such as EarlyCheckIn on the start
                            // date, gives EarlyCheckIn.
                            if (Cell.LateCheckOut && Cell.EarlyCheckIn && Cell.RoomDay.dtEnd == Cell.Date && Cell.RoomDay.dtStart == Cell.Date)
                            {
                                Cell.LongStayImg.Title = String.Format("{0} + {1}",
                                                                       _Token.Dictionary.Translate("LateCheckOut"),
                                                                       _Token.Dictionary.Translate("EarlyCheckIn"));
                            }
                            else if (Cell.LateCheckOut && Cell.RoomDay.dtEnd == Cell.Date)
                            {
                                Cell.LongStayImg.Title = _Token.Dictionary.Translate("LateCheckOut");
                            }
                            else Cell.LongStayImg.Title = _Token.Dictionary.Translate("EarlyCheckIn");
                        }
                        else Cell.LongStayImg.OnOff(false);

                        // Mirrors the block above for the opposite cases: early check-out on the
                        // end date or late check-in on the start date. It reuses the same image
                        // file.
                        if ((Cell.RoomDay.dtEnd == Cell.Date && Cell.EarlyCheckOut) || (Cell.RoomDay.dtStart == Cell.Date && Cell.LateCheckIn))
                        {
                            if (Cell.ShortStayImg.OnOff(true))
                            {
                                Cell.SecondDiv.Add(Cell.ShortStayImg.Img);
                                Cell.ShortStayImg.Src = ToImageSrc("Lorrelio/TinyMark_EarlyCheckIn.png");
                            }

                            // The title depends only on the EarlyCheckOut flag, not on which date
                            // matched. With EarlyCheckOut set the title says EarlyCheckOut even
                            // when the match came from LateCheckIn on the start date.
                            if (Cell.EarlyCheckOut)
                                Cell.ShortStayImg.Title = _Token.Dictionary.Translate("EarlyCheckOut");
                            else Cell.ShortStayImg.Title = _Token.Dictionary.Translate("LateCheckIn");
                        }
                        else Cell.ShortStayImg.OnOff(false);


                        // A room block on the order shows the lock mark, with a title joined from
                        // two translated words.
                        if (Cell.RoomDay.MoreData.bRoomBlock)
                        {
                            if (Cell.RoomBlockImg.OnOff(true))
                            {
                                Cell.SecondDiv.Add(Cell.RoomBlockImg.Img);
                                Cell.RoomBlockImg.Src = ToImageSrc("Lorrelio/TinyMarks_RoomBlock.png");
                                Cell.RoomBlockImg.Title = String.Format("{0} {1}", _Token.Dictionary.Translate("room"), _Token.Dictionary.Translate("locked"));
                            }
                        }
                        else Cell.RoomBlockImg.OnOff(false);

                        // An internet reservation shows the internet mark, with a title made of
                        // two translated words joined by a dash.
                        if (Cell.RoomDay.MoreData.bInternetRes)
                        {
                            if (Cell.NetImg.OnOff(true))
                            {
                                Cell.SecondDiv.Add(Cell.NetImg.Img);
                                Cell.NetImg.Src = ToImageSrc("Lorrelio/TinyMarks_Internet.png");
                                Cell.NetImg.Title = String.Format("{0} - {1}", _Token.Dictionary.Translate("Internet"), _Token.Dictionary.Translate("NewReservation"));
                            }
                        }
                        else Cell.NetImg.OnOff(false);

                        // iFlag is read as bits through integer division: (iFlag / 2) % 2 tests
                        // the value-2 bit and (iFlag / 4) % 2 the value-4 bit. The value-2 bit
                        // wins, so iFlag 6 shows not-confirmed and hides confirmed. iFlag 4 gives
                        // 4/2 = 2 and 2 % 2 = 0, then 4/4 = 1 and 1 % 2 = 1, so it shows
                        // confirmed. A negative iFlag gives 0 or -1 here and shows neither mark.
                        if ((Cell.RoomDay.MoreData.iFlag / 2) % 2 == 1)
                        {
                            if (Cell.NotConfirmedImg.OnOff(true))
                            {
                                Cell.SecondDiv.Add(Cell.NotConfirmedImg.Img);
                                Cell.NotConfirmedImg.Src = ToImageSrc("Lorrelio/TinyMark_V_Orange.png");
                                Cell.NotConfirmedImg.Title = String.Format("{0} - {1} {2}", _Token.Dictionary.Translate("guest"), _Token.Dictionary.Translate("not"), _Token.Dictionary.Translate("confirmed"));
                            }
                        }
                        else
                        {
                            Cell.NotConfirmedImg.OnOff(false);
                            // The confirmed mark is tested only after not-confirmed has been
                            // switched off, so the two never show together.
                            if ((Cell.RoomDay.MoreData.iFlag / 4) % 2 == 1)
                            {
                                if (Cell.ConfirmedImg.OnOff(true))
                                {
                                    Cell.SecondDiv.Add(Cell.ConfirmedImg.Img);
                                    Cell.ConfirmedImg.Src = ToImageSrc("Lorrelio/TinyMark_V_Green.png");
                                    Cell.ConfirmedImg.Title = String.Format("{0} - {1}", _Token.Dictionary.Translate("guest"), _Token.Dictionary.Translate("confirmed"));
                                }
                            }
                            else Cell.ConfirmedImg.OnOff(false);
                        }

                        // The status symbol appears only with EchResGetColor. bAdd keeps OnOff's
                        // result so the label is added to SecondDiv once, after the switch.
                        if (EchResGetColor)
                        {
                            bool bAdd = false;
                            // iRoomStatus 5, 8, 101, 102 and 103 map to +, *, %, !! and ~. Any
                            // other value, 9 included, switches the label off and leaves bAdd
                            // false.
                            switch (Cell.RoomDay.MoreData.iRoomStatus)
                            {
                                case 05:
                                    bAdd = Cell.StatLbl.OnOff(true);
                                    Cell.StatLbl.Txt = "+";
                                    break;
                                case 08:
                                    bAdd = Cell.StatLbl.OnOff(true);
                                    Cell.StatLbl.Txt = "*";
                                    break;
                                case 101:
                                    bAdd = Cell.StatLbl.OnOff(true);
                                    Cell.StatLbl.Txt = "%";
                                    break;
                                case 102:
                                    bAdd = Cell.StatLbl.OnOff(true);
                                    Cell.StatLbl.Txt = "!!";
                                    break;
                                case 103:
                                    bAdd = Cell.StatLbl.OnOff(true);
                                    Cell.StatLbl.Txt = "~";
                                    break;
                                default:
                                    Cell.StatLbl.OnOff(false);
                                    break;
                            }

                            // The text is assigned before this add, so the label already holds its
                            // symbol when it is placed.
                            if (bAdd) Cell.SecondDiv.Add(Cell.StatLbl.Lbl);
                        }
                        else Cell.StatLbl.OnOff(false);

                        // Any coupon on the order shows #, whether or not it was received. Receipt
                        // affects only the style cascades above.
                        if (Cell.RoomDay.MoreData.bCoupon)
                        {
                            if (Cell.HashLbl.OnOff(true))
                            {
                                Cell.HashLbl.Txt = "#";
                                Cell.SecondDiv.Add(Cell.HashLbl.Lbl);
                            }
                        }
                        else Cell.HashLbl.OnOff(false);

                        // Board-base image, shown only with ShowRoomBoard.
                        if (ShowRoomBoard)
                        {
                            bool bAdd = false;
                            // Codes 3, 11 and 15 each have their own image and title, and 20 to 22
                            // share a generic one. Any other code switches the image off and
                            // leaves bAdd false, so nothing is added.
                            switch (Cell.RoomDay.MoreData.iBoardBase)
                            {
                                case 3:
                                    bAdd = Cell.BoardImg.OnOff(true);
                                    Cell.BoardImg.Src = ToImageSrc("Lorrelio/TinyMarks_BB.png");
                                    Cell.BoardImg.Title = _Token.Dictionary.Translate("BB");
                                    break;
                                case 11:
                                    bAdd = Cell.BoardImg.OnOff(true);
                                    Cell.BoardImg.Src = ToImageSrc("Lorrelio/TinyMarks_HB.png");
                                    Cell.BoardImg.Title = _Token.Dictionary.Translate("HB");
                                    break;
                                case 15:
                                    bAdd = Cell.BoardImg.OnOff(true);
                                    Cell.BoardImg.Src = ToImageSrc("Lorrelio/TinyMarks_FB.png");
                                    Cell.BoardImg.Title = _Token.Dictionary.Translate("FB");
                                    break;
                                case 20:
                                case 21:
                                case 22:
                                    bAdd = Cell.BoardImg.OnOff(true);
                                    Cell.BoardImg.Src = ToImageSrc("Lorrelio/TinyMarks_Board_0.png");
                                    Cell.BoardImg.Title = _Token.Dictionary.Translate("BoardBase");
                                    break;
                                default:
                                    Cell.BoardImg.OnOff(false);
                                    break;
                            }
                            if (bAdd) Cell.SecondDiv.Add(Cell.BoardImg.Img);
                        }
                        else Cell.BoardImg.OnOff(false);

                        // The persons text is set even when OnOff(true) returns false, so a span
                        // that is already on still gets the new count.
                        if (ShowPersonsCount)
                        {
                            if (Cell.PeopleSpn.OnOff(true)) Cell.SecondDiv.Add(Cell.PeopleSpn.Spn);

                            // The count starts with adults; children and infants follow, each with
                            // a leading plus.
                            Cell.PeopleSpn.Txt = String.Format("{0}", Cell.RoomDay.MoreData.iAdults);
                            if (Cell.RoomDay.MoreData.iChilds > 0)
                            {
                                Cell.PeopleSpn.Txt += String.Format("+{0}", Cell.RoomDay.MoreData.iChilds);
                            }

                            // A zero child count is written as +0 only when infants follow. For
                            // example, 2,0,0 gives 2; 2,1,0 gives 2+1; 2,0,1 gives 2+0+1; and
                            // 2,1,1 gives 2+1+1.
                            if (Cell.RoomDay.MoreData.iInfants > 0)
                            {
                                if (Cell.RoomDay.MoreData.iChilds > 0)
                                {
                                    Cell.PeopleSpn.Txt += String.Format("+{0}", Cell.RoomDay.MoreData.iInfants);
                                }
                                else Cell.PeopleSpn.Txt += String.Format("+0+{0}", Cell.RoomDay.MoreData.iInfants);
                            }
                        }
                        else Cell.PeopleSpn.OnOff(false);
                        // iOTH_HU 1 and 2 get their translated long labels followed by " - ",
                        // placed ahead of the client name label added next. Other values switch
                        // the label off.
                        if (Cell.RoomDay.MoreData.iOTH_HU == 1)
                        {
                            if (Cell.OthLbl.OnOff(true)) Cell.SecondDiv.Add(Cell.OthLbl.Lbl);
                            Cell.OthLbl.Txt = _Token.Dictionary.Translate("OTH-Long") + " - ";
                        }
                        else if (Cell.RoomDay.MoreData.iOTH_HU == 2)
                        {
                            if (Cell.OthLbl.OnOff(true)) Cell.SecondDiv.Add(Cell.OthLbl.Lbl);
                            Cell.OthLbl.Txt = _Token.Dictionary.Translate("HU-Long") + " - ";
                        }
                        else Cell.OthLbl.OnOff(false);

                        // The client name label is switched on for each booked day in these views.
                        // Its text is set even when OnOff(true) returns false.
                        if (Cell.ClientNameLbl.OnOff(true)) Cell.SecondDiv.Add(Cell.ClientNameLbl.Lbl);
                        Cell.ClientNameLbl.Txt = Cell.RoomDay.sClientName;
                    }
                }
                else if (_ePeriodMode == EZCommon.ePeriod_t.ep_breakdown && Cell.RoomDay.iOrderId > 0)
                {
                    // Breakdown view with a positive iOrderId. Several of its marker blocks, from
                    // LongStayImg on, set Src, Title or Txt outside the OnOff test. There is no
                    // agent image or persons count, and the status symbol comes before the other
                    // markers.
                    Cell.SecondDivStyle += _Token.eLang == EZCommon.eLang_t.l_hebrew ? "text-align:right" : "text-align:left";

                    // The branch order is flipped: the single-height cascade comes first here.
                    // Both cascades read MoreData.bPaid and end at esecondDiv3. Unlike the week
                    // path, the paid status-9 case without iOTH_HU 2 sets no text colour, and
                    // EchResGetColor plays no part in the styles.
                    if (!RoomBoard_CellDblHeight)
                    {
                        if (Cell.RoomDay.MoreData.iOTH_HU == 2 && Cell.RoomDay.MoreData.bPaid == true)
                        {
                            if (!Cell.RoomDay.MoreData.bCoupon || (Cell.RoomDay.MoreData.bCoupon && Cell.RoomDay.MoreData.bCouponRecieved))
                            {
                                if (Cell.RoomDay.MoreData.iRoomStatus == 9)
                                {
                                    Cell.SecondDivStyle += ";overflow:hidden;text-decoration:underline line-through;color:white;background-color:yellow";
                                    goto esecondDiv3;
                                }
                            }
                        }
                        if (Cell.RoomDay.MoreData.iOTH_HU == 2 && Cell.RoomDay.MoreData.bPaid == true)
                        {
                            if (!Cell.RoomDay.MoreData.bCoupon || (Cell.RoomDay.MoreData.bCoupon && Cell.RoomDay.MoreData.bCouponRecieved))
                            {
                                Cell.SecondDivStyle += ";overflow:hidden;text-decoration:underline;background-color:yellow";
                                goto esecondDiv3;
                            }
                        }
                        if (Cell.RoomDay.MoreData.iOTH_HU == 2 && Cell.RoomDay.MoreData.iRoomStatus == 9)
                            Cell.SecondDivStyle += ";overflow:hidden;text-decoration:line-through;background-color: yellow";
                        else
                        {
                            // Paid, coupon-settled days of other iOTH_HU values are underlined,
                            // with line-through added for status 9.
                            if (Cell.RoomDay.MoreData.bPaid == true)
                            {
                                if (!Cell.RoomDay.MoreData.bCoupon || (Cell.RoomDay.MoreData.bCoupon && Cell.RoomDay.MoreData.bCouponRecieved))
                                {
                                    if (Cell.RoomDay.MoreData.iRoomStatus == 9)
                                    {
                                        Cell.SecondDivStyle += ";overflow:hidden;text-decoration:underline line-through;";
                                        goto esecondDiv3;
                                    }
                                }
                            }
                            if (Cell.RoomDay.MoreData.bPaid == true)
                            {
                                if (!Cell.RoomDay.MoreData.bCoupon || (Cell.RoomDay.MoreData.bCoupon && Cell.RoomDay.MoreData.bCouponRecieved))
                                {
                                    Cell.SecondDivStyle += ";overflow:hidden;text-decoration:underline;";
                                    goto esecondDiv3;
                                }
                            }

                            // Unpaid or unsettled days: status 9 gives line-through, iOTH_HU 2 a
                            // yellow border and background, and anything else overflow:hidden.
                            if (Cell.RoomDay.MoreData.iRoomStatus == 9)
                                Cell.SecondDivStyle += ";overflow:hidden;text-decoration:line-through;";
                            else if (Cell.RoomDay.MoreData.iOTH_HU == 2)
                            {
                                Cell.SecondDivStyle += ";overflow:hidden;border:3px solid yellow;background-color: yellow";
                            }
                            else
                                Cell.SecondDivStyle += ";overflow:hidden";
                        }
                    }
                    else
                    {
                        // Double-height cascade for breakdown. Its strings match the block above
                        // except for whitespace in some yellow background values.
                        if (Cell.RoomDay.MoreData.iOTH_HU == 2 && Cell.RoomDay.MoreData.bPaid == true)
                        {
                            if (!Cell.RoomDay.MoreData.bCoupon || (Cell.RoomDay.MoreData.bCoupon && Cell.RoomDay.MoreData.bCouponRecieved))
                            {
                                if (Cell.RoomDay.MoreData.iRoomStatus == 9)
                                {
                                    Cell.SecondDivStyle += ";overflow:hidden;text-decoration:underline line-through;color:white;background-color:yellow";
                                    goto esecondDiv3;
                                }
                            }
                        }
                        if (Cell.RoomDay.MoreData.iOTH_HU == 2 && Cell.RoomDay.MoreData.bPaid == true)
                        {
                            if (!Cell.RoomDay.MoreData.bCoupon || (Cell.RoomDay.MoreData.bCoupon && Cell.RoomDay.MoreData.bCouponRecieved))
                            {
                                Cell.SecondDivStyle += ";overflow:hidden;text-decoration:underline;background-color:yellow";
                                goto esecondDiv3;
                            }
                        }
                        if (Cell.RoomDay.MoreData.iOTH_HU == 2 && Cell.RoomDay.MoreData.iRoomStatus == 9)
                            Cell.SecondDivStyle += ";overflow:hidden;text-decoration:line-through;background-color:yellow";
                        else
                        {
                            if (Cell.RoomDay.MoreData.bPaid == true)
                            {
                                if (!Cell.RoomDay.MoreData.bCoupon || (Cell.RoomDay.MoreData.bCoupon && Cell.RoomDay.MoreData.bCouponRecieved))
                                {
                                    if (Cell.RoomDay.MoreData.iRoomStatus == 9)
                                    {
                                        Cell.SecondDivStyle += ";overflow:hidden;text-decoration:underline line-through;";
                                        goto esecondDiv3;
                                    }
                                }
                            }
                            if (Cell.RoomDay.MoreData.bPaid == true)
                            {
                                if (!Cell.RoomDay.MoreData.bCoupon || (Cell.RoomDay.MoreData.bCoupon && Cell.RoomDay.MoreData.bCouponRecieved))
                                {
                                    Cell.SecondDivStyle += ";overflow:hidden;text-decoration:underline;";
                                    goto esecondDiv3;
                                }
                            }

                            if (Cell.RoomDay.MoreData.iRoomStatus == 9)
                                Cell.SecondDivStyle += ";overflow:hidden;text-decoration:line-through;";
                            else if (Cell.RoomDay.MoreData.iOTH_HU == 2)
                            {
                                Cell.SecondDivStyle += ";overflow:hidden;border:3px solid yellow;background-color:yellow";
                            }
                            else
                                Cell.SecondDivStyle += ";overflow:hidden";
                        }
                    }
                // Client names equal to the fixed strings 90000 and 92000 get only the OTH-Long or
                // HU-Long label, with no dash, and skip every other marker. Markers that are
                // already on are not switched off on this branch.
                esecondDiv3:
                    if (Cell.RoomDay.sClientName == "90000")
                    {
                        if (Cell.OthLbl.OnOff(true)) Cell.SecondDiv.Add(Cell.OthLbl.Lbl);
                        Cell.OthLbl.Txt = _Token.Dictionary.Translate("OTH-Long");
                    }
                    else if (Cell.RoomDay.sClientName == "92000")
                    {
                        if (Cell.OthLbl.OnOff(true)) Cell.SecondDiv.Add(Cell.OthLbl.Lbl);
                        Cell.OthLbl.Txt = _Token.Dictionary.Translate("HU-Long");
                    }
                    else
                    {
                        // Same status-symbol mapping as the week path: codes 5, 8, 101, 102 and
                        // 103 to +, *, %, !! and ~.
                        if (EchResGetColor)
                        {
                            bool bAdd = false;
                            switch (Cell.RoomDay.MoreData.iRoomStatus)
                            {
                                case 05:
                                    bAdd = Cell.StatLbl.OnOff(true);
                                    Cell.StatLbl.Txt = "+";
                                    break;
                                case 08:
                                    bAdd = Cell.StatLbl.OnOff(true);
                                    Cell.StatLbl.Txt = "*";
                                    break;
                                case 101:
                                    bAdd = Cell.StatLbl.OnOff(true);
                                    Cell.StatLbl.Txt = "%";
                                    break;
                                case 102:
                                    bAdd = Cell.StatLbl.OnOff(true);
                                    Cell.StatLbl.Txt = "!!";
                                    break;
                                case 103:
                                    bAdd = Cell.StatLbl.OnOff(true);
                                    Cell.StatLbl.Txt = "~";
                                    break;
                                default:
                                    Cell.StatLbl.OnOff(false);
                                    break;
                            }
                            if (bAdd) Cell.SecondDiv.Add(Cell.StatLbl.Lbl);
                        }
                        else Cell.StatLbl.OnOff(false);
                        // From here the markers follow the week path's order from check-in to
                        // board base, with the same conditions and images.
                        if (Cell.RoomDay.dtStart == Cell.Date)
                        {
                            if (Cell.CheckinImg.OnOff(true))
                            {
                                Cell.SecondDiv.Add(Cell.CheckinImg.Img);
                                Cell.CheckinImg.Src = ToImageSrc("Lorrelio/TinyMarks_CheckIn2.png");
                                Cell.CheckinImg.Title = _Token.Dictionary.Translate("checkin");
                            }
                        }
                        else Cell.CheckinImg.OnOff(false);

                        if (Cell.RoomDay.MoreData.iRoomId == 0)
                        {
                            if (Cell.NotSelectedImg.OnOff(true))
                            {
                                Cell.SecondDiv.Add(Cell.NotSelectedImg.Img);
                                Cell.NotSelectedImg.Src = ToImageSrc("Lorrelio/TinyMark_NotBlocked.png");
                                Cell.NotSelectedImg.Title = _Token.Dictionary.Translate("RoomNotChosen");
                            }
                        }
                        else Cell.NotSelectedImg.OnOff(false);

                        if ((Cell.RoomDay.dtEnd == Cell.Date && Cell.LateCheckOut) || (Cell.RoomDay.dtStart == Cell.Date && Cell.EarlyCheckIn))
                        {
                            // LongStayImg's Src and Title are set outside the OnOff test, unlike
                            // the week path. An image that stays on therefore still gets the title
                            // for the current case.
                            if (Cell.LongStayImg.OnOff(true)) Cell.SecondDiv.Add(Cell.LongStayImg.Img);
                            Cell.LongStayImg.Src = ToImageSrc("Lorrelio/TinyMark_EarlyCheckIn.png");
                            if (Cell.LateCheckOut && Cell.EarlyCheckIn && Cell.RoomDay.dtEnd == Cell.Date && Cell.RoomDay.dtStart == Cell.Date)
                            {
                                Cell.LongStayImg.Title = String.Format("{0} + {1}", _Token.Dictionary.Translate("LateCheckOut"),
                                                                                  _Token.Dictionary.Translate("EarlyCheckIn"));
                            }
                            else if (Cell.LateCheckOut && Cell.RoomDay.dtEnd == Cell.Date)
                            {
                                Cell.LongStayImg.Title = _Token.Dictionary.Translate("LateCheckOut");
                            }
                            else Cell.LongStayImg.Title = _Token.Dictionary.Translate("EarlyCheckIn");
                        }
                        else Cell.LongStayImg.OnOff(false);

                        if ((Cell.RoomDay.dtEnd == Cell.Date && Cell.EarlyCheckOut) || (Cell.RoomDay.dtStart == Cell.Date && Cell.LateCheckIn))
                        {
                            if (Cell.ShortStayImg.OnOff(true)) Cell.SecondDiv.Add(Cell.ShortStayImg.Img);
                            Cell.ShortStayImg.Src = ToImageSrc("Lorrelio/TinyMark_EarlyCheckIn.png");
                            if (Cell.EarlyCheckOut)
                                Cell.ShortStayImg.Title = _Token.Dictionary.Translate("EarlyCheckOut");
                            else Cell.ShortStayImg.Title = _Token.Dictionary.Translate("LateCheckIn");
                        }
                        else Cell.ShortStayImg.OnOff(false);

                        if (Cell.RoomDay.MoreData.bRoomBlock)
                        {
                            if (Cell.RoomBlockImg.OnOff(true)) Cell.SecondDiv.Add(Cell.RoomBlockImg.Img);
                            Cell.RoomBlockImg.Src = ToImageSrc("Lorrelio/TinyMarks_RoomBlock.png");
                            Cell.RoomBlockImg.Title = String.Format("{0} {1}", _Token.Dictionary.Translate("room"), _Token.Dictionary.Translate("locked"));
                        }
                        else Cell.RoomBlockImg.OnOff(false);

                        if (Cell.RoomDay.MoreData.bInternetRes)
                        {
                            if (Cell.NetImg.OnOff(true)) Cell.SecondDiv.Add(Cell.NetImg.Img);
                            Cell.NetImg.Src = ToImageSrc("Lorrelio/TinyMarks_Internet.png");
                            Cell.NetImg.Title = String.Format("{0} - {1}", _Token.Dictionary.Translate("Internet"), _Token.Dictionary.Translate("NewReservation"));
                        }
                        else Cell.NetImg.OnOff(false);

                        // Same bit reading of iFlag as the week path: the value-2 bit shows
                        // not-confirmed, otherwise the value-4 bit shows confirmed.
                        if ((Cell.RoomDay.MoreData.iFlag / 2) % 2 == 1)
                        {
                            if (Cell.NotConfirmedImg.OnOff(true)) Cell.SecondDiv.Add(Cell.NotConfirmedImg.Img);

                            Cell.NotConfirmedImg.Src = ToImageSrc("Lorrelio/TinyMark_V_Orange.png");
                            Cell.NotConfirmedImg.Title = String.Format("{0} - {1} {2}", _Token.Dictionary.Translate("guest"), _Token.Dictionary.Translate("not"), _Token.Dictionary.Translate("confirmed"));
                        }
                        else
                        {
                            Cell.NotConfirmedImg.OnOff(false);
                            if ((Cell.RoomDay.MoreData.iFlag / 4) % 2 == 1)
                            {
                                if (Cell.ConfirmedImg.OnOff(true)) Cell.SecondDiv.Add(Cell.ConfirmedImg.Img);
                                Cell.ConfirmedImg.Src = ToImageSrc("Lorrelio/TinyMark_V_Green.png");
                                Cell.ConfirmedImg.Title = String.Format("{0} - {1}", _Token.Dictionary.Translate("guest"), _Token.Dictionary.Translate("confirmed"));
                            }
                            else Cell.ConfirmedImg.OnOff(false);
                        }

                        if (Cell.RoomDay.MoreData.bCoupon)
                        {
                            if (Cell.HashLbl.OnOff(true)) Cell.SecondDiv.Add(Cell.HashLbl.Lbl);
                            Cell.HashLbl.Txt = "#";
                        }
                        else Cell.HashLbl.OnOff(false);

                        // First board-base pass, controlled by ShowRoomBoard, with the same
                        // code-to-image mapping as the week path.
                        if (ShowRoomBoard)
                        {
                            bool bAdd = false;
                            switch (Cell.RoomDay.MoreData.iBoardBase)
                            {
                                case 3:
                                    bAdd = Cell.BoardImg.OnOff(true);
                                    Cell.BoardImg.Src = ToImageSrc("Lorrelio/TinyMarks_BB.png");
                                    Cell.BoardImg.Title = _Token.Dictionary.Translate("BB");
                                    break;
                                case 11:
                                    bAdd = Cell.BoardImg.OnOff(true);
                                    Cell.BoardImg.Src = ToImageSrc("Lorrelio/TinyMarks_HB.png");
                                    Cell.BoardImg.Title = _Token.Dictionary.Translate("HB");
                                    break;
                                case 15:
                                    bAdd = Cell.BoardImg.OnOff(true);
                                    Cell.BoardImg.Src = ToImageSrc("Lorrelio/TinyMarks_FB.png");
                                    Cell.BoardImg.Title = _Token.Dictionary.Translate("FB");
                                    break;
                                case 20:
                                case 21:
                                case 22:
                                    bAdd = Cell.BoardImg.OnOff(true);
                                    Cell.BoardImg.Src = ToImageSrc("Lorrelio/TinyMarks_Board_0.png");
                                    Cell.BoardImg.Title = _Token.Dictionary.Translate("BoardBase");
                                    break;
                                default:
                                    Cell.BoardImg.OnOff(false);
                                    break;
                            }
                            if (bAdd) Cell.SecondDiv.Add(Cell.BoardImg.Img);
                        }
                        else Cell.BoardImg.OnOff(false);

                        // The client name is added before the OthLbl here, the reverse of the week
                        // path, and the OthLbl text has no trailing dash.
                        if (Cell.ClientNameLbl.OnOff(true)) Cell.SecondDiv.Add(Cell.ClientNameLbl.Lbl);
                        Cell.ClientNameLbl.Txt = Cell.RoomDay.sClientName;

                        // iOTH_HU 1 and 2 select the OTH-Long and HU-Long labels; other values
                        // switch the label off.
                        if (Cell.RoomDay.MoreData.iOTH_HU == 1)
                        {
                            if (Cell.OthLbl.OnOff(true)) Cell.SecondDiv.Add(Cell.OthLbl.Lbl);
                            Cell.OthLbl.Txt = _Token.Dictionary.Translate("OTH-Long");
                        }
                        else if (Cell.RoomDay.MoreData.iOTH_HU == 2)
                        {
                            if (Cell.OthLbl.OnOff(true)) Cell.SecondDiv.Add(Cell.OthLbl.Lbl);
                            Cell.OthLbl.Txt = _Token.Dictionary.Translate("HU-Long");
                        }
                        else Cell.OthLbl.OnOff(false);

                        // When RoomBoard_CellDblHeight is set, the board switch runs a second time
                        // on the same BoardImg, after the OthLbl, even if ShowRoomBoard already
                        // ran it. The image is switched off only when both flags are false. With
                        // ShowRoomBoard false and the height flag true, this pass alone decides
                        // it.
                        if (RoomBoard_CellDblHeight)
                        {
                            bool bAdd = false;
                            switch (Cell.RoomDay.MoreData.iBoardBase)
                            {
                                case 3:
                                    bAdd = Cell.BoardImg.OnOff(true);
                                    Cell.BoardImg.Src = ToImageSrc("Lorrelio/TinyMarks_BB.png");
                                    Cell.BoardImg.Title = _Token.Dictionary.Translate("BB");
                                    break;
                                case 11:
                                    bAdd = Cell.BoardImg.OnOff(true);
                                    Cell.BoardImg.Src = ToImageSrc("Lorrelio/TinyMarks_HB.png");
                                    Cell.BoardImg.Title = _Token.Dictionary.Translate("HB");
                                    break;
                                case 15:
                                    bAdd = Cell.BoardImg.OnOff(true);
                                    Cell.BoardImg.Src = ToImageSrc("Lorrelio/TinyMarks_FB.png");
                                    Cell.BoardImg.Title = _Token.Dictionary.Translate("FB");
                                    break;
                                case 20:
                                case 21:
                                case 22:
                                    bAdd = Cell.BoardImg.OnOff(true);
                                    Cell.BoardImg.Src = ToImageSrc("Lorrelio/TinyMarks_Board_0.png");
                                    Cell.BoardImg.Title = _Token.Dictionary.Translate("BoardBase");
                                    break;
                                default:
                                    Cell.BoardImg.OnOff(false);
                                    break;
                            }
                            if (bAdd) Cell.SecondDiv.Add(Cell.BoardImg.Img);
                        }
                        else if (!ShowRoomBoard) Cell.BoardImg.OnOff(false);
                    }
                }
            }
            else
            {
                // A day without bVacancy has these markers switched off. SelectedImg is handled
                // only here. RoomBlockImg is not in this list, and SecondDivStyle is left
                // unchanged.
                Cell.AgentImg.OnOff(false);
                Cell.CheckinImg.OnOff(false);
                Cell.NotSelectedImg.OnOff(false);
                Cell.LongStayImg.OnOff(false);
                Cell.ShortStayImg.OnOff(false);
                Cell.SelectedImg.OnOff(false);
                Cell.NetImg.OnOff(false);
                Cell.NotConfirmedImg.OnOff(false);
                Cell.ConfirmedImg.OnOff(false);
                Cell.StatLbl.OnOff(false);
                Cell.HashLbl.OnOff(false);
                Cell.BoardImg.OnOff(false);
                Cell.PeopleSpn.OnOff(false);
                Cell.OthLbl.OnOff(false);
                Cell.ClientNameLbl.OnOff(false);
            }

            // The returned object is the same Cell that came in, now carrying any appended style
            // and updated markers.
            return Cell;
        }
        #endregion private methods
    }
}
