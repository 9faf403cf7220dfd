namespace MidaLia
{
    using EZBrain;
    using EZCommon;
    using EZdb;
    using EZMisc;
    using EZMiscForms;
    using System;
    using System.Collections;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;

    internal class CActivitiesBoard
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        private DateTime _dtDate;
        private DateTime _dtStart;
        private DateTime _dtEnd;
        private DataSet _dsDepartments;
        private ArrayList _lstBoardActivities;
        private ArrayList _lstBoardActivitiesIndex;
        public CActivitiesBoard_InMemoryList _InMemoryList;
        private DataSet _dsActivitiesList;
        private int _iWorkingHoursStart = 10;
        private int _iWorkingHoursEnd = 20;
        private int _iActvInterval = 60;
        private int _iDayDuration = 10;
        private ePeriod_t _ePeriod = ePeriod_t.Day;

        public CActivitiesBoard(CInfoToken a_Token, CMdb a_mdb)
        {
            this._Token = a_Token;
            this._mdb = a_mdb;
        }

        public DateTime dtDate
        {
            get
            {
                return this._dtDate;
            }
            set
            {
                this._dtDate = value;
                this.SetdtStart_dtEnd();
            }
        }

        public int iStartWorkingHours
        {
            set
            {
                this._iWorkingHoursStart = value;
                this.SetdtStart_dtEnd();
            }
        }

        public int iDayDuration
        {
            set
            {
                this._iDayDuration = value;
                this.SetdtStart_dtEnd();
            }
        }

        public ePeriod_t ePeriod
        {
            set
            {
                this._ePeriod = value;
                this.SetdtStart_dtEnd();
            }
        }

        public int iActvInterval
        {
            set
            {
                this._iActvInterval = value;
            }
        }

        private bool IsSameActivityCell(CActvBoardCell Cell1, CActvBoardCell Cell2)
        {
            return (Cell1.iItemId == Cell2.iItemId) && (Cell1.iAddsLineId == Cell2.iAddsLineId) && (Cell1.iIndex == Cell2.iIndex);
        }

        public void Clear_AfterDeptChanged()
        {
            this._lstBoardActivities = null;
        }

        private void SetdtStart_dtEnd()
        {
            switch (this._ePeriod)
            {
                case ePeriod_t.Day:
                    this._dtDate = Convert.ToDateTime(this._dtDate.ToString("yyyy-MM-dd"));
                    this._dtStart = Convert.ToDateTime(this._dtDate.ToString("yyyy-MM-dd") + " " + this._iWorkingHoursStart.ToString() + ":00");
                    this._dtEnd = this._dtStart.AddHours((double) this._iDayDuration);
                    this._iWorkingHoursEnd = ((Convert.ToDateTime(this._dtEnd.ToShortDateString()) - Convert.ToDateTime(this._dtStart.ToShortDateString())).Days * 24) + this._dtEnd.Hour;
                    break;
                case ePeriod_t.Week:
                    this._dtDate = Convert.ToDateTime(this._dtDate.ToString("yyyy-MM-dd"));
                    this._dtStart = this._dtDate;
                    this._dtEnd = this._dtStart.AddDays(6.0);
                    break;
                case ePeriod_t.Year:
                    CDateTime time = new CDateTime();
                    time.SetDate(this._dtDate);
                    time.SetFirstDayOfMonth();
                    this._dtStart = time.dtDate;
                    this._dtEnd = this._dtStart.AddMonths(1).AddDays(-1.0);
                    break;
            }
        }

        private bool FillDataStruct_Empty(short iDeptId, ePeriod_t ePeriod)
        {
            if (this._lstBoardActivities == null)
            {
                this._lstBoardActivities = new ArrayList();
                this._lstBoardActivitiesIndex = new ArrayList();
            }
            else
            {
                this._lstBoardActivities.Clear();
                this._lstBoardActivitiesIndex.Clear();
            }
            bool flag = true;
            try
            {
                this._dsActivitiesList = this.Get_dsActivitiesList(iDeptId);
                DataView defaultView = this._dsActivitiesList.Tables[0].DefaultView;
                string str = "";
                if (!this._Token.bHeadOffice)
                {
                    str = "iItemId = " + this._Token.iItemId.ToString();
                }
                if (iDeptId > -1)
                {
                    if (str.Length > 0)
                    {
                        str = str + " AND ";
                    }
                    str = str + "iDeptId = " + iDeptId.ToString();
                }
                defaultView.RowFilter = str;
                defaultView.Sort = "iItemId, iSort, sDesc";
                for (int i = 0; i < defaultView.Count; i++)
                {
                    int num2;
                    DataRowView view = defaultView[i];
                    Math.DivRem(i, 2, out num2);
                    bool flag2 = num2 == 0;
                    CActvBoardLineHeader item = new CActvBoardLineHeader
                    {
                        lstLines = new System.Collections.Generic.List<CActvBoardLine>(),
                        iItemId = Convert.ToInt16(view["iItemId"]),
                        iActivityItemId = Convert.ToInt16(view["iItemId"]),
                        iActivityId = Convert.ToInt16(view["iActivityId"]),
                        sDesc = view["sDesc"].ToString(),
                        iQty = Convert.ToInt16(view["iQty"]),
                        iSubItemId = Convert.ToInt32(view["iSubItemId"]),
                        iRoomId = Convert.ToInt16(view["iRoomId"]),
                        bIsEven = flag2
                    };
                    this._lstBoardActivities.Add(item);
                    this._lstBoardActivitiesIndex.Add(item.sKey);
                    short num4 = Convert.ToInt16(view["iQty"]);
                    for (int j = 0; j < num4; j++)
                    {
                        CActvBoardLine line = new CActvBoardLine {
                            lstActvBoardCells = new ArrayList(),
                            iQtyLine = Convert.ToInt16(j)
                        };
                        item.lstLines.Add(line);
                        if (ePeriod == ePeriod_t.Day)
                        {
                            for (DateTime time3 = this._dtStart; time3 < this._dtEnd; time3 = time3.AddMinutes((double) this._iActvInterval))
                            {
                                CActvBoardCell cell = new CActvBoardCell();
                                line.lstActvBoardCells.Add(cell);
                                cell.iHour = time3.Hour;
                                cell.iMinutes = time3.Minute;
                            }
                        }
                        else
                        {
                            DateTime time2;
                            for (time2 = this._dtStart; time2 <= this._dtEnd; time2 = time2.AddDays(1.0))
                            {
                                CActvBoardCell cell2 = new CActvBoardCell();
                                line.lstActvBoardCells.Add(cell2);
                                cell2.iHour = time2.Hour;
                                cell2.iMinutes = time2.Minute;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                flag = false;
            }
            return flag;
        }

        private bool FillDataStruct_SchedActv(short iDeptId, ePeriod_t ePeriod, bool Force)
        {
            string selectStatement;
            bool isRoom = true;
            try
            {
                DataView defaultView;
                DateTime time13 = Convert.ToDateTime((DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month) + "-01");
                if ((this._dtDate >= time13) && (this._Token.eAppMode == AppMode.WebApp))
                {
                    if (this._InMemoryList == null)
                    {
                        this._InMemoryList = new CActivitiesBoard_InMemoryList(this._Token, this._mdb);
                    }
                    isRoom = this._InMemoryList.FillByCash(this._dtDate);
                    if (ePeriod == ePeriod_t.Day)
                    {
                        defaultView = this._InMemoryList.dv(this._Token.bHeadOffice, this._Token.iItemId, this._dtDate, this._dtDate.AddDays(1.0), iDeptId, 0);
                    }
                    else
                    {
                        defaultView = this._InMemoryList.dv(this._Token.bHeadOffice, this._Token.iItemId, this._dtStart, this._dtEnd, iDeptId, 0);
                    }
                }
                else
                {
                    selectStatement = this._mdb.SQLQuery("ActivityMgr").Split(new char[] { '~' })[12];
                    selectStatement = selectStatement.Replace("@bHeadOffice", this._Token.bHeadOffice ? "1" : "0");
                    selectStatement = selectStatement.Replace("@iItemId", this._Token.iItemId.ToString());
                    if (ePeriod == ePeriod_t.Day)
                    {
                        selectStatement = selectStatement.Replace("/*ForBoardOnly", "");
                        selectStatement = selectStatement.Replace("ForBoardOnly*/", "");
                        selectStatement = selectStatement.Replace("@dtStart", this._dtDate.ToString("yyyy-MM-dd"));
                        selectStatement = selectStatement.Replace("@dtEnd", this._dtDate.AddDays(1.0).ToString("yyyy-MM-dd"));
                    }
                    else
                    {
                        selectStatement = selectStatement.Replace("@dtStart", this._dtStart.ToString("yyyy-MM-dd"));
                        selectStatement = selectStatement.Replace("@dtEnd", this._dtEnd.AddDays(1.0).ToString("yyyy-MM-dd"));
                        selectStatement = selectStatement.Replace("O.iLineType = 0", "(O.iLineType = 0 or O.iLineType = 1)");
                    }
                    selectStatement = selectStatement.Replace("@iDeptId", iDeptId.ToString());
                    defaultView = this._mdb.ds(selectStatement).Tables[0].DefaultView;
                }
                short num2 = 0;
                short num7 = 0;
                int num11 = 0;
                int num3 = 0;
                string str2 = "";
                string str3 = "";
                string str4 = "";
                string str5 = "";
                string str9 = "";
                string str10 = "";
                bool flag = false;
                bool flag2 = false;
                bool flag3 = false;
                bool flag4 = false;
                bool flag6 = false;
                defaultView.Sort = "iHourDiff desc";
                try
                {
                    for (int k = 0; k < defaultView.Count; k++)
                    {
                        DataRowView view = defaultView[k];
                        short iItemId = Convert.ToInt16(view["iItemId"]);
                        int iOrderId = Convert.ToInt32(view["iOrderId"]);
                        if (iOrderId == 0)
                        {
                            int num30 = Convert.ToInt32(view["iAddsLineId"]);
                            iOrderId = this._mdb.ExecuteIntScalar($"select iOrderId from Adds where iItemId = {iItemId} and iLineId = {num30}");
                        }
                        EZCommon.Cash_Interface.bxOrders order = null;
                        bool flag7 = false;
                        try
                        {
                            order = this._Token.Cash.Orders.Get(iItemId, iOrderId, 0);
                            if (order == null)
                            {
                                flag7 = true;
                            }
                        }
                        catch
                        {
                            flag7 = true;
                        }
                        if (flag7)
                        {
                            CLogger.LogErr("ActivitiesBoard.unexpected error. FillDataStruct_SchedActv  " + iItemId.ToString() + " " + iOrderId.ToString());
                        }
                        if (!flag7 && (order.iStatus == 1L))
                        {
                            DateTime time22;
                            DateTime time23;
                            DateTime time5;
                            DateTime time6;
                            int num5 = Convert.ToInt32(view["iAddsLineId"]);
                            int iReservationLineId = Convert.ToInt32(view["iReservationLineId"]);
                            short num9 = Convert.ToInt16(view["iIndex"]);
                            short num12 = Convert.ToInt16(view["iActivityItemId"]);
                            short num14 = Convert.ToInt16(view["iActivityId"]);
                            int num20 = Convert.ToInt32(view["iTreatId"]);
                            short num29 = Convert.ToInt16(view["iWorkerId"]);
                            short num36 = Convert.ToInt16(view["iExtraId"]);
                            short num41 = Convert.ToInt16(view["iQty"]);
                            short num44 = Convert.ToInt16(view["iAddsQty"]);
                            flag = Convert.ToInt16(view["iLineType"]) == 1;
                            if (ePeriod == ePeriod_t.Day)
                            {
                                time22 = Convert.ToDateTime(view["dtStart"]);
                                time23 = Convert.ToDateTime(view["dtEnd"]);
                                if ((this._iActvInterval == 10) || (this._iActvInterval == 15))
                                {
                                    int num22;
                                    Math.DivRem(time22.Minute, this._iActvInterval, out num22);
                                    if (num22 > 0)
                                    {
                                        time22 = time22.AddMinutes(5.0);
                                    }
                                    Math.DivRem(time23.Minute, this._iActvInterval, out num22);
                                    if (num22 > 0)
                                    {
                                        time23 = time23.AddMinutes(-5.0);
                                    }
                                    if (time22 == time23)
                                    {
                                        time23 = time23.AddMinutes((double) this._iActvInterval);
                                    }
                                }
                            }
                            else
                            {
                                time22 = Convert.ToDateTime(view["dtStart"]);
                                time22 = Convert.ToDateTime(time22.ToShortDateString());
                                time23 = Convert.ToDateTime(view["dtEnd"]);
                                time23 = Convert.ToDateTime(time23.ToShortDateString());
                            }
                            if (iReservationLineId == 0)
                            {
                                time5 = order.dtStart;
                                time6 = order.dtStart.AddDays(order.iNights - 1);
                            }
                            else
                            {
                                time5 = Convert.ToDateTime(view["dtOrderStart"]);
                                time6 = Convert.ToDateTime(view["dtOrderEnd"]);
                            }
                            int clientId = 0;
                            num3 = order.iFlag;
                            if (iReservationLineId > 0)
                            {
                                clientId = Convert.ToInt32(view["iClientId"]);
                            }
                            if (clientId == 0)
                            {
                                clientId = order.iClientId;
                            }
                            if (clientId > 0)
                            {
                                EZCommon.Cash_Interface.bxClientLight light = this._Token.Cash.Clients.Get(this._Token.GetItem(iItemId).iParentItemId, clientId);
                                str2 = light.sFullName;
                                flag6 = light.bVIP;
                            }
                            else
                            {
                                str2 = this._Token.Dictionary.Translate("WalkInCustomer");
                                flag6 = false;
                            }
                            short num8 = Convert.ToInt16(view["iActivityType"]);
                            num7 = Convert.ToInt16(view["iRoomStatus"]);
                            str9 = view["sRemark"].ToString();
                            try
                            {
                                str10 = view["sAddsRemark"].ToString();
                            }
                            catch
                            {
                            }
                            if (ePeriod == ePeriod_t.Day)
                            {
                                str3 = view["sExtraDesc"].ToString();
                                num11 = Convert.ToInt32(view["iSubItemId"]);
                                num2 = Convert.ToInt16(view["iRoomId"]);
                                flag2 = Convert.ToBoolean(view["bCoupon"]);
                                flag3 = Convert.ToBoolean(view["bCouponRecieved"]);
                                flag4 = Convert.ToBoolean(view["bPaid"]);
                                if (flag2)
                                {
                                    str2 = "#" + str2;
                                }
                                try
                                {
                                    view["sTreatDesc"].ToString();
                                }
                                catch
                                {
                                }
                                try
                                {
                                    str4 = view["sWorkerName"].ToString();
                                }
                                catch
                                {
                                    str4 = "";
                                }
                                try
                                {
                                    str5 = view["sWorkerColor"].ToString();
                                    if (string.IsNullOrEmpty(str5))
                                    {
                                        str5 = "pink";
                                    }
                                }
                                catch
                                {
                                    str5 = "";
                                }
                            }
                            if (ePeriod == ePeriod_t.Day)
                            {
                                int num15 = 0;
                                int index = -1;
                                try
                                {
                                    index = this._lstBoardActivitiesIndex.IndexOf((num12.ToString() + ";" + num14.ToString() + ";" + num11.ToString() + ";" + num2.ToString()));
                                }
                                catch
                                {
                                }
                                if (index > -1)
                                {
                                    CActvBoardLineHeader header3 = (CActvBoardLineHeader) this._lstBoardActivities[index];
                                    for (int m = 0; m < num41; m++)
                                    {
                                        bool flag16 = false;
                                        for (DateTime time24 = (this._dtDate.AddHours((double) this._iWorkingHoursStart) < time22) ? time22 : this._dtDate.AddHours((double) this._iWorkingHoursStart); !flag16 && (time24 < ((time23 < this._dtDate.AddHours((double) this._iWorkingHoursEnd)) ? time23 : this._dtDate.AddHours((double) this._iWorkingHoursEnd))); time24 = time24.AddMinutes((double) this._iActvInterval))
                                        {
                                            TimeSpan span10 = time24 - this._dtDate.AddHours((double) this._iWorkingHoursStart);
                                            int num31 = ((span10.Hours * 60) + span10.Minutes) / this._iActvInterval;
                                            flag16 = num15 >= header3.lstLines.Count;
                                            if (!flag16)
                                            {
                                                CActvBoardLine line3 = header3.lstLines[num15];
                                                CActvBoardCell cell3 = (CActvBoardCell) line3.lstActvBoardCells[num31];
                                                while (!cell3.bIsEmpty && !flag16)
                                                {
                                                    num15++;
                                                    try
                                                    {
                                                        line3 = header3.lstLines[num15];
                                                        cell3 = (CActvBoardCell) line3.lstActvBoardCells[num31];
                                                    }
                                                    catch
                                                    {
                                                        flag16 = true;
                                                    }
                                                }
                                                if (!flag16)
                                                {
                                                    line3.bEmpty = false;
                                                    cell3.iItemId = iItemId;
                                                    cell3.iOrderId = iOrderId;
                                                    cell3.iAddsLineId = num5;
                                                    cell3.iReservationLineId = iReservationLineId;
                                                    cell3.iIndex = num9;
                                                    cell3.iActivityItemId = num12;
                                                    cell3.iActivityId = num14;
                                                    cell3.iExtraId = num36;
                                                    cell3.iQty = num41;
                                                    cell3.iAddsQty = num44;
                                                    cell3.dtStart = time22;
                                                    cell3.dtEnd = time23;
                                                    cell3.dtOrderStart = time5;
                                                    cell3.dtOrderEnd = time6;
                                                    cell3.sClientName = str2;
                                                    cell3.iOrderFlag = num3;
                                                    cell3.bVIP = flag6;
                                                    cell3.sExtraDesc = str3;
                                                    cell3.sWorkerName = str4;
                                                    cell3.sWorkerColor = str5;
                                                    cell3.iActivityType = num8;
                                                    cell3.iTreatId = num20;
                                                    cell3.iWorkerId = num29;
                                                    cell3.bCoupon = flag2;
                                                    cell3.bCouponRecieved = flag3;
                                                    cell3.bPaid = flag4;
                                                    cell3.iRoomStatus = num7;
                                                    cell3.sRemark = str9;
                                                    cell3.sAddsRemark = str10;
                                                    CActvBoardCell cell4 = null;
                                                    for (int n = num31; (n > 0) && (cell4 == null); n--)
                                                    {
                                                        if (!((CActvBoardCell) line3.lstActvBoardCells[n - 1]).bSkipThisCellOnXmlCreate)
                                                        {
                                                            cell4 = (CActvBoardCell) line3.lstActvBoardCells[n - 1];
                                                        }
                                                    }
                                                    if ((cell4 != null) && this.IsSameActivityCell(cell3, cell4))
                                                    {
                                                        cell4.iColspan++;
                                                        cell3.bSkipThisCellOnXmlCreate = true;
                                                    }
                                                }
                                                else
                                                {
                                                    CMsg.Show(this._Token, "Double Booking!!!, Reservation No.:" + iOrderId.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                                }
                                            }
                                            else
                                            {
                                                CMsg.Show(this._Token, "Double Booking!!!, Reservation No.:" + iOrderId.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    string str18 = this._mdb.Msg(0x169, this._Token.eLang);
                                    str18 = str18.Replace("@iOrderId", iOrderId.ToString());
                                    CMsg.Show(this._Token, str18, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                }
                            }
                            else
                            {
                                int num16 = 0;
                                int num17 = -1;
                                num17 = this._lstBoardActivitiesIndex.IndexOf((num12.ToString() + ";" + num14.ToString() + ";" + num11.ToString() + ";" + num2.ToString()));
                                if (num17 > -1)
                                {
                                    CActvBoardLineHeader header2 = (CActvBoardLineHeader) this._lstBoardActivities[num17];
                                    for (int j = 0; j < num41; j++)
                                    {
                                        for (DateTime time14 = (this._dtStart < time22) ? time22 : this._dtStart; time14 <= ((time23 <= this._dtEnd) ? time23 : this._dtEnd); time14 = time14.AddDays(1.0))
                                        {
                                            TimeSpan span4 = time14 - this._dtStart;
                                            int days = span4.Days;
                                            CActvBoardCell cell2 = (CActvBoardCell) header2.lstLines[num16].lstActvBoardCells[days];
                                            if (!flag)
                                            {
                                                cell2.iItemId = iItemId;
                                                cell2.iActivityItemId = num12;
                                                cell2.iActivityId = num14;
                                                cell2.iQty = Convert.ToInt16(cell2.iQty + 1);
                                                if (cell2.iQty == 1)
                                                {
                                                    cell2.iRoomStatus = num7;
                                                }
                                                else
                                                {
                                                    cell2.iRoomStatus = (num7 < cell2.iRoomStatus) ? num7 : cell2.iRoomStatus;
                                                }
                                            }
                                            else
                                            {
                                                cell2.bHasQuptation = true;
                                                if (cell2.sQuotationOrderIds.Length > 0)
                                                {
                                                    cell2.sQuotationOrderIds = cell2.sQuotationOrderIds + ";";
                                                }
                                                cell2.sQuotationOrderIds = cell2.sQuotationOrderIds + iOrderId.ToString();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    string str19 = this._mdb.Msg(0x169, this._Token.eLang);
                                    str19 = str19.Replace("@iOrderId", iOrderId.ToString());
                                    CMsg.Show(this._Token, str19, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                }
                            }
                        }
                    }
                }
                catch (Exception exception2)
                {
                    isRoom = false;
                    CLogger.LogErr("CActvBoard.FillDataStruct_SchedActv.2", exception2);
                }
            }
            catch (Exception exception)
            {
                isRoom = false;
                CLogger.LogErr("CActvBoard.FillDataStruct_SchedActv", exception);
            }
            return isRoom;
        }

        public string sXml(short iDeptId, bool bShowGrid, int iGridLineHeight, bool bClrByAttendant, int a_iWalkInCustomer, eActvBoardDisplay_t eActvBoardDisplay, bool Force)
        {
            string selectStatement;
            DataSet set3;
            bool flag = true;
            string str = "";
            try
            {
                if (this._ePeriod != ePeriod_t.Month)
                {
                    flag = this.FillDataStruct_Empty(iDeptId, this._ePeriod);
                    if (!flag)
                    {
                        return "";
                    }
                    flag = this.FillDataStruct_SchedActv(iDeptId, this._ePeriod, Force);
                    if (!flag)
                    {
                        return "";
                    }
                    XmlDocument document = new XmlDocument();
                    XmlDeclaration newChild = document.CreateXmlDeclaration("1.0", "utf-8", null);
                    XmlElement element = document.CreateElement("root");
                    document.InsertBefore(newChild, document.DocumentElement);
                    document.AppendChild(element);
                    XmlElement element2;
                    XmlElement element5;
                    XmlElement element6;
                    XmlElement element7;
                    XmlElement element8;
                    XmlElement element9;
                    XmlElement element10;
                    XmlElement node = document.CreateElement("ePeriod");
                    XmlText text = document.CreateTextNode(((int) this._ePeriod).ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("iLang");
                    text = document.CreateTextNode(((int) this._Token.eLang).ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("iRowsCount");
                    text = document.CreateTextNode(this._lstBoardActivities.Count.ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("bShowGrid");
                    text = document.CreateTextNode(bShowGrid ? "1" : "0");
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("iGridLineHeight");
                    text = document.CreateTextNode(iGridLineHeight.ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("bGridLineHeight");
                    text = document.CreateTextNode((iGridLineHeight == 0x1b) ? "1" : "0");
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("bClrByAttendant");
                    text = document.CreateTextNode(bClrByAttendant ? "1" : "0");
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("iActvInterval");
                    text = document.CreateTextNode(this._iActvInterval.ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    if (eActvBoardDisplay == eActvBoardDisplay_t.Draft)
                    {
                        if (this._ePeriod == ePeriod_t.Day)
                        {
                            for (DateTime time = this._dtStart; time < this._dtEnd; time = time.AddMinutes((double) this._iActvInterval))
                            {
                                element5 = document.CreateElement("Hour");
                                element.AppendChild(element5);
                                node = document.CreateElement("iHour");
                                text = document.CreateTextNode(time.Hour.ToString());
                                node.AppendChild(text);
                                element5.AppendChild(node);
                                node = document.CreateElement("iMinutes");
                                text = document.CreateTextNode(time.Minute.ToString());
                                node.AppendChild(text);
                                element5.AppendChild(node);
                            }
                        }
                        if (this._ePeriod == ePeriod_t.Day)
                        {
                            for (int i = 0; i < this._lstBoardActivities.Count; i++)
                            {
                                CActvBoardLineHeader header = (CActvBoardLineHeader) this._lstBoardActivities[i];
                                element2 = document.CreateElement("Table");
                                element.AppendChild(element2);
                                node = document.CreateElement("iItemId");
                                text = document.CreateTextNode(header.iItemId.ToString());
                                node.AppendChild(text);
                                element2.AppendChild(node);
                                node = document.CreateElement("iActivityItemId");
                                text = document.CreateTextNode(header.iItemId.ToString());
                                node.AppendChild(text);
                                element2.AppendChild(node);
                                node = document.CreateElement("iActivityId");
                                text = document.CreateTextNode(header.iActivityId.ToString());
                                node.AppendChild(text);
                                element2.AppendChild(node);
                                node = document.CreateElement("sDesc");
                                text = document.CreateTextNode(header.sDesc.ToString());
                                node.AppendChild(text);
                                element2.AppendChild(node);
                                node = document.CreateElement("iQty");
                                text = document.CreateTextNode(header.iQty.ToString());
                                node.AppendChild(text);
                                element2.AppendChild(node);
                                node = document.CreateElement("iRowDisplay");
                                text = document.CreateTextNode(header.iRowDisplay.ToString());
                                node.AppendChild(text);
                                element2.AppendChild(node);
                                node = document.CreateElement("iSubItemId");
                                text = document.CreateTextNode(header.iSubItemId.ToString());
                                node.AppendChild(text);
                                element2.AppendChild(node);
                                node = document.CreateElement("iRoomId");
                                text = document.CreateTextNode(header.iRoomId.ToString());
                                node.AppendChild(text);
                                element2.AppendChild(node);
                                node = document.CreateElement("bIsEven");
                                text = document.CreateTextNode(header.bIsEven ? "1" : "0");
                                node.AppendChild(text);
                                element2.AppendChild(node);
                                for (int n = 0; n < header.lstLines.Count; n++)
                                {
                                    CActvBoardLine line = header.lstLines[n];
                                    element6 = document.CreateElement("QtyLine");
                                    element2.AppendChild(element6);
                                    node = document.CreateElement("iQtyLine");
                                    text = document.CreateTextNode(line.iQtyLine.ToString());
                                    node.AppendChild(text);
                                    element6.AppendChild(node);
                                    node = document.CreateElement("bEmpty");
                                    text = document.CreateTextNode(line.bEmpty ? "1" : "0");
                                    node.AppendChild(text);
                                    element6.AppendChild(node);
                                    for (int num5 = 0; num5 < line.lstActvBoardCells.Count; num5++)
                                    {
                                        CActvBoardCell cell = (CActvBoardCell) line.lstActvBoardCells[num5];
                                        if (!cell.bSkipThisCellOnXmlCreate)
                                        {
                                            element5 = document.CreateElement("Hour");
                                            element6.AppendChild(element5);
                                            node = document.CreateElement("iHour");
                                            text = document.CreateTextNode(cell.iHour.ToString());
                                            node.AppendChild(text);
                                            element5.AppendChild(node);
                                            node = document.CreateElement("iMinutes");
                                            text = document.CreateTextNode(cell.iMinutes.ToString());
                                            node.AppendChild(text);
                                            element5.AppendChild(node);
                                            node = document.CreateElement("bIsEmpty");
                                            text = document.CreateTextNode(cell.bIsEmpty ? "1" : "0");
                                            node.AppendChild(text);
                                            element5.AppendChild(node);
                                            node = document.CreateElement("iColspan");
                                            text = document.CreateTextNode(cell.iColspan.ToString());
                                            node.AppendChild(text);
                                            element5.AppendChild(node);
                                            if (!cell.bIsEmpty)
                                            {
                                                node = document.CreateElement("iItemId");
                                                text = document.CreateTextNode(cell.iItemId.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("iOrderId");
                                                text = document.CreateTextNode(cell.iOrderId.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("iAddsLineId");
                                                text = document.CreateTextNode(cell.iAddsLineId.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("iReservationLineId");
                                                text = document.CreateTextNode(cell.iReservationLineId.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("iIndex");
                                                text = document.CreateTextNode(cell.iIndex.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("iActivityItemId");
                                                text = document.CreateTextNode(cell.iActivityItemId.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("iActivityId");
                                                text = document.CreateTextNode(cell.iActivityId.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("iExtraId");
                                                text = document.CreateTextNode(cell.iExtraId.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("iQty");
                                                text = document.CreateTextNode(cell.iQty.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("iAddsQty");
                                                text = document.CreateTextNode(cell.iAddsQty.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("dtStart");
                                                text = document.CreateTextNode(cell.dtStart.ToShortDateString() + " " + cell.dtStart.ToShortTimeString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("dtEnd");
                                                text = document.CreateTextNode(cell.dtEnd.ToShortDateString() + " " + cell.dtEnd.ToShortTimeString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("dtOrderStart");
                                                text = document.CreateTextNode(cell.dtOrderStart.ToShortDateString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("dtOrderEnd");
                                                text = document.CreateTextNode(cell.dtOrderEnd.ToShortDateString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("bCoupon");
                                                text = document.CreateTextNode(cell.bCoupon ? "1" : "0");
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("bCouponRecieved");
                                                text = document.CreateTextNode(cell.bCouponRecieved ? "1" : "0");
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("bPaid");
                                                text = document.CreateTextNode(cell.bPaid ? "1" : "0");
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("iRoomStatus");
                                                text = document.CreateTextNode(cell.iRoomStatus.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                string sMsg = this._Token.Dictionary.Translate("ReservationNo", this._Token.eLang) + ": " + cell.iOrderId.ToString();
                                                sMsg = sMsg + "\n" + this._Token.Dictionary.Translate("ClientName", this._Token.eLang) + ": " + cell.sClientName;
                                                if ((cell.sExtraDesc != null) && (cell.sExtraDesc.Length > 0))
                                                {
                                                    sMsg = sMsg + "\n" + this._Token.Dictionary.Translate("Service", this._Token.eLang) + ": " + cell.sExtraDesc;
                                                }
                                                if ((cell.sAddsRemark != null) && (cell.sAddsRemark.Length > 0))
                                                {
                                                    sMsg = sMsg + "\n" + this._Token.Dictionary.Translate("Remark", this._Token.eLang) + ": " + cell.sAddsRemark;
                                                }
                                                if ((cell.sTreatDesc != null) && (cell.sTreatDesc.Length > 0))
                                                {
                                                    sMsg = sMsg + "\n" + this._Token.Dictionary.Translate("ClientName", this._Token.eLang) + ": " + cell.sTreatDesc;
                                                }
                                                if ((cell.sWorkerName != null) && (cell.sWorkerName.Length > 0))
                                                {
                                                    sMsg = sMsg + "\n" + this._Token.Dictionary.Translate("attendant", this._Token.eLang) + ": " + cell.sWorkerName;
                                                }
                                                if ((cell.sRemark != null) && (cell.sRemark.Length > 0))
                                                {
                                                    sMsg = sMsg + "\n" + this._Token.Dictionary.Translate("Remark", this._Token.eLang) + ": " + cell.sRemark;
                                                }
                                                node = document.CreateElement("sTitle");
                                                text = document.CreateTextNode(sMsg);
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("sClientName");
                                                text = document.CreateTextNode(cell.sClientName);
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("iFlag");
                                                text = document.CreateTextNode(cell.iOrderFlag.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("bVIP");
                                                text = document.CreateTextNode(cell.bVIP ? "1" : "0");
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                bool flag2 = ((cell.sRemark != null) && (cell.sRemark.Length > 0)) || ((cell.sAddsRemark != null) && (cell.sAddsRemark.Length > 0));
                                                node = document.CreateElement("bHasRemark");
                                                text = document.CreateTextNode(flag2 ? "1" : "0");
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("sWorkerColor");
                                                text = document.CreateTextNode((cell.sWorkerColor == null) ? "" : cell.sWorkerColor);
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("bWorkerColor");
                                                text = document.CreateTextNode(((cell.sWorkerColor != null) && (cell.sWorkerColor.Length > 0)) ? "1" : "0");
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                int num6;
                                                Math.DivRem(cell.iOrderId, 50, out num6);
                                                string str2 = num6.ToString();
                                                if (str2.Length == 1)
                                                {
                                                    str2 = "0" + str2;
                                                }
                                                node = document.CreateElement("sColor");
                                                text = document.CreateTextNode(str2);
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                bool flag3 = false;
                                                if (((cell.iActivityType & 2) > 0) && (cell.iTreatId == 0))
                                                {
                                                    flag3 = true;
                                                }
                                                else if (((cell.iActivityType & 4) > 0) && (cell.iWorkerId == 0))
                                                {
                                                    flag3 = true;
                                                }
                                                else if (((cell.iActivityType & 8) > 0) && (cell.iWorkerId == 0))
                                                {
                                                    flag3 = true;
                                                }
                                                else if (((cell.iActivityType & 0x10) > 0) && (cell.iWorkerId == 0))
                                                {
                                                    flag3 = true;
                                                }
                                                node = document.CreateElement("bMarkMissing");
                                                text = document.CreateTextNode(flag3 ? "1" : "0");
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            for (int j = 0; j < this._lstBoardActivities.Count; j++)
                            {
                                CActvBoardLineHeader header3 = (CActvBoardLineHeader) this._lstBoardActivities[j];
                                element2 = document.CreateElement("Table");
                                element.AppendChild(element2);
                                node = document.CreateElement("iItemId");
                                text = document.CreateTextNode(header3.iItemId.ToString());
                                node.AppendChild(text);
                                element2.AppendChild(node);
                                node = document.CreateElement("iActivityItemId");
                                text = document.CreateTextNode(header3.iItemId.ToString());
                                node.AppendChild(text);
                                element2.AppendChild(node);
                                node = document.CreateElement("iActivityId");
                                text = document.CreateTextNode(header3.iActivityId.ToString());
                                node.AppendChild(text);
                                element2.AppendChild(node);
                                node = document.CreateElement("sDesc");
                                text = document.CreateTextNode(header3.sDesc.ToString());
                                node.AppendChild(text);
                                element2.AppendChild(node);
                                node = document.CreateElement("iQty");
                                text = document.CreateTextNode(header3.iQty.ToString());
                                node.AppendChild(text);
                                element2.AppendChild(node);
                                node = document.CreateElement("iSubItemId");
                                text = document.CreateTextNode(header3.iSubItemId.ToString());
                                node.AppendChild(text);
                                element2.AppendChild(node);
                                node = document.CreateElement("iRoomId");
                                text = document.CreateTextNode(header3.iRoomId.ToString());
                                node.AppendChild(text);
                                element2.AppendChild(node);
                                node = document.CreateElement("bIsEven");
                                text = document.CreateTextNode(header3.bIsEven ? "1" : "0");
                                node.AppendChild(text);
                                element2.AppendChild(node);
                                for (int num8 = 0; num8 < 1; num8++)
                                {
                                    CActvBoardLine line2 = header3.lstLines[num8];
                                    element6 = document.CreateElement("QtyLine");
                                    element2.AppendChild(element6);
                                    node = document.CreateElement("iQtyLine");
                                    text = document.CreateTextNode(line2.iQtyLine.ToString());
                                    node.AppendChild(text);
                                    element6.AppendChild(node);
                                    for (int num9 = 0; num9 < line2.lstActvBoardCells.Count; num9++)
                                    {
                                        CActvBoardCell cell2 = (CActvBoardCell) line2.lstActvBoardCells[num9];
                                        element5 = document.CreateElement("Day");
                                        element6.AppendChild(element5);
                                        node = document.CreateElement("dtDate");
                                        XmlText text2 = document.CreateTextNode(this._dtStart.AddDays((double) num9).ToShortDateString());
                                        node.AppendChild(text2);
                                        element5.AppendChild(node);
                                        node = document.CreateElement("bIsEmpty");
                                        text = document.CreateTextNode(cell2.bIsEmpty ? "1" : "0");
                                        node.AppendChild(text);
                                        element5.AppendChild(node);
                                        node = document.CreateElement("bHasQuptation");
                                        text = document.CreateTextNode(cell2.bHasQuptation ? "1" : "0");
                                        node.AppendChild(text);
                                        element5.AppendChild(node);
                                        node = document.CreateElement("sQuotationOrderIds");
                                        text = document.CreateTextNode(cell2.sQuotationOrderIds);
                                        node.AppendChild(text);
                                        element5.AppendChild(node);
                                        if (!cell2.bIsEmpty)
                                        {
                                            node = document.CreateElement("iItemId");
                                            text = document.CreateTextNode(cell2.iItemId.ToString());
                                            node.AppendChild(text);
                                            element5.AppendChild(node);
                                            node = document.CreateElement("iIndex");
                                            text = document.CreateTextNode(cell2.iIndex.ToString());
                                            node.AppendChild(text);
                                            element5.AppendChild(node);
                                            node = document.CreateElement("iActivityItemId");
                                            text = document.CreateTextNode(cell2.iActivityItemId.ToString());
                                            node.AppendChild(text);
                                            element5.AppendChild(node);
                                            node = document.CreateElement("iActivityId");
                                            text = document.CreateTextNode(cell2.iActivityId.ToString());
                                            node.AppendChild(text);
                                            element5.AppendChild(node);
                                            node = document.CreateElement("iQty");
                                            text = document.CreateTextNode(cell2.iQty.ToString());
                                            node.AppendChild(text);
                                            element5.AppendChild(node);
                                            node = document.CreateElement("iRoomStatus");
                                            text = document.CreateTextNode(cell2.iRoomStatus.ToString());
                                            node.AppendChild(text);
                                            element5.AppendChild(node);
                                        }
                                    }
                                }
                            }
                        }
                        if (this._ePeriod == ePeriod_t.Day)
                        {
                            element7 = document.CreateElement("Totals");
                            element.AppendChild(element7);
                            CActvBoardLine line4 = new CActvBoardLine {
                                lstActvBoardCells = new ArrayList()
                            };
                            for (DateTime time3 = this._dtStart; time3 < this._dtEnd; time3 = time3.AddMinutes((double) this._iActvInterval))
                            {
                                CActvBoardCell item = new CActvBoardCell();
                                line4.lstActvBoardCells.Add(item);
                            }
                            for (int k = 0; k < this._lstBoardActivities.Count; k++)
                            {
                                CActvBoardLineHeader header4 = (CActvBoardLineHeader) this._lstBoardActivities[k];
                                for (int num13 = 0; num13 < header4.lstLines.Count; num13++)
                                {
                                    CActvBoardLine line5 = header4.lstLines[num13];
                                    for (int num14 = 0; num14 < line5.lstActvBoardCells.Count; num14++)
                                    {
                                        CActvBoardCell cell3 = (CActvBoardCell) line5.lstActvBoardCells[num14];
                                        if (!cell3.bIsEmpty)
                                        {
                                            ((CActvBoardCell) line4.lstActvBoardCells[num14]).iQty++;
                                        }
                                    }
                                }
                            }
                            for (int m = 0; m < line4.lstActvBoardCells.Count; m++)
                            {
                                element5 = document.CreateElement("Hour");
                                element7.AppendChild(element5);
                                node = document.CreateElement("iQty");
                                text = document.CreateTextNode(((CActvBoardCell) line4.lstActvBoardCells[m]).iQty.ToString());
                                node.AppendChild(text);
                                element5.AppendChild(node);
                            }
                        }
                        else
                        {
                            element7 = document.CreateElement("Totals");
                            element.AppendChild(element7);
                            CActvBoardLine line6 = new CActvBoardLine {
                                lstActvBoardCells = new ArrayList()
                            };
                            for (DateTime time4 = this._dtStart; time4 <= this._dtEnd; time4 = time4.AddDays(1.0))
                            {
                                CActvBoardCell cell4 = new CActvBoardCell();
                                line6.lstActvBoardCells.Add(cell4);
                            }
                            for (int num16 = 0; num16 < this._lstBoardActivities.Count; num16++)
                            {
                                CActvBoardLineHeader header5 = (CActvBoardLineHeader) this._lstBoardActivities[num16];
                                for (int num17 = 0; num17 < header5.lstLines.Count; num17++)
                                {
                                    CActvBoardLine line7 = header5.lstLines[num17];
                                    for (int num18 = 0; num18 < line7.lstActvBoardCells.Count; num18++)
                                    {
                                        CActvBoardCell cell5 = (CActvBoardCell) line7.lstActvBoardCells[num18];
                                        if (!cell5.bIsEmpty)
                                        {
                                            ((CActvBoardCell) line6.lstActvBoardCells[num18]).iQty += cell5.iQty;
                                        }
                                    }
                                }
                            }
                            for (int num15 = 0; num15 < line6.lstActvBoardCells.Count; num15++)
                            {
                                element5 = document.CreateElement("Hour");
                                element7.AppendChild(element5);
                                node = document.CreateElement("iQty");
                                text = document.CreateTextNode(((CActvBoardCell) line6.lstActvBoardCells[num15]).iQty.ToString());
                                node.AppendChild(text);
                                element5.AppendChild(node);
                            }
                        }
                    }
                    else if (this._ePeriod == ePeriod_t.Day)
                    {
                        int num19 = -1;
                        for (DateTime time5 = this._dtStart; time5 < this._dtEnd; time5 = time5.AddMinutes((double) this._iActvInterval))
                        {
                            element5 = document.CreateElement("Hour");
                            element.AppendChild(element5);
                            node = document.CreateElement("iHour");
                            text = document.CreateTextNode(time5.Hour.ToString());
                            node.AppendChild(text);
                            element5.AppendChild(node);
                            node = document.CreateElement("iMinutes");
                            text = document.CreateTextNode(time5.Minute.ToString());
                            node.AppendChild(text);
                            element5.AppendChild(node);
                            num19++;
                            for (int num20 = 0; num20 < this._lstBoardActivities.Count; num20++)
                            {
                                CActvBoardLineHeader header6 = (CActvBoardLineHeader) this._lstBoardActivities[num20];
                                for (int num21 = 0; num21 < header6.lstLines.Count; num21++)
                                {
                                    element8 = document.CreateElement("Activity");
                                    element5.AppendChild(element8);
                                    node = document.CreateElement("iItemId");
                                    text = document.CreateTextNode(header6.iItemId.ToString());
                                    node.AppendChild(text);
                                    element8.AppendChild(node);
                                    node = document.CreateElement("iActivityItemId");
                                    text = document.CreateTextNode(header6.iItemId.ToString());
                                    node.AppendChild(text);
                                    element8.AppendChild(node);
                                    node = document.CreateElement("iActivityId");
                                    text = document.CreateTextNode(header6.iActivityId.ToString());
                                    node.AppendChild(text);
                                    element8.AppendChild(node);
                                    node = document.CreateElement("bIsEven");
                                    text = document.CreateTextNode(header6.bIsEven ? "1" : "0");
                                    node.AppendChild(text);
                                    element8.AppendChild(node);
                                    CActvBoardCell cell6 = (CActvBoardCell) header6.lstLines[num21].lstActvBoardCells[num19];
                                    if (!cell6.bSkipThisCellOnXmlCreate)
                                    {
                                        element9 = document.CreateElement("Cell");
                                        element8.AppendChild(element9);
                                        node = document.CreateElement("bIsEmpty");
                                        text = document.CreateTextNode(cell6.bIsEmpty ? "1" : "0");
                                        node.AppendChild(text);
                                        element9.AppendChild(node);
                                        node = document.CreateElement("iRowspan");
                                        text = document.CreateTextNode(cell6.iColspan.ToString());
                                        node.AppendChild(text);
                                        element9.AppendChild(node);
                                        if (!cell6.bIsEmpty)
                                        {
                                            node = document.CreateElement("iItemId");
                                            text = document.CreateTextNode(cell6.iItemId.ToString());
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            node = document.CreateElement("iOrderId");
                                            text = document.CreateTextNode(cell6.iOrderId.ToString());
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            node = document.CreateElement("iAddsLineId");
                                            text = document.CreateTextNode(cell6.iAddsLineId.ToString());
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            node = document.CreateElement("iReservationLineId");
                                            text = document.CreateTextNode(cell6.iReservationLineId.ToString());
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            node = document.CreateElement("iIndex");
                                            text = document.CreateTextNode(cell6.iIndex.ToString());
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            node = document.CreateElement("iActivityItemId");
                                            text = document.CreateTextNode(cell6.iActivityItemId.ToString());
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            node = document.CreateElement("iActivityId");
                                            text = document.CreateTextNode(cell6.iActivityId.ToString());
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            node = document.CreateElement("iExtraId");
                                            text = document.CreateTextNode(cell6.iExtraId.ToString());
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            node = document.CreateElement("iQty");
                                            text = document.CreateTextNode(cell6.iQty.ToString());
                                            node.AppendChild(text);
                                            element5.AppendChild(node);
                                            node = document.CreateElement("iAddsQty");
                                            text = document.CreateTextNode(cell6.iAddsQty.ToString());
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            node = document.CreateElement("dtStart");
                                            text = document.CreateTextNode(cell6.dtStart.ToShortDateString() + " " + cell6.dtStart.ToShortTimeString());
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            node = document.CreateElement("dtEnd");
                                            text = document.CreateTextNode(cell6.dtEnd.ToShortDateString() + " " + cell6.dtEnd.ToShortTimeString());
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            node = document.CreateElement("dtOrderStart");
                                            text = document.CreateTextNode(cell6.dtOrderStart.ToShortDateString());
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            node = document.CreateElement("dtOrderEnd");
                                            text = document.CreateTextNode(cell6.dtOrderEnd.ToShortDateString());
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            node = document.CreateElement("bCoupon");
                                            text = document.CreateTextNode(cell6.bCoupon ? "1" : "0");
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            node = document.CreateElement("bCouponRecieved");
                                            text = document.CreateTextNode(cell6.bCouponRecieved ? "1" : "0");
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            node = document.CreateElement("bPaid");
                                            text = document.CreateTextNode(cell6.bPaid ? "1" : "0");
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            node = document.CreateElement("iRoomStatus");
                                            text = document.CreateTextNode(cell6.iRoomStatus.ToString());
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            string str3 = this._Token.Dictionary.Translate("ReservationNo", this._Token.eLang) + ": " + cell6.iOrderId.ToString();
                                            str3 = str3 + "\n" + this._Token.Dictionary.Translate("ClientName", this._Token.eLang) + ": " + cell6.sClientName;
                                            if ((cell6.sExtraDesc != null) && (cell6.sExtraDesc.Length > 0))
                                            {
                                                str3 = str3 + "\n" + this._Token.Dictionary.Translate("Service", this._Token.eLang) + ": " + cell6.sExtraDesc;
                                            }
                                            if ((cell6.sAddsRemark != null) && (cell6.sAddsRemark.Length > 0))
                                            {
                                                str3 = str3 + "\n" + this._Token.Dictionary.Translate("Remark", this._Token.eLang) + ": " + cell6.sAddsRemark;
                                            }
                                            if ((cell6.sTreatDesc != null) && (cell6.sTreatDesc.Length > 0))
                                            {
                                                str3 = str3 + "\n" + this._Token.Dictionary.Translate("ClientName", this._Token.eLang) + ": " + cell6.sTreatDesc;
                                            }
                                            if ((cell6.sWorkerName != null) && (cell6.sWorkerName.Length > 0))
                                            {
                                                str3 = str3 + "\n" + this._Token.Dictionary.Translate("attendant", this._Token.eLang) + ": " + cell6.sWorkerName;
                                            }
                                            if ((cell6.sRemark != null) && (cell6.sRemark.Length > 0))
                                            {
                                                str3 = str3 + "\n" + this._Token.Dictionary.Translate("Remark", this._Token.eLang) + ": " + cell6.sRemark;
                                            }
                                            node = document.CreateElement("sTitle");
                                            text = document.CreateTextNode(str3);
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            node = document.CreateElement("sClientName");
                                            text = document.CreateTextNode(cell6.sClientName);
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            node = document.CreateElement("iFlag");
                                            text = document.CreateTextNode(cell6.iOrderFlag.ToString());
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            node = document.CreateElement("bVIP");
                                            text = document.CreateTextNode(cell6.bVIP ? "1" : "0");
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            bool flag4 = ((cell6.sRemark != null) && (cell6.sRemark.Length > 0)) || ((cell6.sAddsRemark != null) && (cell6.sAddsRemark.Length > 0));
                                            node = document.CreateElement("bHasRemark");
                                            text = document.CreateTextNode(flag4 ? "1" : "0");
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            node = document.CreateElement("sWorkerColor");
                                            text = document.CreateTextNode((cell6.sWorkerColor == null) ? "" : cell6.sWorkerColor);
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            node = document.CreateElement("bWorkerColor");
                                            text = document.CreateTextNode(((cell6.sWorkerColor != null) && (cell6.sWorkerColor.Length > 0)) ? "1" : "0");
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            int num22;
                                            Math.DivRem(cell6.iOrderId, 50, out num22);
                                            string str4 = num22.ToString();
                                            if (str4.Length == 1)
                                            {
                                                str4 = "0" + str4;
                                            }
                                            node = document.CreateElement("sColor");
                                            text = document.CreateTextNode(str4);
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                            bool flag5 = false;
                                            if (((cell6.iActivityType & 2) > 0) && (cell6.iTreatId == 0))
                                            {
                                                flag5 = true;
                                            }
                                            else if (((cell6.iActivityType & 4) > 0) && (cell6.iWorkerId == 0))
                                            {
                                                flag5 = true;
                                            }
                                            else if (((cell6.iActivityType & 8) > 0) && (cell6.iWorkerId == 0))
                                            {
                                                flag5 = true;
                                            }
                                            else if (((cell6.iActivityType & 0x10) > 0) && (cell6.iWorkerId == 0))
                                            {
                                                flag5 = true;
                                            }
                                            node = document.CreateElement("bMarkMissing");
                                            text = document.CreateTextNode(flag5 ? "1" : "0");
                                            node.AppendChild(text);
                                            element9.AppendChild(node);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    string sDayRemark = "";
                    if (this._ePeriod == ePeriod_t.Day)
                    {
                        selectStatement = "select sRemark from tblRemarks where iItemId = @iItemId and iRefType = " + 5.ToString() + " and iRefId = @idt";
                        short iItemId = this._Token.bHeadOffice ? this._Token.iParentItemId : this._Token.iItemId;
                        selectStatement = selectStatement.Replace("@iItemId", iItemId.ToString());
                        selectStatement = selectStatement.Replace("@idt", EZMisc.CMisc.ToInt32(this._dtDate).ToString());
                        sDayRemark = this._mdb.ExecuteScaler(selectStatement);
                        if (sDayRemark == null)
                        {
                            sDayRemark = "";
                        }
                        sDayRemark = sDayRemark.Replace("\n", "~");
                        string[] strArray = sDayRemark.Split(new char[] { Convert.ToChar("~") });
                        for (int num24 = 0; num24 < strArray.Length; num24++)
                        {
                            element10 = document.CreateElement("DayRemark");
                            element.AppendChild(element10);
                            node = document.CreateElement("Line");
                            text = document.CreateTextNode(strArray[num24]);
                            node.AppendChild(text);
                            element10.AppendChild(node);
                        }
                    }
                    str = document.OuterXml;
                }
                else
                {
                    str = this.xmlBoard_MonthSummary(iDeptId, bShowGrid, iGridLineHeight);
                }
                if (flag)
                {
                    if (this._Token.eAppMode == AppMode.WebApp)
                    {
                        set3 = this._InMemoryList.dvNotScheduled(this._Token.bHeadOffice, this._Token.iItemId, this._dtDate, iDeptId);
                    }
                    else
                    {
                        selectStatement = this._mdb.SQLQuery("ActivityMgr").Split(new char[] { '~' })[2];
                        selectStatement = selectStatement.Replace("@bHeadOffice", this._Token.bHeadOffice ? "1" : "0");
                        selectStatement = selectStatement.Replace("@iItemId", this._Token.iItemId.ToString());
                        selectStatement = selectStatement.Replace("@dtNow", EZCommon.dt.Now().AddDays(-1.0).ToString("yyyy-MM-dd"));
                        selectStatement = selectStatement.Replace("@iWalkInCustomer", a_iWalkInCustomer.ToString());
                        if (this._ePeriod == ePeriod_t.Day)
                        {
                            selectStatement = selectStatement.Replace("@dtStart", this._dtDate.ToString("yyyy-MM-dd"));
                            selectStatement = selectStatement.Replace("@dtEnd", this._dtDate.AddDays(1.0).ToString("yyyy-MM-dd"));
                        }
                        else
                        {
                            selectStatement = selectStatement.Replace("@dtStart", this._dtStart.ToString("yyyy-MM-dd"));
                            selectStatement = selectStatement.Replace("@dtEnd", this._dtEnd.AddDays(1.0).ToString("yyyy-MM-dd"));
                        }
                        selectStatement = selectStatement.Replace("@iDeptId", iDeptId.ToString());
                        set3 = this._mdb.ds(selectStatement);
                        for (int num25 = 0; num25 < set3.Tables[0].Rows.Count; num25++)
                        {
                            DataRow row = set3.Tables[0].Rows[num25];
                            if (row["sClientName"].ToString() == "")
                            {
                                int num26 = Convert.ToInt32(row["iClientId"]);
                                CClientLight light2 = new CClientLight(this._Token.iParentItemId, new EZdb.CDBInterface(this._mdb));
                                light2.iClientId = num26;
                                row["sClientName"] = light2.sFullName;
                                row["sTels"] = light2.sTel1;
                            }
                        }
                    }
                    string sNotScheduledXml = set3.GetXml();
                    StringBuilder builder = new StringBuilder();
                    builder.Append(str);
                    builder.Replace("</root>", "");
                    builder.Append(sNotScheduledXml);
                    builder.Append("</root>");
                    return builder.ToString();
                }
            }
            catch (Exception exception)
            {
                CLogger.LogErr("CActivitiesBoard.sXml", exception);
                str = "";
            }
            return str;
        }

        public string sXmlHeader(ePeriod_t ePeriod)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                XmlDeclaration newChild = document.CreateXmlDeclaration("1.0", "utf-8", null);
                int num = 1;
                try
                {
                    num = Convert.ToInt32(this._mdb.GetParam(this._Token.iParentItemId, "FirstDayOfWeek"));
                }
                catch
                {
                    num = 1;
                }
                XmlElement element = document.CreateElement("root");
                document.InsertBefore(newChild, document.DocumentElement);
                document.AppendChild(element);
                XmlElement node = document.CreateElement("ePeriod");
                XmlText text = document.CreateTextNode(Convert.ToInt32(ePeriod).ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                node = document.CreateElement("iLang");
                text = document.CreateTextNode(((int) this._Token.eLang).ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                node = document.CreateElement("iMonth");
                text = document.CreateTextNode(this._dtDate.Month.ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                node = document.CreateElement("iYear");
                text = document.CreateTextNode(this._dtDate.Year.ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                node = document.CreateElement("iDay");
                text = document.CreateTextNode(this._dtDate.Day.ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                node = document.CreateElement("wd");
                text = document.CreateTextNode(((int) this._dtDate.DayOfWeek).ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                if (this._dsDepartments == null)
                {
                    this._dsDepartments = this._mdb.ds("select iDeptId, sDesc from ExtrasDepartments where iParentDeptId = -1 ORDER BY sDesc");
                }
                XmlElement element2;
                if (ePeriod == ePeriod_t.Day)
                {
                    node = document.CreateElement("dtDate");
                    text = document.CreateTextNode(this._dtDate.ToShortDateString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("WeekDay");
                    text = document.CreateTextNode(((int) this._dtDate.DayOfWeek).ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("iActvInterval");
                    text = document.CreateTextNode(this._iActvInterval.ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                }
                else if (ePeriod == ePeriod_t.Week)
                {
                    node = document.CreateElement("dtStart");
                    text = document.CreateTextNode(this._dtStart.ToShortDateString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("dtEnd");
                    text = document.CreateTextNode(this._dtEnd.AddDays(7.0).ToShortDateString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                }
                string str = "";
                if (ePeriod == ePeriod_t.Day)
                {
                    str = this._mdb.HolidayName(this._Token.bHeadOffice, this._Token.iParentItemId, this._dtDate);
                    if ((str != null) && (str.Length > 0))
                    {
                        node = document.CreateElement("bHoliday");
                        text = document.CreateTextNode("1");
                        node.AppendChild(text);
                        element.AppendChild(node);
                        node = document.CreateElement("sHoliday");
                        text = document.CreateTextNode(str);
                        node.AppendChild(text);
                        element.AppendChild(node);
                    }
                    for (int i = 0; i < this._dsDepartments.Tables[0].Rows.Count; i++)
                    {
                        element2 = document.CreateElement("Department");
                        element.AppendChild(element2);
                        node = document.CreateElement("iDeptId");
                        text = document.CreateTextNode(this._dsDepartments.Tables[0].Rows[i]["iDeptId"].ToString());
                        node.AppendChild(text);
                        element2.AppendChild(node);
                        node = document.CreateElement("sDesc");
                        text = document.CreateTextNode(this._dsDepartments.Tables[0].Rows[i]["sDesc"].ToString());
                        node.AppendChild(text);
                        element2.AppendChild(node);
                    }
                    DateTime time = this._dtStart;
                    while (time < this._dtEnd)
                    {
                        XmlElement element3 = document.CreateElement("Hour");
                        element.AppendChild(element3);
                        node = document.CreateElement("iHour");
                        text = document.CreateTextNode(time.Hour.ToString());
                        node.AppendChild(text);
                        element3.AppendChild(node);
                        node = document.CreateElement("iMinutes");
                        text = document.CreateTextNode(time.Minute.ToString());
                        node.AppendChild(text);
                        element3.AppendChild(node);
                        time = time.AddMinutes((double) this._iActvInterval);
                    }
                    for (DateTime time2 = this._dtStart; time2 < this._dtEnd; time2 = time2.AddHours(1.0))
                    {
                        XmlElement element4 = document.CreateElement("FullHour");
                        element.AppendChild(element4);
                        node = document.CreateElement("iHour");
                        text = document.CreateTextNode(time2.Hour.ToString());
                        node.AppendChild(text);
                        element4.AppendChild(node);
                    }
                }
                else if (ePeriod == ePeriod_t.Month)
                {
                    node = document.CreateElement("iFirstDayOfWeek");
                    text = document.CreateTextNode(num.ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    for (int j = 0; j < this._dsDepartments.Tables[0].Rows.Count; j++)
                    {
                        element2 = document.CreateElement("Department");
                        element.AppendChild(element2);
                        node = document.CreateElement("iDeptId");
                        text = document.CreateTextNode(this._dsDepartments.Tables[0].Rows[j]["iDeptId"].ToString());
                        node.AppendChild(text);
                        element2.AppendChild(node);
                        node = document.CreateElement("sDesc");
                        text = document.CreateTextNode(this._dsDepartments.Tables[0].Rows[j]["sDesc"].ToString());
                        node.AppendChild(text);
                        element2.AppendChild(node);
                    }
                }
                else
                {
                    for (DateTime time3 = this._dtStart; time3 <= this._dtEnd; time3 = time3.AddDays(1.0))
                    {
                        XmlElement element5 = document.CreateElement("Day");
                        element.AppendChild(element5);
                        node = document.CreateElement("D");
                        if (ePeriod == ePeriod_t.Year)
                        {
                            text = document.CreateTextNode((time3.Day.ToString().Length < 2) ? ("0" + time3.Day.ToString()) : time3.Day.ToString());
                        }
                        else
                        {
                            text = document.CreateTextNode(time3.ToShortDateString());
                        }
                        node.AppendChild(text);
                        element5.AppendChild(node);
                        node = document.CreateElement("WD");
                        text = document.CreateTextNode(CMisc.sDayOfWeek(Convert.ToInt32(time3.DayOfWeek), this._Token.eLang));
                        node.AppendChild(text);
                        element5.AppendChild(node);
                        if (((num == 1) && ((time3.DayOfWeek == DayOfWeek.Thursday) || (time3.DayOfWeek == DayOfWeek.Friday))) || ((num == 2) && ((time3.DayOfWeek == DayOfWeek.Saturday) || (time3.DayOfWeek == DayOfWeek.Friday))))
                        {
                            node = document.CreateElement("WD");
                            text = document.CreateTextNode("1");
                            node.AppendChild(text);
                            element5.AppendChild(node);
                        }
                        str = this._mdb.HolidayName(this._Token.bHeadOffice, this._Token.iParentItemId, time3);
                        if ((str != null) && (str.Length > 0))
                        {
                            node = document.CreateElement("bHoliday");
                            text = document.CreateTextNode("1");
                            node.AppendChild(text);
                            element5.AppendChild(node);
                            node = document.CreateElement("sHoliday");
                            text = document.CreateTextNode(str);
                            node.AppendChild(text);
                            element5.AppendChild(node);
                        }
                        if (time3.ToShortDateString() == DateTime.Now.ToShortDateString())
                        {
                            node = document.CreateElement("bToday");
                            text = document.CreateTextNode("1");
                            node.AppendChild(text);
                            element5.AppendChild(node);
                        }
                        for (int k = 0; (time3 == this._dtStart) && (k < this._dsDepartments.Tables[0].Rows.Count); k++)
                        {
                            element2 = document.CreateElement("Department");
                            element.AppendChild(element2);
                            node = document.CreateElement("iDeptId");
                            text = document.CreateTextNode(this._dsDepartments.Tables[0].Rows[k]["iDeptId"].ToString());
                            node.AppendChild(text);
                            element2.AppendChild(node);
                            node = document.CreateElement("sDesc");
                            text = document.CreateTextNode(this._dsDepartments.Tables[0].Rows[k]["sDesc"].ToString());
                            node.AppendChild(text);
                            element2.AppendChild(node);
                        }
                    }
                }
                string str2 = "";
                if (this._ePeriod == ePeriod_t.Day)
                {
                    string str3 = "select sRemark from tblRemarks where iItemId = @iItemId and iRefType = " + 5.ToString() + " and iRefId = @idt";
                    short iItemId = this._Token.bHeadOffice ? this._Token.iParentItemId : this._Token.iItemId;
                    str3 = str3.Replace("@iItemId", iItemId.ToString());
                    str3 = str3.Replace("@idt", EZMisc.CMisc.ToInt32(this._dtDate).ToString());
                    str2 = this._mdb.ExecuteScaler(str3);
                    if (str2 == null)
                    {
                        str2 = "";
                    }
                    node = document.CreateElement("iLen_sDayRemark");
                    text = document.CreateTextNode(str2.Length.ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    string str4 = "";
                    str2 = str2.Replace("\n", "~");
                    string[] strArray = str2.Split(new char[] { Convert.ToChar("~") });
                    for (int m = 0; m < strArray.Length; m++)
                    {
                        XmlElement element6 = document.CreateElement("DayRemark");
                        element.AppendChild(element6);
                        node = document.CreateElement("Line");
                        text = document.CreateTextNode(strArray[m]);
                        node.AppendChild(text);
                        element6.AppendChild(node);
                        if (m > 0)
                        {
                            str4 = str4 + "\n";
                        }
                        str4 = str4 + strArray[m];
                    }
                    node = document.CreateElement("sDayRemark_Title");
                    text = document.CreateTextNode(str4);
                    node.AppendChild(text);
                    element.AppendChild(node);
                }
                return document.OuterXml;
            }
            catch (Exception exception)
            {
                CLogger.LogErr("CActvBoard.XmlHeader", exception);
            }
            return "";
        }

        public string sXmlHeaderVertical(ePeriod_t ePeriod, short iDeptId)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                XmlDeclaration newChild = document.CreateXmlDeclaration("1.0", "utf-8", null);
                try
                {
                    Convert.ToInt32(this._mdb.GetParam(this._Token.iParentItemId, "FirstDayOfWeek"));
                }
                catch
                {
                }
                XmlElement element = document.CreateElement("root");
                document.InsertBefore(newChild, document.DocumentElement);
                document.AppendChild(element);
                XmlElement node = document.CreateElement("ePeriod");
                XmlText text = document.CreateTextNode(Convert.ToInt32(ePeriod).ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                node = document.CreateElement("iLang");
                text = document.CreateTextNode(((int) this._Token.eLang).ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                node = document.CreateElement("iMonth");
                text = document.CreateTextNode(this._dtDate.Month.ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                node = document.CreateElement("iYear");
                text = document.CreateTextNode(this._dtDate.Year.ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                node = document.CreateElement("iDay");
                text = document.CreateTextNode(this._dtDate.Day.ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                node = document.CreateElement("wd");
                text = document.CreateTextNode(((int) this._dtDate.DayOfWeek).ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                if (this._dsDepartments == null)
                {
                    this._dsDepartments = this._mdb.ds("select iDeptId, sDesc from ExtrasDepartments where iParentDeptId = -1 ORDER BY sDesc");
                }
                XmlElement element2;
                if (ePeriod == ePeriod_t.Day)
                {
                    node = document.CreateElement("dtDate");
                    text = document.CreateTextNode(this._dtDate.ToShortDateString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("WeekDay");
                    text = document.CreateTextNode(((int) this._dtDate.DayOfWeek).ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("iActvInterval");
                    text = document.CreateTextNode(this._iActvInterval.ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                }
                if (ePeriod == ePeriod_t.Day)
                {
                    for (int i = 0; i < this._dsDepartments.Tables[0].Rows.Count; i++)
                    {
                        element2 = document.CreateElement("Department");
                        element.AppendChild(element2);
                        node = document.CreateElement("iDeptId");
                        text = document.CreateTextNode(this._dsDepartments.Tables[0].Rows[i]["iDeptId"].ToString());
                        node.AppendChild(text);
                        element2.AppendChild(node);
                        node = document.CreateElement("sDesc");
                        text = document.CreateTextNode(this._dsDepartments.Tables[0].Rows[i]["sDesc"].ToString());
                        node.AppendChild(text);
                        element2.AppendChild(node);
                    }
                }
                if (this._lstBoardActivities == null)
                {
                    this.FillDataStruct_Empty(iDeptId, this._ePeriod);
                }
                for (int j = 0; j < this._lstBoardActivities.Count; j++)
                {
                    CActvBoardLineHeader header = (CActvBoardLineHeader) this._lstBoardActivities[j];
                    element2 = document.CreateElement("Activities");
                    element.AppendChild(element2);
                    node = document.CreateElement("iItemId");
                    text = document.CreateTextNode(header.iItemId.ToString());
                    node.AppendChild(text);
                    element2.AppendChild(node);
                    node = document.CreateElement("iActivityItemId");
                    text = document.CreateTextNode(header.iItemId.ToString());
                    node.AppendChild(text);
                    element2.AppendChild(node);
                    node = document.CreateElement("iActivityId");
                    text = document.CreateTextNode(header.iActivityId.ToString());
                    node.AppendChild(text);
                    element2.AppendChild(node);
                    node = document.CreateElement("sDesc");
                    text = document.CreateTextNode(header.sDesc.ToString());
                    node.AppendChild(text);
                    element2.AppendChild(node);
                    node = document.CreateElement("iQty");
                    text = document.CreateTextNode(header.iQty.ToString());
                    node.AppendChild(text);
                    element2.AppendChild(node);
                    node = document.CreateElement("iRowDisplay");
                    text = document.CreateTextNode(header.iRowDisplay.ToString());
                    node.AppendChild(text);
                    element2.AppendChild(node);
                    node = document.CreateElement("iSubItemId");
                    text = document.CreateTextNode(header.iSubItemId.ToString());
                    node.AppendChild(text);
                    element2.AppendChild(node);
                    node = document.CreateElement("iRoomId");
                    text = document.CreateTextNode(header.iRoomId.ToString());
                    node.AppendChild(text);
                    element2.AppendChild(node);
                    node = document.CreateElement("bIsEven");
                    text = document.CreateTextNode(header.bIsEven ? "1" : "0");
                    node.AppendChild(text);
                    element2.AppendChild(node);
                }
                string str = "";
                if (this._ePeriod == ePeriod_t.Day)
                {
                    string str2 = "select sRemark from tblRemarks where iItemId = @iItemId and iRefType = " + 5.ToString() + " and iRefId = @idt";
                    short iItemId = this._Token.bHeadOffice ? this._Token.iParentItemId : this._Token.iItemId;
                    str2 = str2.Replace("@iItemId", iItemId.ToString());
                    str2 = str2.Replace("@idt", EZMisc.CMisc.ToInt32(this._dtDate).ToString());
                    str = this._mdb.ExecuteScaler(str2);
                    if (str == null)
                    {
                        str = "";
                    }
                    node = document.CreateElement("iLen_sDayRemark");
                    text = document.CreateTextNode(str.Length.ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    string str3 = "";
                    str = str.Replace("\n", "~");
                    string[] strArray = str.Split(new char[] { Convert.ToChar("~") });
                    for (int k = 0; k < strArray.Length; k++)
                    {
                        XmlElement element4 = document.CreateElement("DayRemark");
                        element.AppendChild(element4);
                        node = document.CreateElement("Line");
                        text = document.CreateTextNode(strArray[k]);
                        node.AppendChild(text);
                        element4.AppendChild(node);
                        if (k > 0)
                        {
                            str3 = str3 + "\n";
                        }
                        str3 = str3 + strArray[k];
                    }
                    node = document.CreateElement("sDayRemark_Title");
                    text = document.CreateTextNode(str3);
                    node.AppendChild(text);
                    element.AppendChild(node);
                }
                return document.OuterXml;
            }
            catch (Exception exception)
            {
                CLogger.LogErr("CActvBoard.XmlHeader", exception);
            }
            return "";
        }

        public string xmlBoard_MonthSummary(short iDeptId, bool bShowGrid, int iGridLineHeight)
        {
            CDateTime time = new CDateTime();
            time.SetDate(this._dtDate);
            time.SetFirstDayOfMonth();
            DateTime dtFirst = time.dtDate;
            DateTime time3 = time.dtDate.AddMonths(1);
            string selectStatement = this._mdb.SQLQuery("ActivityMgr");
            string[] strArray = selectStatement.Split(new char[] { Convert.ToChar("~") });
            selectStatement = strArray[0x10];
            selectStatement = selectStatement.Replace("@bHeadOffice", this._Token.bHeadOffice ? "1" : "0");
            short iItemId = this._Token.iItemId;
            selectStatement = selectStatement.Replace("@iItemId", iItemId.ToString());
            selectStatement = selectStatement.Replace("@dtStart", dtFirst.ToString("yyyy-MM-dd"));
            selectStatement = selectStatement.Replace("@dtEnd", time3.AddDays(0.0).ToString("yyyy-MM-dd"));
            selectStatement = selectStatement.Replace("@iDeptId", iDeptId.ToString());
            DataView defaultView = this._mdb.ds(selectStatement).Tables[0].DefaultView;
            TimeSpan span = dtFirst.AddMonths(1) - dtFirst.AddMonths(0);
            int num2 = span.Days;
            bool flag = true;
            int num9 = 1;
            try
            {
                num9 = Convert.ToInt32(this._mdb.GetParam(this._Token.iParentItemId, "FirstDayOfWeek"));
            }
            catch
            {
                num9 = 1;
            }
            if (num9 == 1)
            {
                time.SetSunday();
            }
            else
            {
                time.SetMonday();
            }
            dtFirst = time.dtDate;
            Array array = Array.CreateInstance(typeof(int), num2);
            Array array2 = Array.CreateInstance(typeof(ArrayList), num2);
            Array array3 = Array.CreateInstance(typeof(int), num2);
            Array array4 = Array.CreateInstance(typeof(int), num2);
            Array array5 = Array.CreateInstance(typeof(ArrayList), num2);
            Array array6 = Array.CreateInstance(typeof(int), num2);
            Array array7 = Array.CreateInstance(typeof(int), num2);
            Array array8 = Array.CreateInstance(typeof(ArrayList), num2);
            Array array9 = Array.CreateInstance(typeof(int), num2);
            for (int i = 0; i < array.Length; i++)
            {
                array.SetValue(0, i);
                array3.SetValue(0, i);
                array2.SetValue(new ArrayList(), i);
                array8.SetValue(new ArrayList(), i);
                array5.SetValue(new ArrayList(), i);
            }
            defaultView.Sort = "dtStart";
            for (int j = 0; j < defaultView.Count; j++)
            {
                DataRowView view8 = defaultView[j];
                int num21 = Convert.ToInt32(view8["iItemId"]);
                int num10 = Convert.ToInt32(view8["iOrderId"]);
                int num11 = Convert.ToInt32(view8["iQty"]);
                DateTime value = Convert.ToDateTime(view8["dtStart"]);
                value = Convert.ToDateTime(value.ToShortDateString());
                int num12 = value.Day - 1;
                ArrayList list = (ArrayList) array2.GetValue(num12);
                if (list.IndexOf(num21.ToString() + ";" + num10.ToString()) == -1)
                {
                    list.Add(num21.ToString() + ";" + num10.ToString());
                    array.SetValue(Convert.ToInt32(array.GetValue(num12)) + 1, num12);
                    array3.SetValue(Convert.ToInt32(array3.GetValue(num12)) + num11, num12);
                }
            }
            try
            {
                selectStatement = strArray[0x11];
                selectStatement = selectStatement.Replace("@bHeadOffice", this._Token.bHeadOffice ? "1" : "0");
                iItemId = this._Token.iItemId;
                selectStatement = selectStatement.Replace("@iItemId", iItemId.ToString());
                selectStatement = selectStatement.Replace("@dtStart", time3.AddMonths(-1).ToString("yyyy-MM-dd"));
                selectStatement = selectStatement.Replace("@dtEnd", time3.AddDays(0.0).ToString("yyyy-MM-dd"));
                selectStatement = selectStatement.Replace("@iDeptId", iDeptId.ToString());
                defaultView = this._mdb.ds(selectStatement).Tables[0].DefaultView;
                defaultView.Sort = "iQty desc";
                for (int k = 0; k < defaultView.Count; k++)
                {
                    DataRowView view6 = defaultView[k];
                    int num22 = Convert.ToInt32(view6["iItemId"]);
                    int num18 = Convert.ToInt32(view6["iOrderId"]);
                    int num16 = Convert.ToInt32(view6["iQty"]);
                    DateTime time2 = Convert.ToDateTime(view6["dtStart"]);
                    time2 = Convert.ToDateTime(time2.ToShortDateString());
                    int num17 = time2.Day - 1;
                    ArrayList list2 = (ArrayList) array2.GetValue(num17);
                    if (list2.IndexOf(num22.ToString() + ";" + num18.ToString()) == -1)
                    {
                        list2.Add(num22.ToString() + ";" + num18.ToString());
                        array.SetValue(Convert.ToInt32(array.GetValue(num17)) + 1, num17);
                        array3.SetValue(Convert.ToInt32(array3.GetValue(num17)) + num16, num17);
                    }
                }
            }
            catch (Exception)
            {
            }
            try
            {
                selectStatement = strArray[0x12];
                selectStatement = selectStatement.Replace("@bHeadOffice", this._Token.bHeadOffice ? "1" : "0");
                iItemId = this._Token.iItemId;
                selectStatement = selectStatement.Replace("@iItemId", iItemId.ToString());
                selectStatement = selectStatement.Replace("@dtStart", time3.AddMonths(-1).ToString("yyyy-MM-dd"));
                selectStatement = selectStatement.Replace("@dtEnd", time3.AddDays(0.0).ToString("yyyy-MM-dd"));
                selectStatement = selectStatement.Replace("@iDeptId", iDeptId.ToString());
                defaultView = this._mdb.ds(selectStatement).Tables[0].DefaultView;
                defaultView.Sort = "iQty desc";
                for (int m = 0; m < defaultView.Count; m++)
                {
                    DataRowView view7 = defaultView[m];
                    short num13 = Convert.ToInt16(view7["iLineType"]);
                    int num25 = Convert.ToInt32(view7["iItemId"]);
                    int num23 = Convert.ToInt32(view7["iOrderId"]);
                    int num19 = Convert.ToInt32(view7["iQty"]);
                    DateTime time6 = Convert.ToDateTime(view7["dtStart"]);
                    time6 = Convert.ToDateTime(time6.ToShortDateString());
                    int num20 = time6.Day - 1;
                    if (num13 == 1)
                    {
                        ArrayList list3 = (ArrayList) array8.GetValue(num20);
                        if (list3.IndexOf(num25.ToString() + ";" + num23.ToString()) == -1)
                        {
                            list3.Add(num25.ToString() + ";" + num23.ToString());
                            array7.SetValue(Convert.ToInt32(array7.GetValue(num20)) + 1, num20);
                            array9.SetValue(Convert.ToInt32(array9.GetValue(num20)) + num19, num20);
                        }
                    }
                    else
                    {
                        ArrayList list4 = (ArrayList) array5.GetValue(num20);
                        if (list4.IndexOf(num25.ToString() + ";" + num23.ToString()) == -1)
                        {
                            list4.Add(num25.ToString() + ";" + num23.ToString());
                            array4.SetValue(Convert.ToInt32(array4.GetValue(num20)) + 1, num20);
                            array6.SetValue(Convert.ToInt32(array6.GetValue(num20)) + num19, num20);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            XmlDocument document = new XmlDocument();
            XmlDeclaration newChild = document.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement element = document.CreateElement("root");
            document.InsertBefore(newChild, document.DocumentElement);
            document.AppendChild(element);
            XmlElement node = document.CreateElement("ePeriod");
            XmlText text = document.CreateTextNode(Convert.ToInt32(ePeriod_t.Month).ToString());
            node.AppendChild(text);
            element.AppendChild(node);
            XmlElement element2 = document.CreateElement("Week");
            element.AppendChild(element2);
            int num7 = 0;
            DateTime time7 = dtFirst;
            while (time7.AddMonths(1).Month != time3.Month)
            {
                XmlElement element3 = document.CreateElement("Day");
                element2.AppendChild(element3);
                node = document.CreateElement("dtDate");
                text = document.CreateTextNode(time7.ToShortDateString());
                node.AppendChild(text);
                element3.AppendChild(node);
                node = document.CreateElement("bThisMonth");
                text = document.CreateTextNode("0");
                node.AppendChild(text);
                element3.AppendChild(node);
                num7++;
                dtFirst = dtFirst.AddDays(1.0);
                time7 = time7.AddDays(1.0);
            }
            for (int n = 0; n < array.Length; n++)
            {
                int num24;
                if (num7 > 0)
                {
                    Math.DivRem(num7, 7, out num24);
                    if (num24 == 0)
                    {
                        element2 = document.CreateElement("Week");
                        element.AppendChild(element2);
                        flag = !flag;
                    }
                }
                XmlElement element4 = document.CreateElement("Day");
                element2.AppendChild(element4);
                node = document.CreateElement("dtDate");
                text = document.CreateTextNode(dtFirst.AddDays((double) n).ToShortDateString());
                node.AppendChild(text);
                element4.AppendChild(node);
                node = document.CreateElement("bIsEven");
                text = document.CreateTextNode(flag ? "1" : "0");
                node.AppendChild(text);
                element4.AppendChild(node);
                node = document.CreateElement("iDay");
                text = document.CreateTextNode(dtFirst.AddDays((double) n).Day.ToString());
                node.AppendChild(text);
                element4.AppendChild(node);
                node = document.CreateElement("wd");
                text = document.CreateTextNode(dtFirst.AddDays((double) n).DayOfWeek.ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                node = document.CreateElement("bThisMonth");
                text = document.CreateTextNode("1");
                node.AppendChild(text);
                element4.AppendChild(node);
                node = document.CreateElement("iOrdersCount");
                text = document.CreateTextNode(array.GetValue(n).ToString());
                node.AppendChild(text);
                element4.AppendChild(node);
                node = document.CreateElement("iPersons");
                text = document.CreateTextNode(array3.GetValue(n).ToString());
                node.AppendChild(text);
                element4.AppendChild(node);
                node = document.CreateElement("bIsToday");
                text = document.CreateTextNode((dtFirst.AddDays((double) n).ToShortDateString() == DateTime.Now.ToShortDateString()) ? "1" : "0");
                node.AppendChild(text);
                element4.AppendChild(node);
                node = document.CreateElement("iOrdersCount_Q");
                text = document.CreateTextNode(array7.GetValue(n).ToString());
                node.AppendChild(text);
                element4.AppendChild(node);
                node = document.CreateElement("iPersons_Q");
                text = document.CreateTextNode(array9.GetValue(n).ToString());
                node.AppendChild(text);
                element4.AppendChild(node);
                node = document.CreateElement("iOrdersCount_WL");
                text = document.CreateTextNode(array4.GetValue(n).ToString());
                node.AppendChild(text);
                element4.AppendChild(node);
                node = document.CreateElement("iPersons_WL");
                text = document.CreateTextNode(array6.GetValue(n).ToString());
                node.AppendChild(text);
                element4.AppendChild(node);
                num7++;
            }
            return document.OuterXml;
        }

        private DataSet Get_dsActivitiesList(short iDeptId)
        {
            if (this._Token.bHeadOffice)
            {
                if (this._dsActivitiesList == null)
                {
                    string selectStatement;
                    string str2 = "select iItemId, 0 as iSubItemId, 0 as iRoomId, iActivityId, sDesc, iQty, iSort, iDeptId, 0 as iType";
                    str2 = (str2 + " from ActivitiesTypes where iQty > 0" + " and ((@iDeptId = -1) OR (@iDeptId > -1 and iDeptId = @iDeptId))") + " and (@bHeadOffice = 1 OR (@bHeadOffice = 0 and (iItemId = @iItemId or iItemId = @iParentItemId)))" + " and bActive = 1";
                    selectStatement = this._mdb.SQLQuery("ActivityMgr");
                    selectStatement = selectStatement.Split(new char[] { '~' })[11];
                    selectStatement = str2 + " UNION " + selectStatement;
                    selectStatement = selectStatement.Replace("@bHeadOffice", this._Token.bHeadOfficeStation ? "1" : "0");
                    selectStatement = selectStatement.Replace("@iItemId", this._Token.iItemId.ToString());
                    selectStatement = selectStatement.Replace("@dtStart", this._dtDate.ToString("yyyy-MM-dd"));
                    selectStatement = selectStatement.Replace("@dtEnd", this._dtDate.AddDays(1.0).ToString("yyyy-MM-dd"));
                    selectStatement = selectStatement.Replace("@iDeptId", iDeptId.ToString());
                    selectStatement = selectStatement.Replace("@iParentItemId", this._Token.iParentItemId.ToString());
                    this._dsActivitiesList = this._mdb.ds(selectStatement);
                }
                return this._dsActivitiesList;
            }
            if (!this._Token.bHeadOffice)
            {
                System.Collections.Generic.List<EZCommon.Cash_Interface.bxActivitiesTypes> source = this._Token.Cash.ActivitiesTypes.Get(this._Token.iItemId);
                if (iDeptId > 0)
                {
                    source = source.Where<EZCommon.Cash_Interface.bxActivitiesTypes>(item => ((item.iDeptId == iDeptId) && (item.iQty > 0)) && item.bActive).ToList<EZCommon.Cash_Interface.bxActivitiesTypes>();
                }
                else
                {
                    source = source.Where<EZCommon.Cash_Interface.bxActivitiesTypes>(item => ((item.iQty > 0) && item.bActive)).ToList<EZCommon.Cash_Interface.bxActivitiesTypes>();
                }
                this._dsActivitiesList = new DataSet();
                DataTable table = new DataTable();
                table.Columns.Add("iItemId", typeof(short));
                table.Columns.Add("iSubItemId", typeof(int));
                table.Columns.Add("iRoomId", typeof(short));
                table.Columns.Add("iActivityId", typeof(short));
                table.Columns.Add("sDesc", typeof(string));
                table.Columns.Add("iQty", typeof(short));
                table.Columns.Add("iSort", typeof(short));
                table.Columns.Add("iDeptId", typeof(short));
                table.Columns.Add("iType", typeof(short));
                this._dsActivitiesList.Tables.Add(table);
                using (System.Collections.Generic.List<EZCommon.Cash_Interface.bxActivitiesTypes>.Enumerator enumerator = source.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        EZCommon.Cash_Interface.bxActivitiesTypes current = enumerator.Current;
                        DataRow row = table.NewRow();
                        row["iItemId"] = current.iItemId;
                        row["iSubItemId"] = 0;
                        row["iRoomId"] = 0;
                        row["iActivityId"] = current.iActivityId;
                        row["sDesc"] = current.sDesc;
                        row["iQty"] = current.iQty;
                        row["iSort"] = current.iSort;
                        row["iDeptId"] = current.iDeptId;
                        row["iType"] = current.iType;
                        this._dsActivitiesList.Tables[0].Rows.Add(row);
                    }
                }
                using (System.Collections.Generic.List<EZCommon.Cash_Interface.bxActivities>.Enumerator enumerator2 = this._Token.Cash.Activities.Get(this._Token.iItemId, this._dtDate).Where<EZCommon.Cash_Interface.bxActivities>(item => (item.iStatus == 1L) && (item.iActivityId == -1)).ToList<EZCommon.Cash_Interface.bxActivities>().GetEnumerator())
                {
                    while (enumerator2.MoveNext())
                    {
                        EZCommon.Cash_Interface.bxActivities current2 = enumerator2.Current;
                        if (current2.iActivityId == -1)
                        {
                            EZCommon.Cash_Interface.bxAdds add = this._Token.Cash.Adds.Get(this._Token.iItemId, current2.iAddsLineId);
                            EZCommon.Cash_Interface.bxReservations reservations = this._Token.Cash.ResLines.Get(this._Token.iItemId, add.iReservationLineId);
                            EZCommon.Cash_Interface.bxSubItems subItems = this._Token.Cash.SubItems.Get(this._Token.iItemId, reservations.iSubItemId);
                            EZCommon.Cash_Interface.bxtblSIRoomsNames names = this._Token.Cash.tblSIRoomsNames.Get(this._Token.iItemId, reservations.iRoomId);
                            DataRow row2 = table.NewRow();
                            row2["iItemId"] = reservations.iItemId;
                            row2["iSubItemId"] = reservations.iSubItemId;
                            row2["iRoomId"] = reservations.iRoomId;
                            row2["iActivityId"] = current2.iActivityId;
                            row2["sDesc"] = subItems.sName + ((reservations.iRoomId > 0) ? (" - " + names.sRoomName) : "");
                            row2["iQty"] = (current2.iQty != 0) ? current2.iQty : 1;
                            row2["iSort"] = 0x3e7;
                            row2["iDeptId"] = 0;
                            row2["iType"] = 0;
                            this._dsActivitiesList.Tables[0].Rows.Add(row2);
                        }
                    }
                }
            }
            return this._dsActivitiesList;
        }
    }
}
