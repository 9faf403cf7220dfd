/*
 * Builds a worker's schedule grid and returns it as XML: one line per day from the start date to
 * the end date, and one cell per activity interval inside the working hours. sXml rebuilds the
 * grid on each call. FillDataStruct_Empty first lays out empty lines and cells, then
 * FillDataStruct reads the worker's bookings from the database and writes each booking into the
 * cells it covers. sXmlHeader separately emits the header data: the date range, the language, the
 * workers passed in, and the slot and whole-hour labels for one day. Both methods read the same
 * settings, so the write-only properties must be set before either is called.
 */
using System;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using EZdb;
using EZMisc;
using EZMiscForms;

namespace MidaLia
{
    class CWorkersSchedulerBoard
    {
        private CInfoToken _Token;
        private CMdb _mdb;

        /// <summary>
        /// Board range, read through the time-of-day too. Lines are produced while the running date
        /// is still &lt;= _dtEnd, and cell times are offsets from these values, so they are
        /// expected at midnight.
        /// </summary>
        private DateTime _dtStart;
        private DateTime _dtEnd;
        private short _iWorkerItemId;
        private int _iWorkerId;

        /// <summary>
        /// Holds one CWorkerSchudelerBoardLine per day. FillDataStruct relies on a line's position
        /// equalling its whole-day offset from _dtStart.
        /// </summary>
        private ArrayList _lstBoardLines;

        /// <summary>
        /// Working window as hours after midnight, end exclusive. With the defaults of 10 to 20 and
        /// a 60-minute interval, each day has 10 cells.
        /// </summary>
        private int _iWorkingHoursStart = 10;
        private int _iWorkingHoursEnd = 20;
        private int _iActvInterval = 60;
        private int _iDayDuration = 10;

        public CWorkersSchedulerBoard(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
        }

        public DateTime dtStart
        {
            set { _dtStart = value; }
        }

        public DateTime dtEnd
        {
            set { _dtEnd = value; }
        }

        /// <summary>
        /// Only the start is stored here; the end hour is recomputed by iDayDuration alone, so set
        /// this property first. Example: start 8 then duration 9 gives an end of 17, while the
        /// reverse order leaves the end at 10 + 9 = 19.
        /// </summary>
        public int iStartWorkingHours
        {
            set { _iWorkingHoursStart = value; }
        }

        /// <summary>
        /// The end hour is the current start plus this duration, fixed at the moment of assignment.
        /// </summary>
        public int iDayDuration
        {
            set
            {
                _iDayDuration = value;
                _iWorkingHoursEnd = _iWorkingHoursStart + _iDayDuration;
            }
        }

        public int iActvInterval
        {
            set { _iActvInterval = value; }
        }

        public short iWorkerItemId
        {
            set { _iWorkerItemId = value; }
        }

        public int iWorkerId
        {
            set { _iWorkerId = value; }
        }
        
        /// <summary>
        /// The date is cut to midnight by formatting it and parsing it back, and the start is built
        /// on that day at the configured start hour. The end and _iWorkingHoursEnd are taken from
        /// the fields _dtStart and _dtEnd, not from the ref parameters.
        /// </summary>
        private void SetdtStart_dtEnd(DateTime dtDate, ref DateTime dtStart, ref DateTime dtEnd)
        {
            dtDate = Convert.ToDateTime(dtDate.ToString("yyyy-MM-dd"));
            dtStart = Convert.ToDateTime(dtDate.ToString("yyyy-MM-dd") + " " + _iWorkingHoursStart.ToString() + ":00");
            dtEnd = _dtStart.AddHours(_iDayDuration);
            _iWorkingHoursEnd = _dtEnd.Hour;
        }

        /// <summary>
        /// Rebuilds the grid and serializes it on each call. The bool results of both fill steps
        /// are not checked, so a failed query yields the empty grid, or a partly filled one.
        /// </summary>
        public string sXml()
        {
            FillDataStruct_Empty();
            // Passes the current fields, so FillDataStruct reassigns the same values before it
            // queries.
            FillDataStruct(_iWorkerItemId, _iWorkerId);
            XmlDocument doc = new XmlDocument();
            XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement root, tblName, element;
            XmlText text;
            root = doc.CreateElement("root");
            doc.InsertBefore(xmldecl, doc.DocumentElement);
            doc.AppendChild(root);

            for (int i = 0; i < _lstBoardLines.Count; i++)
            {
                CWorkerSchudelerBoardLine oBoardLine = (CWorkerSchudelerBoardLine)_lstBoardLines[i];

                // One Table element per day line, carrying the day's fields and then its Hour
                // children in cell order.
                tblName = doc.CreateElement("Table");
                root.AppendChild(tblName);

                element = doc.CreateElement("iItemId");
                text = doc.CreateTextNode(oBoardLine.iItemId.ToString());
                element.AppendChild(text);
                tblName.AppendChild(element);

                element = doc.CreateElement("iWorkerId");
                text = doc.CreateTextNode((oBoardLine.iWorkerId.ToString()));
                element.AppendChild(text);
                tblName.AppendChild(element);

                element = doc.CreateElement("dtDate");
                // Short date and time strings follow the current culture, so the XML text varies
                // with the machine's regional settings.
                text = doc.CreateTextNode(oBoardLine.dtDate.ToShortDateString());
                element.AppendChild(text);
                tblName.AppendChild(element);

                element = doc.CreateElement("iWeekDay");
                // DayOfWeek as an integer, with Sunday = 0 through Saturday = 6.
                text = doc.CreateTextNode(((int)oBoardLine.dtDate.DayOfWeek).ToString());
                element.AppendChild(text);
                tblName.AppendChild(element);

                element = doc.CreateElement("bIsEven");
                text = doc.CreateTextNode(oBoardLine.bIsEven ? "1" : "0");
                element.AppendChild(text);
                tblName.AppendChild(element);

                element = doc.CreateElement("iActvInterval");
                text = doc.CreateTextNode(_iActvInterval.ToString());
                element.AppendChild(text);
                tblName.AppendChild(element);


                for (int j = 0; j < oBoardLine.lstCells.Count; j++)
                {
                    CWorkerSchudelerBoardCell oCell = (CWorkerSchudelerBoardCell)oBoardLine.lstCells[j];
                    // Cells flagged to be skipped produce no Hour element at all.
                    if (oCell.bSkipThisCellOnXmlCreate == false)
                    {
                        XmlElement HourRoot = doc.CreateElement("Hour");
                        tblName.AppendChild(HourRoot);

                        element = doc.CreateElement("dtDate");
                        text = doc.CreateTextNode(oCell.dtDate.ToShortDateString());
                        element.AppendChild(text);
                        HourRoot.AppendChild(element);

                        element = doc.CreateElement("iHour");
                        text = doc.CreateTextNode(oCell.iHour.ToString());
                        element.AppendChild(text);
                        HourRoot.AppendChild(element);

                        element = doc.CreateElement("iMinutes");
                        text = doc.CreateTextNode(oCell.iMinutes.ToString());
                        element.AppendChild(text);
                        HourRoot.AppendChild(element);

                        element = doc.CreateElement("bIsEmpty");
                        text = doc.CreateTextNode(oCell.bIsEmpty ? "1" : "0");
                        element.AppendChild(text);
                        HourRoot.AppendChild(element);

                        element = doc.CreateElement("iColspan");
                        text = doc.CreateTextNode(oCell.iColspan.ToString());
                        element.AppendChild(text);
                        HourRoot.AppendChild(element);

                        // Booking details are written only for cells not marked empty. Every cell
                        // of one booking carries the same line id and the booking's full start and
                        // end.
                        if (oCell.bIsEmpty == false)
                        {
                            element = doc.CreateElement("iItemId");
                            text = doc.CreateTextNode(oCell.iItemId.ToString());
                            element.AppendChild(text);
                            HourRoot.AppendChild(element);

                            element = doc.CreateElement("iLineId");
                            text = doc.CreateTextNode(oCell.iLineId.ToString());
                            element.AppendChild(text);
                            HourRoot.AppendChild(element);

                            element = doc.CreateElement("dtStart");
                            text = doc.CreateTextNode(oCell.dtStart.ToShortDateString() + " " + oCell.dtStart.ToShortTimeString());
                            element.AppendChild(text);
                            HourRoot.AppendChild(element);

                            element = doc.CreateElement("dtEnd");
                            text = doc.CreateTextNode(oCell.dtEnd.ToShortDateString() + " " + oCell.dtEnd.ToShortTimeString());
                            element.AppendChild(text);
                            HourRoot.AppendChild(element);
                            
                        }
                    }


                }
            }
            return doc.OuterXml;            
        }

        private bool FillDataStruct_Empty()
        {
            // Fill the board lines with empty cells only.

            bool b = true;
            if (_lstBoardLines == null)
                _lstBoardLines = new ArrayList();
            else
                _lstBoardLines.Clear();

            try
            {
                // bIsEven comes from the day's position, not from the date, so the first line is
                // always even and the flag alternates from there.
                bool bIsEven = false;
                DateTime dtDate = _dtStart;
                int i = 0;
                // A _dtEnd earlier than _dtStart produces no lines, and a _dtEnd that shares
                // _dtStart's date but has a later time still adds one line.
                while (dtDate <= _dtEnd)
                {
                    int n;
                    int m = Math.DivRem(i, 2, out n);
                    bIsEven = (n == 0) ? true : false;

                    CWorkerSchudelerBoardLine oBoardLine = new CWorkerSchudelerBoardLine();
                    oBoardLine.lstCells = new ArrayList();

                    oBoardLine.iItemId = _iWorkerItemId;
                    oBoardLine.iWorkerId = _iWorkerId;
                    oBoardLine.dtDate = dtDate;
                    oBoardLine.bIsEven = bIsEven;

                    _lstBoardLines.Add(oBoardLine);

                    // Slots run from the start hour up to, but not including, the end hour in
                    // steps of _iActvInterval. Example: 10 to 20 with 30 minutes gives 20 cells,
                    // 10:00 through 19:30. The interval must be positive, otherwise this loop
                    // never ends.
                    DateTime dtTime = dtDate.AddHours(_iWorkingHoursStart);
                    while (dtTime < dtDate.AddHours(_iWorkingHoursEnd))
                    {
                        CWorkerSchudelerBoardCell oBoardCell = new CWorkerSchudelerBoardCell();

                        oBoardLine.lstCells.Add(oBoardCell);

                        oBoardCell.dtDate = dtDate;
                        oBoardCell.iHour = dtTime.Hour;
                        oBoardCell.iMinutes = dtTime.Minute;

                        dtTime = dtTime.AddMinutes(_iActvInterval);
                    }

                    i++;
                    dtDate = dtDate.AddDays(1);
                } //Loop Days
            }
            catch
            {
                b = false;
            }

            return b;
        }

        /// <summary>
        /// Marks booked cells on a grid that FillDataStruct_Empty has already built. A worker id of
        /// zero or less skips the query and leaves every cell empty.
        /// </summary>
        private bool FillDataStruct(short iItemId, int iWorkerId)
        {
            _iWorkerItemId = iItemId;
            _iWorkerId = iWorkerId;
                                   

            bool b = true;
            if (iWorkerId > 0)
            {
                try
                {
                    // The named query text is split on '~', and only the second part is used. The
                    // placeholders are then filled by plain text replacement.
                    string sSQL = _mdb.SQLQuery("WorkerSchedulerBoard");
                    sSQL = sSQL.Split(Convert.ToChar("~"))[1];
                    sSQL = sSQL.Replace("@bHeadOffice", _Token.bHeadOffice ? "1" : "0");
                    sSQL = sSQL.Replace("@iItemId", _iWorkerItemId.ToString());
                    sSQL = sSQL.Replace("@iWorkerId", _iWorkerId.ToString());
                    sSQL = sSQL.Replace("@dtStart", _dtStart.ToString("yyyy-MM-dd"));
                    // The upper bound passed to the query is the day after _dtEnd.
                    sSQL = sSQL.Replace("@dtEnd", _dtEnd.AddDays(1).ToString("yyyy-MM-dd"));

                    DataSet ds = _mdb.ds(sSQL);

                    for (int r = 0; r < ds.Tables[0].Rows.Count; r++)
                    {
                        DataRow dr = ds.Tables[0].Rows[r];
                        iItemId = Convert.ToInt16(dr["iItemId"]);
                        Int32 iLineId = Convert.ToInt32(dr["iLineId"]);
                        DateTime dtStart = Convert.ToDateTime(dr["dtStart"]);
                        DateTime dtEnd = Convert.ToDateTime(dr["dtEnd"]);
                        // The booking's date at midnight; it is the base for the cell offset
                        // below.
                        DateTime dtBaseDate = dtStart.AddHours(-dtStart.Hour).AddMinutes(-dtStart.Minute);

                        CWorkerSchudelerBoardLine oBoardLine;
                        CWorkerSchudelerBoardCell oBoardCell = null;
                        bool bNullException;
                        
                        // Whole days between the booking start and the board start pick the day
                        // line. Example: a booking two days and four hours after _dtStart gives
                        // index 2. An index outside the list throws, and the outer catch then
                        // abandons the rest of the rows.
                        int iDayRowIndex = (dtStart - _dtStart).Days;

                        oBoardLine = (CWorkerSchudelerBoardLine)_lstBoardLines[iDayRowIndex];
                        // Walks the booking one interval at a time. The slot that starts at the
                        // booking end is excluded.
                        for (DateTime dt = dtStart; dt < dtEnd; dt = dt.AddMinutes(_iActvInterval))
                        {
                            bNullException = false;
                            TimeSpan tsDiff = dt - dtBaseDate.AddHours(_iWorkingHoursStart);
                            // Minutes from the working-day start, divided by the interval, give
                            // the cell. Example: start 10, interval 30, a booking 11:30–12:30
                            // gives 90/30 = 3 at 11:30 and 120/30 = 4 at 12:00. Only the Hours and
                            // Minutes parts of the difference are used.
                            int CellIndex = (tsDiff.Hours * 60 + tsDiff.Minutes) / _iActvInterval;

                            try
                            {
                                // A slot past the last cell gives null without an exception, and
                                // such slots are dropped silently. A negative index, for a slot
                                // before the start hour, makes the indexer throw.
                                if (CellIndex < oBoardLine.lstCells.Count)
                                    oBoardCell = (CWorkerSchudelerBoardCell)oBoardLine.lstCells[CellIndex];
                                else
                                    oBoardCell = null;
                            }
                            catch (Exception)
                            {
                                oBoardCell = null;
                                bNullException = true;
                            }


                            // A cell filled by an earlier row is overwritten here, because nothing
                            // checks whether it already holds a booking.
                            if (!bNullException && oBoardCell != null)
                            {
                                oBoardCell.iItemId = iItemId;
                                oBoardCell.iLineId = iLineId;
                                oBoardCell.dtStart = dtStart;
                                oBoardCell.dtEnd = dtEnd;
                            }
                            else if (bNullException || oBoardCell != null)
                            {
                                // This is reached only when the indexer threw, because an in-range
                                // cell always takes the first branch. The message appears once for
                                // each such slot.
                                CMsg.Show(_Token, "Double Booking!!!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }



                        } //Loop דקות

                    }//Loop כל השורות
                }
                catch (Exception)
                {
                    // Any failure, including a missing query part or a bad column value, leaves
                    // the cells marked so far as they are and returns false.
                    b = false;
                }
            }


            return b;
        }

        /// <summary>
        /// Needs only the properties, not the grid, so it can be called before sXml. dsWorkers must
        /// have a first table with iWorkerId and sName columns.
        /// </summary>
        public string sXmlHeader(DataSet dsWorkers)
        {
            XmlDocument doc = new XmlDocument();
            XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement root, tblName, element;
            XmlText text;
            root = doc.CreateElement("root");
            doc.InsertBefore(xmldecl, doc.DocumentElement);
            doc.AppendChild(root);

            element = doc.CreateElement("dtStart");
            text = doc.CreateTextNode(_dtStart.ToShortDateString());
            element.AppendChild(text);
            root.AppendChild(element);

            element = doc.CreateElement("dtEnd");
            text = doc.CreateTextNode(_dtEnd.ToShortDateString());
            element.AppendChild(text);
            root.AppendChild(element);

            element = doc.CreateElement("dtDate");
            text = doc.CreateTextNode(_dtStart.ToShortDateString());
            element.AppendChild(text);
            root.AppendChild(element);

            element = doc.CreateElement("iYear");
            text = doc.CreateTextNode(_dtStart.Year.ToString());
            element.AppendChild(text);
            root.AppendChild(element);
            element = doc.CreateElement("iMonth");
            text = doc.CreateTextNode(_dtStart.Month.ToString());
            element.AppendChild(text);
            root.AppendChild(element);
            element = doc.CreateElement("iDay");
            text = doc.CreateTextNode(_dtStart.Day.ToString());
            element.AppendChild(text);
            root.AppendChild(element);
            element = doc.CreateElement("wd");
            text = doc.CreateTextNode(((int)_dtStart.DayOfWeek).ToString());
            element.AppendChild(text);
            root.AppendChild(element);

            element = doc.CreateElement("iLang");
            text = doc.CreateTextNode(((int)_Token.eLang).ToString());
            element.AppendChild(text);
            root.AppendChild(element);

            element = doc.CreateElement("iActvInterval");
            text = doc.CreateTextNode(_iActvInterval.ToString());
            element.AppendChild(text);
            root.AppendChild(element);

            // One Workers element per row, in table order.
            for (int i = 0; i < dsWorkers.Tables[0].Rows.Count; i++)
            {
                XmlElement WorkerRoot = doc.CreateElement("Workers");
                root.AppendChild(WorkerRoot);

                element = doc.CreateElement("iWorkerId");
                text = doc.CreateTextNode((dsWorkers.Tables[0].Rows[i]["iWorkerId"].ToString()));
                element.AppendChild(text);
                WorkerRoot.AppendChild(element);

                element = doc.CreateElement("sName");
                text = doc.CreateTextNode((dsWorkers.Tables[0].Rows[i]["sName"].ToString()));
                element.AppendChild(text);
                WorkerRoot.AppendChild(element);
            }


            {
                DateTime dt;
                // Hour labels use the same start, end and interval arithmetic as the cells in
                // FillDataStruct_Empty, so each label lines up with one cell per day. Example: 10
                // to 20 at 30 minutes gives 20 labels.
                for (dt = _dtStart.AddHours(_iWorkingHoursStart); dt < _dtStart.AddHours(_iWorkingHoursEnd); dt = dt.AddMinutes(_iActvInterval))
                {
                    XmlElement HourRoot = doc.CreateElement("Hour");
                    root.AppendChild(HourRoot);

                    element = doc.CreateElement("iHour");
                    text = doc.CreateTextNode(dt.Hour.ToString());
                    element.AppendChild(text);
                    HourRoot.AppendChild(element);

                    element = doc.CreateElement("iMinutes");
                    text = doc.CreateTextNode(dt.Minute.ToString());
                    element.AppendChild(text);
                    HourRoot.AppendChild(element);
                }

                // One FullHour element per whole working hour, for example 10 elements for the
                // hours 10 to 20.
                for (dt = _dtStart.AddHours(_iWorkingHoursStart); dt < _dtStart.AddHours(_iWorkingHoursEnd); dt = dt.AddHours(1))
                {
                    XmlElement HourRoot = doc.CreateElement("FullHour");
                    root.AppendChild(HourRoot);

                    element = doc.CreateElement("iHour");
                    text = doc.CreateTextNode(dt.Hour.ToString());
                    element.AppendChild(text);
                    HourRoot.AppendChild(element);
                }
                return doc.OuterXml;
            }
        }

        /// <summary>
        /// Only emptiness is compared, so two cells that belong to different bookings still count
        /// as the same.
        /// </summary>
        private bool IsSameActivityCell(CWorkerSchudelerBoardCell Cell1, CWorkerSchudelerBoardCell Cell2)
        {
            return Cell1.bIsEmpty == Cell2.bIsEmpty;
        }

    }
}
