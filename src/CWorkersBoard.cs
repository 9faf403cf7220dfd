/*
 * Builds the XML for a one-day board that lays service workers out against fixed-length time slots
 * and places each valid order's scheduled activities into those slots. The date and working-hours
 * setters fix the day's window. sXml then rebuilds an empty grid of worker lines and cells from
 * the database, optionally opens the cells covered by each worker's schedule, fills activity cells
 * from an in-memory cache or SQL, and serializes the grid. The worker list and a parallel key list
 * are shared state that sXml rebuilds on every call, so cell positions follow the current window
 * and interval. sXmlHeader emits the matching header: date parts, departments and hour columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using EZBrain;
using EZBrain.Cash;
using EZCommon;
using EZCommon.Cash_Interface;
using EZdb;
using EZMiscForms;
using EZMisc;




namespace MidaLia
{
    /// <summary>
    /// Instances keep the grid between the fill steps of one sXml call and reuse their lists on the
    /// next call.
    /// </summary>
    internal class CWorkersBoard
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        /// <summary>
        /// _dtDate is normalised to midnight of the board day by SetdtStart_dtEnd. _dtStart and
        /// _dtEnd bound the working window and keep their default value until the date or hours
        /// setters run; in that case every slot loop runs zero times.
        /// </summary>
        private DateTime _dtDate;
        private DateTime _dtStart;
        private DateTime _dtEnd;
        /// <summary>
        /// With the defaults, the window starts at hour 10 and lasts 10 hours with 60-minute slots,
        /// which gives 10 cells per worker line.
        /// </summary>
        private int _iWorkingHoursStart = 10;
        private int _iDayDuration = 10;
        private int _iActvInterval = 60;
        /// <summary>
        /// Filled on the first sXmlHeader call and not reloaded afterwards by this class.
        /// </summary>
        private DataSet _dsDepartments;
        /// <summary>
        /// _lstBoardWorkers holds one line header per worker, and _lstBoardWorkersIndex holds the
        /// matching "itemId;workerId" key at the same position, so IndexOf on the keys gives the
        /// line's index.
        /// </summary>
        private ArrayList _lstBoardWorkers;
        private ArrayList _lstBoardWorkersIndex;
        /// <summary>
        /// When true, cells start out marked not in use, and only slots covered by a worker's
        /// schedule are opened.
        /// </summary>
        private bool _bUseWorkersScheduler;

        /// <summary>
        /// Created lazily by FillDataStruct_SchedActv in standalone mode for today or a later date,
        /// and read again by sXml for the unscheduled list under the same date and mode test.
        /// </summary>
        public CActivitiesBoard_InMemoryList _InMemoryList;


        /// <summary>
        /// Decides only whether the worker schedule drives cell availability; the board window is
        /// set later through the properties.
        /// </summary>
        public CWorkersBoard(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;

            // A foreign item always uses the scheduler without reading any parameter.
            if(_Token.Item.bForeignItem == false)
            { 
                if (_Token.bHeadOfficeStation == true)
                {
                    try
                    {
                        // The loop stops at the first item whose bUseWorkersScheduler parameter
                        // equals the string form of true, so one enabled item turns the scheduler
                        // on for the whole board.
                        for(var i = 0; _bUseWorkersScheduler == false && i < _Token.lstItems.Count; i++)
                        {
                            _bUseWorkersScheduler = _mdb.GetParam(((CItem)_Token.lstItems[i]).iItemId, "bUseWorkersScheduler") == true.ToString();
                        }
                    }
                    catch
                    {
                        // If scanning the item list throws, the token's own item parameter decides
                        // instead.
                        _bUseWorkersScheduler = _mdb.GetParam(_Token.iItemId, "bUseWorkersScheduler") == true.ToString();
                    }
                }
                else
                {
                    // Stations other than the head office read only their own item's parameter.
                    _bUseWorkersScheduler = _mdb.GetParam(_Token.iItemId, "bUseWorkersScheduler") == true.ToString();
                    return;
                }
            }
            else
            {
                _bUseWorkersScheduler = true;
            }

        }

        /// <summary>
        /// Setting the date, start hour or duration recomputes the window at once. The interval
        /// setter does not, because the interval is read only when the grid is rebuilt by sXml.
        /// </summary>
        public DateTime dtDate
        {
            set
            {
                _dtDate = value;
                SetdtStart_dtEnd();
            }
        }
        public int iStartWorkingHours
        {
            set
            {
                _iWorkingHoursStart = value;
                SetdtStart_dtEnd();
            }
        }
        public int iDayDuration
        {
            set
            {
                _iDayDuration = value;
                SetdtStart_dtEnd();
            }
        }
        public int iActvInterval
        {
            set
            {
                _iActvInterval = value;
            }
        }
        /// <summary>
        /// Drops the time part by formatting and reparsing the date, then builds the start as that
        /// day at the start hour and the end by adding the duration; hour 10 and duration 10 give
        /// 10:00 to 20:00 on the board day.
        /// </summary>
        private void SetdtStart_dtEnd()
        {
            _dtDate = Convert.ToDateTime(_dtDate.ToString("yyyy-MM-dd"));
            _dtStart = Convert.ToDateTime(_dtDate.ToString("yyyy-MM-dd") + " " + _iWorkingHoursStart.ToString() + ":00");
            _dtEnd = _dtStart.AddHours(_iDayDuration);
        }
        /// <summary>
        /// Rebuilds the whole grid and returns the board XML. Because FillDataStruct_Empty clears
        /// the lists first, repeated calls do not accumulate lines or cells. Force is handed on to
        /// the activity pass.
        /// </summary>
        public string sXml(short iDeptId, bool bActivityBoard, int iGridLineHeight, bool Force)
        {
            // The empty grid has to exist first: the schedule and activity passes only look up
            // worker lines and cells already created here.
            bool bOk = FillDataStruct_Empty();
            if (_bUseWorkersScheduler)
            { 
                bOk = FillDataStruct_WorkersScheduler();
                // A failed schedule pass only shows a message; the board is still built with
                // whatever cells were opened.
                if (bOk == false)
                {
                    CMsg.Show(_Token, _mdb.Msg(78, _Token.eLang) + " CWorkersBoard.sXml", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
            }
            // From here on bOk holds only the activity pass result, and that result alone gates
            // the day remark and the activity list below.
            bOk = FillDataStruct_SchedActv(Force);


            XmlDocument xdBoard = new XmlDocument();
            XmlDeclaration xdClaration = xdBoard.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement elm;
            XmlElement root, Hour, Table, GridRemark;
            XmlText text;

            root = xdBoard.CreateElement("root");
            xdBoard.InsertBefore(xdClaration, xdBoard.DocumentElement);
            xdBoard.AppendChild(root);

            elm = xdBoard.CreateElement("bActivityBoard");
            text = xdBoard.CreateTextNode(bActivityBoard == true ? "1" : "0");
            elm.AppendChild(text);
            root.AppendChild(elm);

            elm = xdBoard.CreateElement("iGridLineHeight");
            text = xdBoard.CreateTextNode(iGridLineHeight.ToString());
            elm.AppendChild(text);
            root.AppendChild(elm);

            elm = xdBoard.CreateElement("bGridLineHeight");
            // bGridLineHeight is 1 only for a line height of exactly 27.
            text = xdBoard.CreateTextNode(iGridLineHeight == 27 ? "1" : "0");
            elm.AppendChild(text);
            root.AppendChild(elm);

            int iWorkersBoard_ClrBy = 0;
            try
            {
                // A missing or non-numeric colour-by parameter leaves the value at 0.
                iWorkersBoard_ClrBy = Convert.ToInt32(_mdb.GetParam("iWorkersBoard_ClrBy"));
            }
            catch { }

            elm = xdBoard.CreateElement("iWorkersBoard_ClrBy");
            text = xdBoard.CreateTextNode(iWorkersBoard_ClrBy.ToString());
            elm.AppendChild(text);
            root.AppendChild(elm);


            // Hour headers
            for (DateTime dt = _dtStart; dt < _dtEnd; dt = dt.AddMinutes(_iActvInterval))
            {
                // One header per slot: 10 hours with 30-minute slots give 20 headers, 10:00,
                // 10:30, up to 19:30.
                Hour = xdBoard.CreateElement("Hour");
                root.AppendChild(Hour);

                elm = xdBoard.CreateElement("iHour");
                text = xdBoard.CreateTextNode(dt.Hour.ToString());
                elm.AppendChild(text);
                Hour.AppendChild(elm);

                elm = xdBoard.CreateElement("iMinutes");
                text = xdBoard.CreateTextNode(dt.Minute.ToString());
                elm.AppendChild(text);
                Hour.AppendChild(elm);
            }

            // Workers
            int iWorkingWorkers = 0;
            // One Table per worker, in the order of the worker query, which sorts by item and then
            // by name.
            for (int w = 0; w < _lstBoardWorkers.Count; w++)
            {
                CWorkersBoard_LineHeader LineHeader = (CWorkersBoard_LineHeader)_lstBoardWorkers[w];

                Table = xdBoard.CreateElement("Table");
                root.AppendChild(Table);

                elm = xdBoard.CreateElement("iItemId");
                text = xdBoard.CreateTextNode(LineHeader.iItemId.ToString());
                elm.AppendChild(text);
                Table.AppendChild(elm);

                elm = xdBoard.CreateElement("iWorkerId");
                text = xdBoard.CreateTextNode(LineHeader.iWorkerId.ToString());
                elm.AppendChild(text);
                Table.AppendChild(elm);


                elm = xdBoard.CreateElement("sName");
                text = xdBoard.CreateTextNode(LineHeader.sName);
                elm.AppendChild(text);
                Table.AppendChild(elm);


                elm = xdBoard.CreateElement("sColor");
                text = xdBoard.CreateTextNode(LineHeader.sColor);
                elm.AppendChild(text);
                Table.AppendChild(elm);

                elm = xdBoard.CreateElement("bColor");
                // bColor tells whether the worker has a colour; the worker query turns null
                // colours into empty strings.
                text = xdBoard.CreateTextNode(LineHeader.sColor.Length > 0 ? "1" : "0");
                elm.AppendChild(text);
                Table.AppendChild(elm);

                elm = xdBoard.CreateElement("bIsEven");
                text = xdBoard.CreateTextNode(LineHeader.bIsEven == true ? "1" : "0");
                elm.AppendChild(text);
                Table.AppendChild(elm);


                // Becomes true when any emitted cell is open in the schedule or holds an activity;
                // cells merged into an earlier span are not examined.
                bool bInUseToday = false;
                for (int c = 0; c < LineHeader.lstCells.Count; c++)
                {
                    CWorkersBoard_Cell Cell = (CWorkersBoard_Cell)LineHeader.lstCells[c];
                    // Cells absorbed into an earlier cell's span are left out, and that earlier
                    // cell's iColspan covers them.
                    if (Cell.bSkipThisCellOnXmlCreate == false)
                    {
                        // Hour cells
                        Hour = xdBoard.CreateElement("Hour");
                        Table.AppendChild(Hour);

                        if(Cell.bNotInUse == false)
                        {
                            bInUseToday = true;
                        }
                        elm = xdBoard.CreateElement("bNotInUse");
                        text = xdBoard.CreateTextNode(Cell.bNotInUse == true ? "1" : "0");
                        elm.AppendChild(text);
                        Hour.AppendChild(elm);

                        elm = xdBoard.CreateElement("iHour");
                        text = xdBoard.CreateTextNode(Cell.iHour.ToString());
                        elm.AppendChild(text);
                        Hour.AppendChild(elm);

                        elm = xdBoard.CreateElement("iMinutes");
                        text = xdBoard.CreateTextNode(Cell.iMinutes.ToString());
                        elm.AppendChild(text);
                        Hour.AppendChild(elm);

                        elm = xdBoard.CreateElement("iColspan");
                        text = xdBoard.CreateTextNode(Cell.iColspan.ToString());
                        elm.AppendChild(text);
                        Hour.AppendChild(elm);

                        elm = xdBoard.CreateElement("iItemId");
                        text = xdBoard.CreateTextNode(Cell.iItemId.ToString());
                        elm.AppendChild(text);
                        Hour.AppendChild(elm);

                        if (Cell.iItemId > 0)  // Worker is working on an Actv
                        {
                            bInUseToday = true;

                            // The detail fields below are written only for cells that hold an
                            // activity, so a consumer has to test iItemId before reading them.
                            elm = xdBoard.CreateElement("iOrderId");
                            text = xdBoard.CreateTextNode(Cell.iOrderId.ToString());
                            elm.AppendChild(text);
                            Hour.AppendChild(elm);

                            elm = xdBoard.CreateElement("iAddsLineId");
                            text = xdBoard.CreateTextNode(Cell.iAddsLineId.ToString());
                            elm.AppendChild(text);
                            Hour.AppendChild(elm);

                            elm = xdBoard.CreateElement("iIndex");
                            text = xdBoard.CreateTextNode(Cell.iIndex.ToString());
                            elm.AppendChild(text);
                            Hour.AppendChild(elm);

                            elm = xdBoard.CreateElement("iActivityItemId");
                            text = xdBoard.CreateTextNode(Cell.iActivityItemId.ToString());
                            elm.AppendChild(text);
                            Hour.AppendChild(elm);

                            elm = xdBoard.CreateElement("iActivityId");
                            text = xdBoard.CreateTextNode(Cell.iActivityId.ToString());
                            elm.AppendChild(text);
                            Hour.AppendChild(elm);

                            elm = xdBoard.CreateElement("iExtraId");
                            text = xdBoard.CreateTextNode(Cell.iExtraId.ToString());
                            elm.AppendChild(text);
                            Hour.AppendChild(elm);

                            elm = xdBoard.CreateElement("iAddsQty");
                            text = xdBoard.CreateTextNode(Cell.iAddsQty.ToString());
                            elm.AppendChild(text);
                            Hour.AppendChild(elm);

                            elm = xdBoard.CreateElement("dtStart");
                            // Date and time are joined with no separator, both in the current
                            // culture's short formats.
                            text = xdBoard.CreateTextNode(Cell.dtStart.ToShortDateString() + Cell.dtStart.ToShortTimeString());
                            elm.AppendChild(text);
                            Hour.AppendChild(elm);

                            elm = xdBoard.CreateElement("dtEnd");
                            text = xdBoard.CreateTextNode(Cell.dtEnd.ToShortDateString() + Cell.dtEnd.ToShortTimeString());
                            elm.AppendChild(text);
                            Hour.AppendChild(elm);

                            elm = xdBoard.CreateElement("sTreatDesc");
                            text = xdBoard.CreateTextNode(Cell.sTreatDesc);
                            elm.AppendChild(text);
                            Hour.AppendChild(elm);

                            elm = xdBoard.CreateElement("sActivityDesc");
                            text = xdBoard.CreateTextNode(Cell.sActivityDesc);
                            elm.AppendChild(text);
                            Hour.AppendChild(elm);

                            elm = xdBoard.CreateElement("iTreatId");
                            text = xdBoard.CreateTextNode(Cell.iTreatId.ToString());
                            elm.AppendChild(text);
                            Hour.AppendChild(elm);

                            elm = xdBoard.CreateElement("sTreatColor");
                            // A missing treatment colour is sent as pink.
                            text = xdBoard.CreateTextNode(string.IsNullOrEmpty(Cell.sTreatColor) ? "pink" : Cell.sTreatColor);
                            elm.AppendChild(text);
                            Hour.AppendChild(elm);

                            elm = xdBoard.CreateElement("sClientName");
                            text = xdBoard.CreateTextNode(Cell.sClientName);
                            elm.AppendChild(text);
                            Hour.AppendChild(elm);

                            elm = xdBoard.CreateElement("iRoomStatus");
                            text = xdBoard.CreateTextNode(Cell.iRoomStatus.ToString());
                            elm.AppendChild(text);
                            Hour.AppendChild(elm);

                            elm = xdBoard.CreateElement("bCoupon");
                            text = xdBoard.CreateTextNode(Cell.bCoupon == true ? "1" : "0");
                            elm.AppendChild(text);
                            Hour.AppendChild(elm);


                            elm = xdBoard.CreateElement("bCouponRecieved");
                            text = xdBoard.CreateTextNode(Cell.bCouponRecieved == true ? "1" : "0");
                            elm.AppendChild(text);
                            Hour.AppendChild(elm);


                            elm = xdBoard.CreateElement("bPaid");
                            text = xdBoard.CreateTextNode(Cell.bPaid == true ? "1" : "0");
                            elm.AppendChild(text);
                            Hour.AppendChild(elm);

                            elm = xdBoard.CreateElement("bHasRemark");
                            // Set when either the order remark or the activity line remark is
                            // non-empty.
                            text = xdBoard.CreateTextNode(Cell.sRemark.Length > 0 || Cell.sAddsRemark.Length > 0 ? "1" : "0");
                            elm.AppendChild(text);
                            Hour.AppendChild(elm);


                            // The title puts client, treatment and activity on separate lines.
                            string sTitle = Cell.sClientName + "\n" + Cell.sTreatDesc + "\n" + Cell.sActivityDesc;
                            elm = xdBoard.CreateElement("sTitle");
                            text = xdBoard.CreateTextNode(sTitle);
                            elm.AppendChild(text);
                            Hour.AppendChild(elm);

                            // The cell colour code is the order number modulo 50, padded to two
                            // digits: order 123 gives "23" and order 105 gives "05".
                            _ = Math.DivRem(Cell.iOrderId, 50, out int iRow);

                            string sRow = iRow.ToString();
                            if (sRow.Length == 1)
                            {
                                sRow = "0" + sRow;
                            }
                            elm = xdBoard.CreateElement("sColor");
                            text = xdBoard.CreateTextNode(sRow);
                            elm.AppendChild(text);
                            Hour.AppendChild(elm);


                            // A cell with a worker but with no treatment or no activity is flagged
                            // so the board can show the missing data.
                            bool bMarkMissing = false;
                            if (Cell.iWorkerId > 0)
                            {
                                if (Cell.iTreatId == 0 || Cell.iActivityId == 0)
                                {
                                    bMarkMissing = true;
                                }
                            }
                            elm = xdBoard.CreateElement("bMarkMissing");
                            text = xdBoard.CreateTextNode(bMarkMissing == true ? "1" : "0");
                            elm.AppendChild(text);
                            Hour.AppendChild(elm);
                        }
                    }
                }

                // iWorkingWorkers counts the workers with at least one in-use cell and is written
                // once, after all tables.
                if(bInUseToday == true)
                {
                    iWorkingWorkers++;
                }
                elm = xdBoard.CreateElement("bInUseToday");
                text = xdBoard.CreateTextNode(bInUseToday == true ? "1" : "0");
                elm.AppendChild(text);
                Table.AppendChild(elm);
            }


            elm = xdBoard.CreateElement("iInUseToday");
            text = xdBoard.CreateTextNode(iWorkingWorkers.ToString());
            elm.AppendChild(text);
            root.AppendChild(elm);


            // The day remark is added only for the activity board and only when the activity pass
            // succeeded.
            if (bOk == true && bActivityBoard == true)
            {

                string sDayRemark = "";
                string sql =
                  "select sRemark from tblRemarks where iItemId = @iItemId and iRefType = " + 5.ToString() + " and iRefId = @idt";

                // Head-office tokens read the remark stored under the parent item; other tokens
                // read their own item's remark.
                Int16 iParentItemId = _Token.bHeadOffice == true ? _Token.iParentItemId : _Token.iItemId;
                sql = sql.Replace("@iItemId", iParentItemId.ToString());
                // The board day is turned into the remark's reference id by CMisc.ToInt32.
                sql = sql.Replace("@idt", EZMisc.CMisc.ToInt32(_dtDate).ToString());

                sDayRemark = _mdb.ExecuteScaler(sql, true);
                // No remark row counts as an empty remark, which still produces one DayRemark with
                // an empty Line.
                if (sDayRemark == null)
                {
                    sDayRemark = "";
                }
                // Newlines become ~ and the text is split on ~, so a ~ already in the remark also
                // starts a new line; "a\nb" yields two DayRemark elements.
                sDayRemark = sDayRemark.Replace("\n", "~");
                string[] sDayRemarkLines = sDayRemark.Split(Convert.ToChar("~"));
                for (int x = 0; x < sDayRemarkLines.Length; x++)
                {
                    GridRemark = xdBoard.CreateElement("DayRemark");
                    root.AppendChild(GridRemark);

                    elm = xdBoard.CreateElement("Line");
                    text = xdBoard.CreateTextNode(sDayRemarkLines[x]);
                    elm.AppendChild(text);
                    GridRemark.AppendChild(elm);
                }
            }



            string sReturn = xdBoard.OuterXml;
            // For the activity board, the not-yet-scheduled activities are serialized as a dataset
            // and spliced into the board XML.
            if (bOk == true && bActivityBoard == true)
            {
                DataSet ds;
                // Standalone mode for today or later reads the in-memory list prepared by
                // FillDataStruct_SchedActv under the same test; every other case queries the
                // database.
                if(_Token.eAppMode == AppMode.Standalone && _dtDate >= Convert.ToDateTime(DateTime.Now.ToShortDateString()))
                {
                    ds = _InMemoryList.dvNotScheduled(_Token.bHeadOffice, _Token.iItemId, _dtDate, iDeptId);
                }
                else
                { 
                    string sql = _mdb.SQLQuery("ActivityMgr");
                    // The ActivityMgr query text holds several statements separated by ~, and the
                    // one at index 2 is used here.
                    sql = sql.Split(Convert.ToChar("~"))[2];
                    sql = sql.Replace("@bHeadOffice", _Token.bHeadOffice == true ? "1" : "0");
                    sql = sql.Replace("@iItemId", _Token.iItemId.ToString());
                    // @dtNow receives the day before dt.Now() in yyyy-MM-dd form, and the board
                    // day and the next day bound the range.
                    sql = sql.Replace("@dtNow", dt.Now().AddDays(-1).ToString("yyyy-MM-dd"));
                    sql = sql.Replace("@dtStart", _dtDate.ToString("yyyy-MM-dd"));
                    sql = sql.Replace("@dtEnd", _dtDate.AddDays(1).ToString("yyyy-MM-dd"));
                    sql = sql.Replace("@iDeptId", iDeptId.ToString());
                    sql = sql.Replace("@iWalkInCustomer", 0.ToString());

                    ds = _mdb.ds(sql);
                    // Rows without a client name get the client's full name and first phone number
                    // from CClientLight, loaded under the token's parent item.
                    for (int x = 0; x < ds.Tables[0].Rows.Count; x++)
                    {
                        DataRow dr = ds.Tables[0].Rows[x];
                        if (dr["sClientName"].ToString() == "")
                        {
                            int iClientId = Convert.ToInt32(dr["iClientId"]);
                            CClientLight ClientLight = new CClientLight(_Token.iParentItemId, new CDBInterface(_mdb));
                            ClientLight.iClientId = iClientId;
                            dr["sClientName"] = ClientLight.sFullName; ;
                            dr["sTels"] = ClientLight.sTel1;
                        }
                    }
                }

                string sActivityBoard = "";
                sActivityBoard = ds.GetXml();

                System.Text.StringBuilder sBoardXml = new System.Text.StringBuilder();
                sBoardXml.Append(sReturn);
                // The closing root tag is removed, the dataset XML appended and root closed again,
                // so the activity rows become children of root.
                sBoardXml.Replace("</root>", "");
                sBoardXml.Append(sActivityBoard);
                sBoardXml.Append("</root>");
                return sBoardXml.ToString();
            }
            return sReturn;
        }





        /// <summary>
        /// Rebuilds the worker lines and their empty cells for the current window and interval.
        /// Returns false if the query or a row conversion throws, in which case the lines added
        /// before the failure remain.
        /// </summary>
        private bool FillDataStruct_Empty()
        {
            // The two lists are created and cleared together so that positions in the key list
            // keep matching the line list.
            if (_lstBoardWorkers == null)
            {
                _lstBoardWorkers = new ArrayList();
                _lstBoardWorkersIndex = new ArrayList();
            }
            else
            {
                _lstBoardWorkers.Clear();
                _lstBoardWorkersIndex.Clear();
            }


            string sql;
            DataSet ds;
            DataRow dr;
            bool bOk = true;
            try
            {
                sql = "select W.iItemId, W.iWorkerId, W.sName, case when W.sColor is null then '' else W.sColor end as sColor from ServiceWorkers as W";
                // Branches see active type-1 workers of their own item or their parent item;
                // @bHeadOffice is replaced by 0 here, so only the item test applies. Head offices
                // see active type-1 workers of every item whose parent is the token's parent item.
                if(_Token.bHeadOffice == false)
                { 
                    sql = sql + " where (@bHeadOffice = 1 OR (@bHeadOffice = 0 and (iItemId = @iItemId or iItemId = @iParentItemId))) and bActive = 1 and iWorkerType = 1  ";
                }
                else
                {
                    sql = sql + " inner join Items as I on W.iItemId = I.iItemId";
                    sql = sql + " where I.iParentItemId = @iParentItemId and bActive = 1 and iWorkerType = 1  ";
                }
                // The sort fixes the row order, which in turn fixes line positions and the
                // even/odd shading.
                sql = sql + " ORDER BY W.iItemId, W.sName";
                sql = sql.Replace("@bHeadOffice", _Token.bHeadOffice == true ? "1" : "0");
                sql = sql.Replace("@iItemId", _Token.iItemId.ToString());
                sql = sql.Replace("@iParentItemId", _Token.iParentItemId.ToString());
                ds = _mdb.ds(sql);


                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    dr = ds.Tables[0].Rows[i];

                    // Row 0 is even, row 1 is odd and so on, which alternates the line shading.
                    _ = Math.DivRem(i, 2, out int iIsEven);
                    bool bIsEven = iIsEven == 0 ? true : false;

                    CWorkersBoard_LineHeader LineHeader = new CWorkersBoard_LineHeader();
                    LineHeader.lstCells = new ArrayList();
                    LineHeader.iItemId = Convert.ToInt16(dr["iItemId"]);
                    LineHeader.iWorkerId = Convert.ToInt32(dr["iWorkerId"]);
                    LineHeader.sName = dr["sName"].ToString();
                    LineHeader.sColor = dr["sColor"].ToString();
                    LineHeader.bIsEven = bIsEven;
                    _lstBoardWorkers.Add(LineHeader);
                    // The "item;worker" key format has to match the keys built in both fill
                    // passes, or lookups there return -1.
                    _lstBoardWorkersIndex.Add(LineHeader.iItemId.ToString() + ";" + LineHeader.iWorkerId.ToString());

                    // One cell per slot, and cell n starts n slots after the window start; with
                    // the defaults each line has 10 cells.
                    for (DateTime dt = _dtStart; dt < _dtEnd; dt = dt.AddMinutes(_iActvInterval))
                    {
                        CWorkersBoard_Cell Cell = new CWorkersBoard_Cell();
                        LineHeader.lstCells.Add(Cell);
                        Cell.iHour = dt.Hour;
                        Cell.iMinutes = dt.Minute;
                        // With the scheduler on, cells start closed and
                        // FillDataStruct_WorkersScheduler opens those covered by a shift.
                        if(_bUseWorkersScheduler == true)
                        { 
                            Cell.bNotInUse = true;
                        }
                    }
                }
            }
            catch
            {
                bOk = false;
            }
            return bOk;
        }



        /// <summary>
        /// Places each activity of a valid order onto its worker's cells and merges consecutive
        /// cells of the same activity line into one span. Returns false when the cache fill fails,
        /// when an activity starts before the window, or when anything throws.
        /// </summary>
        private bool FillDataStruct_SchedActv(bool Force)
        {
            bool bOk = true;
            string sql;
            DataView dv;
            DataRowView drv;
            int i = 0;
            // -1 is passed as the department value to both the cache view and the query.
            Int16 iDeptId = -1;

            ePeriod_t Period = ePeriod_t.Daily;

            try
            {
                // Period is fixed to Daily, so only the date and the app mode choose between the
                // in-memory cache and SQL.
                if (_dtDate >= Convert.ToDateTime(DateTime.Now.ToShortDateString()) && Period == ePeriod_t.Daily && _Token.eAppMode == AppMode.Standalone)
                {
                    // The cache object is created once and refilled for the board day on every
                    // call.
                    if(_InMemoryList == null)
                    {
                        _InMemoryList = new CActivitiesBoard_InMemoryList(_Token, _mdb);
                    }
                    bOk = _InMemoryList.FillByCash(_dtDate);

                    // The view covers the board day up to the start of the next day.
                    dv = _InMemoryList.dv(_Token.bHeadOffice, _Token.iItemId, _dtDate, _dtDate.AddDays(1), iDeptId , 0);
                }
                else
                { 
                sql = _mdb.SQLQuery("ActivityMgr");
                // Statement index 12 of ActivityMgr is used, with its ForWorkersBoard comment
                // markers removed so the SQL between them takes effect.
                sql = sql.Split(Convert.ToChar("~"))[12];
                sql = sql.Replace("/*ForWorkersBoard", "");
                sql = sql.Replace("ForWorkersBoard*/", "");
                sql = sql.Replace("@bHeadOffice", _Token.bHeadOffice == true ? "1" : "0");
                sql = sql.Replace("@iItemId", _Token.iItemId.ToString());
                sql = sql.Replace("@dtStart", _dtDate.ToString("yyyy-MM-dd"));
                sql = sql.Replace("@dtEnd", _dtDate.AddDays(1).ToString("yyyy-MM-dd"));
                sql = sql.Replace("@iDeptId", iDeptId.ToString());
                dv = _mdb.ds(sql).Tables[0].DefaultView;
            }

                DateTime dtStart, dtEnd;
                Int16 iItemId, iWorkerId, iExtraId, iQty, iAddsQty, iRoomStatus;
                int iOrderId, iAddsLineId, iTreatId;
                short iIndex;
                string sClientName, sTreatDesc, sTreatColor, sActivityDesc;
                Int16 iActivityType;
                Int16 iActivityItemId;
                Int16 iActivityId;
                bool bCoupon, bCouponRecieved;
                bool bPaid;

                string sRemark = "";
                string sAddsRemark = "";

                for (i = 0; i < dv.Count; i++)
                {
                    drv = dv[i];
                    iItemId = Convert.ToInt16(drv["iItemId"]);
                    iOrderId = Convert.ToInt32(drv["iOrderId"]);

                    bxOrders Order = null;
                    try
                    {
                        // Orders are read from the token's cash; a lookup that throws leaves Order
                        // null, and the row is then skipped.
                        Order = ((CCash)_Token.Cash).Orders.Get(iItemId, iOrderId, 0);
                    }
                    catch { }
                    if (Order != null && Order.iStatus == 1) // Valid order
                    {
                        iAddsLineId = Convert.ToInt32(drv["iAddsLineId"]);
                        iIndex = Convert.ToInt16(drv["iIndex"]);
                        iActivityItemId = Convert.ToInt16(drv["iActivityItemId"]);
                        iActivityId = Convert.ToInt16(drv["iActivityId"]);
                        iTreatId = Convert.ToInt32(drv["iTreatId"]);
                        iWorkerId = Convert.ToInt16(drv["iWorkerId"]);
                        iExtraId = Convert.ToInt16(drv["iExtraId"]);
                        iQty = Convert.ToInt16(drv["iQty"]);
                        iAddsQty = Convert.ToInt16(drv["iAddsQty"]);
                        dtStart = Convert.ToDateTime(drv["dtStart"]);
                        dtEnd = Convert.ToDateTime(drv["dtEnd"]);
                        iRoomStatus = Convert.ToInt16(drv["iRoomStatus"]);
                        bCoupon = Convert.ToBoolean(drv["bCoupon"]);
                        bCouponRecieved = Convert.ToBoolean(drv["bCouponRecieved"]);
                        bPaid = Convert.ToBoolean(drv["bPaid"]);
                        // Remarks are reset for each row, so a missing column leaves empty strings
                        // instead of the previous row's values.
                        sRemark = sAddsRemark = "";
                        try
                        {
                            sRemark = drv["sRemark"].ToString();
                            sAddsRemark = drv["sAddsRemark"].ToString();
                        }
                        catch { }

                        // The row's client id is used only for reservation lines with a non-zero
                        // client; otherwise the order's client is taken.
                        int iClientId = 0;
                        if (Convert.ToInt32(drv["iReservationLineId"]) > 0)
                        {
                            iClientId = Convert.ToInt32(drv["iClientId"]);
                        }
                        if (iClientId == 0)
                        {
                            iClientId = Order.iClientId;
                        }

                        // The client is looked up under the parent of the order's item.
                        sClientName = ((CCash)_Token.Cash).Clients.Get(_Token.GetItem(iItemId).iParentItemId, iClientId).sFullName;


                        if (bCoupon == true)
                        {
                            // Coupon clients are shown with a leading # in every cell and title.
                            sClientName = "#" + sClientName;
                        }


                        sTreatDesc = drv["sTreatDesc"].ToString();
                        try
                        {
                            sTreatColor = drv["sTreatColor"].ToString();
                        }
                        catch
                        {
                            // A missing sTreatColor column gives an empty colour, which sXml later
                            // sends as pink.
                            sTreatColor = "";
                        }
                        sActivityDesc = drv["sActivityDesc"].ToString();
                        // An activity description of -1 is shown as the translated text Guest
                        // Room.
                        if (sActivityDesc == "-1")
                        {
                            sActivityDesc = _mdb.Translate("Guest Room", _Token.eLang);
                        }


                        iActivityType = Convert.ToInt16(drv["iActivityType"]);

                        for (short k = 0; k < iQty; k++)
                        {
                            int iLastHourOfWork = _iWorkingHoursStart + _iDayDuration;

                            // Walking begins at the activity's own start when it starts after
                            // midnight of the board day, even if that is before working hours.
                            // Only activities that began on an earlier day are clipped to the
                            // working start.
                            DateTime dtTemp = _dtDate < dtStart ? dtStart : _dtDate.AddHours(_iWorkingHoursStart);
                            // The walk stops at the earlier of the activity end and the window
                            // end; an activity ending at 21:00 with a 10:00 start and a 10-hour
                            // day stops at 20:00.
                            DateTime dtLimit = dtEnd < _dtDate.AddHours(iLastHourOfWork) ? dtEnd : _dtDate.AddHours(iLastHourOfWork);
                            while (dtTemp < dtLimit)
                            {
                                if (iWorkerId > 0)
                                {
                                    // Lines are looked up by the activity's item and worker, not
                                    // by the order's item. Worker id 0 and unknown workers place
                                    // nothing, but the walk still advances.
                                    int iLineIndex = _lstBoardWorkersIndex.IndexOf(iActivityItemId.ToString() + ";" + iWorkerId.ToString());
                                    if (iLineIndex > -1)
                                    {
                                        CWorkersBoard_LineHeader lstLineHeader = (CWorkersBoard_LineHeader)_lstBoardWorkers[iLineIndex];
                                        TimeSpan ts = dtTemp - _dtDate.AddHours(_iWorkingHoursStart);

                                        int iCellIndex = -1;
                                        // Minutes from the window start divided by the slot
                                        // length: a slot at 11:30 with a 10:00 start and 60-minute
                                        // slots gives 90 / 60 = 1, the 11:00 cell, while 08:00
                                        // gives -120 / 60 = -2.
                                        iCellIndex = (ts.Hours * 60 + ts.Minutes) / _iActvInterval;

                                        if (iCellIndex >= 0)
                                        {
                                            // A later activity in the same cell overwrites the
                                            // values written by an earlier one.
                                            CWorkersBoard_Cell lstLineCell = (CWorkersBoard_Cell)lstLineHeader.lstCells[iCellIndex];
                                            lstLineCell.iItemId = iItemId;
                                            lstLineCell.iOrderId = iOrderId;
                                            lstLineCell.iWorkerId = iWorkerId;
                                            lstLineCell.iAddsLineId = iAddsLineId;
                                            lstLineCell.iIndex = iIndex;
                                            lstLineCell.iActivityItemId = iActivityItemId;
                                            lstLineCell.iActivityId = iActivityId;
                                            lstLineCell.iExtraId = iExtraId;
                                            lstLineCell.iQty = iQty;
                                            lstLineCell.iAddsQty = iAddsQty;
                                            lstLineCell.dtStart = dtStart;
                                            lstLineCell.dtEnd = dtEnd;
                                            lstLineCell.sTreatDesc = sTreatDesc;
                                            lstLineCell.sTreatColor = sTreatColor;
                                            lstLineCell.sClientName = sClientName;
                                            lstLineCell.iTreatId = iTreatId;
                                            lstLineCell.sActivityDesc = sActivityDesc;
                                            lstLineCell.iRoomStatus = iRoomStatus;
                                            lstLineCell.bCoupon = bCoupon;
                                            lstLineCell.bCouponRecieved = bCouponRecieved;
                                            lstLineCell.bPaid = bPaid;
                                            lstLineCell.sRemark = sRemark;
                                            lstLineCell.sAddsRemark = sAddsRemark;

                                            CWorkersBoard_Cell LastCell = null;
                                            // Scans back to the nearest earlier cell that is still
                                            // emitted, because cells already merged carry no span
                                            // of their own.
                                            for (int j = iCellIndex; j > 0 && LastCell == null; j--)
                                            {
                                                if (((CWorkersBoard_Cell)lstLineHeader.lstCells[j - 1]).bSkipThisCellOnXmlCreate == false)
                                                {
                                                    LastCell = (CWorkersBoard_Cell)lstLineHeader.lstCells[j - 1];
                                                }
                                            }

                                            // If that cell holds the same activity line, its span
                                            // grows by one and this cell is hidden. A 10:00 to
                                            // 12:00 activity with 60-minute slots leaves the 10:00
                                            // cell spanning one extra slot and the 11:00 cell
                                            // skipped.
                                            if (LastCell != null && IsSameWorkersBoardCell(lstLineCell, LastCell))
                                            {
                                                LastCell.iColspan++;
                                                lstLineCell.bSkipThisCellOnXmlCreate = true;
                                            }
                                        }
                                        else
                                        {
                                            // A negative cell index means the slot lies before the
                                            // working window; the message is shown for each such
                                            // slot and the board is still built.
                                            bOk = false;
                                            CMsg.Show(_Token, "Out of Working Houres, Order:" + iOrderId.ToString(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                                        }
                                    }
                                }
                                dtTemp = dtTemp.AddMinutes(_iActvInterval);
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // The log tag includes the row index that was reached.
                CLogger.LogErr("FillDataSrtuct_workers" + i.ToString(), e);
                bOk = false;
            }


            return bOk;
        }

        private bool FillDataStruct_WorkersScheduler()
        {
            bool bOk = true;
            string sql;
            DataSet ds;
            int i = 0;
            try
            {
                sql = _mdb.SQLQuery("WorkerSchedulerBoard");
                sql = sql.Split(Convert.ToChar("~"))[1];
                sql = sql.Replace("@bHeadOffice", _Token.bHeadOffice == true ? "1" : "0");
                sql = sql.Replace("@iItemId", _Token.iItemId.ToString());
                sql = sql.Replace("@dtStart", _dtDate.ToString("yyyy-MM-dd"));
                sql = sql.Replace("@dtEnd", _dtDate.AddDays(1).ToString("yyyy-MM-dd"));
                sql = sql.Replace("@iWorkerId", "0");


                DateTime dtStart, dtEnd;
                Int16 iItemId, iWorkerId;

                // iQty is fixed at 1, so each shift row is walked once.
                short iQty = 1;
                ds = _mdb.ds(sql);
        List<bxWorkersScheduler> t = ((CCash)_Token.Cash).WorkersScheduler.Get(_Token.iItemId, _dtDate)
                                         .ToList().Where(item => item.bActive == true).ToList();
                for (i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    DataRow dr = ds.Tables[0].Rows[i];

                    iItemId = Convert.ToInt16(dr["iItemId"]);
                    iWorkerId = Convert.ToInt16(dr["iWorkerId"]);
                    dtStart = Convert.ToDateTime(dr["dtStart"]);
                    dtEnd = Convert.ToDateTime(dr["dtEnd"]);

                    for (short k = 0; k < iQty; k++)
                    {
                        int iLastHourOfWork = _iWorkingHoursStart + _iDayDuration;

                        // Same clipping as the activity pass: a shift starting on the board day
                        // begins at its own start, and the walk ends at the earlier of the shift
                        // end and the window end.
                        DateTime dtTemp = _dtDate < dtStart ? dtStart : _dtDate.AddHours(_iWorkingHoursStart);
                        DateTime dtLimit = dtEnd < _dtDate.AddHours(iLastHourOfWork) ? dtEnd : _dtDate.AddHours(iLastHourOfWork);
                        while (dtTemp < dtLimit)
                        {
                            if (iWorkerId > 0)
                            {
                                int iLineIndex = -1;
                                try
                                {
                                    // Shift rows are matched by their own item and worker.
                                    iLineIndex = _lstBoardWorkersIndex.IndexOf(iItemId.ToString() + ";" + iWorkerId.ToString());
                                }
                                catch
                                {
                                }
                                if (iLineIndex > -1)
                                {
                                    CWorkersBoard_LineHeader lstLineHeader = (CWorkersBoard_LineHeader)_lstBoardWorkers[iLineIndex];

                                    TimeSpan ts = dtTemp - _dtDate.AddHours(_iWorkingHoursStart);
                                    // Slots before the working start are skipped silently here
                                    // rather than reported.
                                    if (ts.Hours >= 0 && ts.Minutes >= 0)
                                    {
                                        int iCellIndex = (ts.Hours * 60 + ts.Minutes) / _iActvInterval;
                                        CWorkersBoard_Cell lstLineCell = (CWorkersBoard_Cell)lstLineHeader.lstCells[iCellIndex];

                                        // Opening a cell only clears the flag; the activity pass
                                        // fills in the activity data later.
                                        lstLineCell.bNotInUse = false;
                                    }
                                } 
                            }
                            dtTemp = dtTemp.AddMinutes(_iActvInterval);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                CLogger.LogErr("FillDataSrtuct_workers", e);
                bOk = false;
            }


            return bOk;
        }
        /// <summary>
        /// Two cells belong to one span when item, activity item, activity, activity line and index
        /// all match; order number and worker are not compared.
        /// </summary>
        private bool IsSameWorkersBoardCell(CWorkersBoard_Cell Cell1,CWorkersBoard_Cell Cell2)
        {
            return (Cell1.iItemId == Cell2.iItemId &&
                    Cell1.iActivityItemId == Cell2.iActivityItemId &&
                    Cell1.iActivityId == Cell2.iActivityId &&
                    Cell1.iAddsLineId == Cell2.iAddsLineId && 
                    Cell1.iIndex == Cell2.iIndex);
        }
        /// <summary>
        /// Builds the header XML for the board day: date parts, language, slot length, departments,
        /// and the slot and full-hour columns. It reads the current window, so dtDate and the hours
        /// setters have to be set first.
        /// </summary>
        public string sXmlHeader(bool bActivityBoard)
        {
            XmlDocument xdBoard = new XmlDocument();
            XmlDeclaration xdClaration = xdBoard.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement elm;
            XmlElement root, Hour, Department;
            XmlText text;

            root = xdBoard.CreateElement("root");
            xdBoard.InsertBefore(xdClaration, xdBoard.DocumentElement);
            xdBoard.AppendChild(root);

            elm = xdBoard.CreateElement("dtDate");
            text = xdBoard.CreateTextNode(_dtDate.ToShortDateString());
            elm.AppendChild(text);
            root.AppendChild(elm);

            elm = xdBoard.CreateElement("iYear");
            text = xdBoard.CreateTextNode(_dtDate.Year.ToString());
            elm.AppendChild(text);
            root.AppendChild(elm);

            elm = xdBoard.CreateElement("iMonth");
            text = xdBoard.CreateTextNode(_dtDate.Month.ToString());
            elm.AppendChild(text);
            root.AppendChild(elm);

            elm = xdBoard.CreateElement("iDay");
            text = xdBoard.CreateTextNode(_dtDate.Day.ToString());
            elm.AppendChild(text);
            root.AppendChild(elm);


            elm = xdBoard.CreateElement("wd");
            // wd and WeekDay carry the same number, the DayOfWeek value with Sunday as 0.
            text = xdBoard.CreateTextNode(((int)_dtDate.DayOfWeek).ToString());
            elm.AppendChild(text);
            root.AppendChild(elm);

            elm = xdBoard.CreateElement("iLang");
            text = xdBoard.CreateTextNode(((int)_Token.eLang).ToString());
            elm.AppendChild(text);
            root.AppendChild(elm);


            elm = xdBoard.CreateElement("WeekDay");
            text = xdBoard.CreateTextNode(((int)_dtDate.DayOfWeek).ToString());
            elm.AppendChild(text);
            root.AppendChild(elm);

            elm = xdBoard.CreateElement("iActvInterval");
            text = xdBoard.CreateTextNode(_iActvInterval.ToString());
            elm.AppendChild(text);
            root.AppendChild(elm);


            elm = xdBoard.CreateElement("bActivityBoard");
            text = xdBoard.CreateTextNode(bActivityBoard == true ? "1" : "0");
            elm.AppendChild(text);
            root.AppendChild(elm);

            // Departments are loaded on the first call and reused afterwards, even when the date
            // changes.
            if (_dsDepartments == null)
            {
                _dsDepartments = _mdb.ds("select iDeptId, sDesc from ExtrasDepartments");
            }

            for (int i = 0; i < _dsDepartments.Tables[0].Rows.Count; i++)
            {
                Department = xdBoard.CreateElement("Department");
                root.AppendChild(Department);

                elm = xdBoard.CreateElement("iDeptId");
                text = xdBoard.CreateTextNode(_dsDepartments.Tables[0].Rows[i]["iDeptId"].ToString());
                elm.AppendChild(text);
                Department.AppendChild(elm);


                elm = xdBoard.CreateElement("sDesc");
                text = xdBoard.CreateTextNode(_dsDepartments.Tables[0].Rows[i]["sDesc"].ToString());
                elm.AppendChild(text);
                Department.AppendChild(elm);

            }

            // Hour headers
            for (DateTime dt = _dtStart; dt < _dtEnd; dt = dt.AddMinutes(_iActvInterval))
            {
                Hour = xdBoard.CreateElement("Hour");
                root.AppendChild(Hour);

                elm = xdBoard.CreateElement("iHour");
                text = xdBoard.CreateTextNode(dt.Hour.ToString());
                elm.AppendChild(text);
                Hour.AppendChild(elm);

                elm = xdBoard.CreateElement("iMinutes");
                text = xdBoard.CreateTextNode(dt.Minute.ToString());
                elm.AppendChild(text);
                Hour.AppendChild(elm);

            }

            // FullHour entries step whole hours from the window start regardless of slot length;
            // 10:00 to 20:00 gives ten entries, hours 10 to 19.
            for (DateTime dt = _dtStart; dt < _dtEnd; dt = dt.AddHours(1))
            {
                Hour = xdBoard.CreateElement("FullHour");
                root.AppendChild(Hour);

                elm = xdBoard.CreateElement("iHour");
                text = xdBoard.CreateTextNode(dt.Hour.ToString());
                elm.AppendChild(text);
                Hour.AppendChild(elm);

            }
            return xdBoard.OuterXml;
        }
    }
}
