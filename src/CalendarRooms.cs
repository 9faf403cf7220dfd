using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;


namespace MidaLia
{
    [ComVisible(true), System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    public partial class CalendarRooms : System.Windows.Forms.Form
    {
        EZCommon.ePeriod_t _ePeriodMode;
        private EZResMgr.MyClasses.CRoomsBoardFilter _Filter = new EZResMgr.MyClasses.CRoomsBoardFilter();
        CSettings _Settings;
        EZMisc.CInfoToken _Token;
        EZdb.CMdb _mdb;
        EZdb.CDBInterface _DBInterface;
        private DateTime _dtDate;
        bool bWebBrowser1Loaded;
        bool bWebBrowser2Loaded;
        EZCommon.eRoomCalMode_t _eRoomCalMode;
        bool _bNeedUpdate;
        EZdb.CWebService _Service;

        private bool _bFilterRoomsByVacancyDates;
        private DateTime _dtFilterVacancyStart;
        private DateTime _dtFilterVacancyEnd;
        private bool _bFilterCategories;
        private int _iFilterCategories;
        private readonly List<HtmlElement> _Listeners;
        private EZResMgr.MyClasses.CCalendarRooms_InMemoryList _InMemoryList;
        private EZCommon.CSubItemList _lstSubItems;

        private CRoomCalendar _RoomCal;
        private ViewCal _View;
        private bool? _bLastEchResGetColor;
        private bool? _bRoomBoard_CellDblHeight;
        private bool? _bShowImgsOnMonthly;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.WebBrowser webBrowser2;
        
        public CalendarRooms(CSettings a_Settings, EZCommon.eRoomCalMode_t a_eRoomCalMode)
        {
            InitializeComponent();
            _Settings = a_Settings;
            _Token = _Settings.Token;
            _Settings.Token.Forms.Add(this);
            _mdb = _Settings.mdb;
            if (_Token.eAppMode == EZCommon.AppMode.Online)
                _Service = new EZdb.CWebService(_Token);
            _DBInterface = new EZdb.CDBInterface(_mdb, _Service);

            _dtDate = EZCommon.dt.Now();            

            _eRoomCalMode = a_eRoomCalMode;
            _ePeriodMode = _eRoomCalMode == EZCommon.eRoomCalMode_t.Attendance ? EZCommon.ePeriod_t.Week : EZCommon.ePeriod_t.Day3;            
            if (_eRoomCalMode == EZCommon.eRoomCalMode_t.Cleanings)
                this.Text += " - " + _mdb.Translate("Cleanings", _Settings.Token.eLang);
            else if (_eRoomCalMode == EZCommon.eRoomCalMode_t.Dinner)
                this.Text += " - " + _mdb.Translate("DinningRoomRpt", _Settings.Token.eLang);
            RightToLeft = _Settings.Token.eLang == EZCommon.eLang_t.hebrew ? RightToLeft.Yes : RightToLeft.No;

            _Listeners = new List<HtmlElement>();
        }

        public DateTime dtDate
        {
            get { return _dtDate; }
            set { _dtDate = value; }
        }

        public EZCommon.ePeriod_t ePeriodMode
        {
            set { _ePeriodMode = value; }
        }        

        private void CalendarRooms_Load(object sender, System.EventArgs e)
        {
            if (this.Name == "frmOccupation" || this.Name == "frmOccupancy")
                ControlBox = false;
            webBrowser1.ObjectForScripting = this;
            webBrowser2.ObjectForScripting = this;
            webBrowser1.Height = 96;

            string sHtml;
            try
            {
                    string s = _mdb.GetParam("Last_ePeriodMode");
                    if (s != null)
                        _ePeriodMode = (EZCommon.ePeriod_t)Convert.ToInt32(s);
            }
            catch { }

            try
            {
                string[] sa = _mdb.GetParam(this.Name + "Size").Split(System.Convert.ToChar(","));
                Height = Convert.ToInt32(sa[1]);
                Width = Convert.ToInt32(sa[0]);
                Left = Convert.ToInt32(sa[2]);
                Top = Convert.ToInt32(sa[3]);
                if (_mdb.GetParam(this.Name + "_WindowState") == "Maximized")
                    WindowState = FormWindowState.Maximized;
            }
            catch
            {
            }
            try
            {

                sHtml = EZMiscForms.CWasMisc.InnerHTML("EmptyPage.htm", _mdb, _Settings.Token, _Settings.Token.eLang);

                sHtml = sHtml.Replace("Css\\", _Settings.Token.sCssDir);
                sHtml = sHtml.Replace("Default.css", _Settings.Token.eLang == EZCommon.eLang_t.hebrew ? "Hotel.css" : "Hotel_" + _Settings.Token.iLang.ToString() + ".css");
                sHtml = sHtml.Replace("Images\\", _Settings.Token.sImagesDir);
                sHtml = sHtml.Replace("Images/", _Settings.Token.sImagesDir);
                sHtml = sHtml.Replace("bt_Click", "window.external.bt_Click");
                sHtml = sHtml.Replace("ddl_Change(this.id)", "window.external.ddl_Change(this.id)");
                webBrowser1.DocumentText = sHtml;                
                webBrowser1.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser1_DocumentCompleted);

                sHtml = EZMiscForms.CWasMisc.InnerHTML("CalendarRooms_DragDrop.htm", _mdb, _Settings.Token, _Settings.Token.eLang);
                sHtml = sHtml.Replace("Css\\", _Settings.Token.sCssDir);
                sHtml = sHtml.Replace("Default.css", _Settings.Token.eLang == EZCommon.eLang_t.hebrew ? "Hotel.css" : "Hotel_" + _Settings.Token.iLang.ToString() + ".css");
                sHtml = sHtml.Replace("Images\\", _Settings.Token.sImagesDir);
                sHtml = sHtml.Replace("Images/", _Settings.Token.sImagesDir);
                sHtml = sHtml.Replace("bt_Click", "window.external.bt_Click");
                sHtml = sHtml.Replace("ddl_Change(this.id)", "window.external.ddl_Change(this.id)");
                sHtml = sHtml.Replace("Cell_Click", "window.external.Cell_Click");
                sHtml = sHtml.Replace("OnDragDrop", "window.external.OnDragDrop");
                sHtml = sHtml.Replace("LoadCells", "window.external.LoadCells");
                sHtml = sHtml.Replace("FillRows", "window.external.FillRows");
                webBrowser2.DocumentText = sHtml;
                webBrowser2.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser2_DocumentCompleted);

            }
            catch (Exception ex)
            {
                EZMisc.CLogger.LogErr("CalendarRooms_Load", ex);
            }
        }

        private void webBrowser2_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            HtmlElement hel = webBrowser2.Document.GetElementById("ddliRoomStatus");
            webBrowser2.Document.InvokeScript("AddOption", new string[] { hel.Id.ToString(), _mdb.Translate("Status", _Settings.Token.eLang) + " - " + _mdb.Translate("reserved", _Settings.Token.eLang), "0" });
            webBrowser2.Document.InvokeScript("AddOption", new string[] { hel.Id.ToString(), _mdb.Translate("confirmed", _Settings.Token.eLang), "5" });
            webBrowser2.Document.InvokeScript("AddOption", new string[] { hel.Id.ToString(), _mdb.Translate("CheckedIn", _Settings.Token.eLang), "8" });
            webBrowser2.Document.InvokeScript("AddOption", new string[] { hel.Id.ToString(), _mdb.Translate("CheckedOut", _Settings.Token.eLang), "9" });
            string s= "select iStatusId, sDesc from RoomStatus where iItemId = " + _Settings.Token.iParentItemId.ToString();
            DataSet ds = _mdb.ds(s);
            for (int i=0; i<ds.Tables[0].Rows.Count; i++)
                webBrowser2.Document.InvokeScript("AddOption", new string[] { hel.Id.ToString(), ds.Tables[0].Rows[i]["sDesc"].ToString(), ds.Tables[0].Rows[i]["iStatusId"].ToString() });
            bWebBrowser2Loaded = true;

            if (bWebBrowser1Loaded)
            {
                LoadCal(false, false);
            }
        }
        
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            bWebBrowser1Loaded=true;
            if (bWebBrowser2Loaded)
            {
                LoadCal(false, false);
            }
        }
        
        public void RefreshDisplay(EventArgs eArgs)
        {
            if (IsMdiChild)
            {
#if !D_MIDALIA
                if (_Settings.Token.MyPages.CalendarRooms.bNeedRefreshDisply)
                {
                    bool bLastMinute;
                    try { bLastMinute = ((EZMisc.CResChangedEventArgs<bool>)eArgs).Data; }
                    catch { bLastMinute = false; }
                    LoadCal(bLastMinute, true);
                    _Settings.Token.MyPages.CalendarRooms.bNeedRefreshDisply = false;
                }
#endif
            }
            else
            {
                LoadCal(false, true);
            }
        }

        private void LoadCal(bool bHighlight = false, bool bRepl = false)
        {
            this.Cursor = Cursors.WaitCursor;
            StringWriter _StringWriter = new StringWriter(new StringBuilder());
            XmlDataDocument _Reply = null; ;
            string sContent;
            string sXml = "";                        
            _Filter.iItemBranchId = _Token.Item.ItemBranchs.iItemBranchId;
            string sHeader;
            string sQuery;
            HtmlElement hel;
            DateTime dt1 = System.DateTime.Now;
            DateTime dt2 = System.DateTime.Now;
            EZMisc.CLogger.LogErr("Load Cal - Start " + dt2.ToString("mm:ss:fff"));            

            if (this._ePeriodMode == EZCommon.ePeriod_t.Week && this._mdb.GetParam("bWeeklyAllwaysFromSunday") == true.ToString())
            {
                EZCommon.CDateTime dtDate = new EZCommon.CDateTime();
                dtDate.SetDate(_dtDate);
                if (_mdb.GetParam(_Settings.Token.iParentItemId, "FirstDayOfWeek") == "1")
                    dtDate.SetSunday();
                else dtDate.SetMonday();
                _dtDate = dtDate.dtDate;
            }

            if (_lstSubItems == null)
            {
                _lstSubItems = new EZCommon.CSubItemList();
                _lstSubItems.LoadFromDB(_DBInterface, 0);
            }

            _RoomCal = new CRoomCalendar(_Settings, _eRoomCalMode, _lstSubItems);

            try
            {
                sQuery = _mdb.SQLQuery("Misc");
                sQuery = sQuery.Split('~')[4];
                sQuery = sQuery.Replace("@bHeadOffice", _Settings.Token.bHeadOffice ? "1" : "0");
                sQuery = sQuery.Replace("@iItemId", _Settings.Token.iItemId.ToString());               
            
                if (_mdb.ds(sQuery).Tables[0].Rows.Count == 0)
                {
#if !D_MIDALIA
                    _mdb.bKeepConnOpen = true;
                    _mdb.Refresh_tmpTblSIRoomsNames();
                    EZResMgr.CData.MarkCleanRooms(_Settings.Token, _mdb, _Settings.Token.iItemId);

                    _RoomCal.bFilterRoomsByVacancyDates = _bFilterRoomsByVacancyDates;
                    _RoomCal.dtFilterVacancyStart = _dtFilterVacancyStart;
                    _RoomCal.dtFilterVacancyEnd = _dtFilterVacancyEnd;
                    _RoomCal.iFilterCategories = _bFilterCategories? _iFilterCategories:0;

                    hel = webBrowser1.Document.GetElementById("ddlSubItemId");
                    if (hel != null)
                    {
                        int iSelectedSubItemId = 0;
                        try { iSelectedSubItemId = Convert.ToInt32(hel.GetAttribute("value")); }
                        catch { iSelectedSubItemId = 0; }
                        _Filter.iSubItemId = iSelectedSubItemId;
                    }

                    int iSelectedRoomsGroup = 0;
                    hel = webBrowser1.Document.GetElementById("ddlRoomsGroup");
                    if (hel != null)
                    {
                        try { iSelectedRoomsGroup = Convert.ToInt32(hel.GetAttribute("value")); }
                        catch { iSelectedRoomsGroup = 0; }
                        _Filter.iRoomsGroup = iSelectedRoomsGroup;
                    }
                
                    if (_Filter.iSubItemId > 0 && _Settings.Token.bHeadOfficeStation && !_Settings.Token.bHeadOffice)
                    {
                        sQuery = "select count(iItemId) from SubItems where iItemId = " + _Settings.Token.iItemId.ToString() + " and iSubItemId = " + _Filter.iSubItemId.ToString();
                        if (_mdb.ExecuteIntScalar(sQuery) == 0)
                            _Filter.iSubItemId = 0;
                    }

                    _RoomCal._Filter = _Filter;

                    if (_InMemoryList==null && _Token.eAppMode == EZCommon.AppMode.Online && (_Token.Item.iLicenseType & 1) > 0)
                        _InMemoryList = new EZResMgr.MyClasses.CCalendarRooms_InMemoryList(_Settings.Token, _mdb, _lstSubItems);

                    _RoomCal._InMemoryList = _InMemoryList;

                    try
                    {
                        dt1 = System.DateTime.Now;
                        _RoomCal.Init(_dtDate, _ePeriodMode, _eRoomCalMode);
                        dt2 = System.DateTime.Now;
                        EZMisc.CLogger.LogErr("Init: " + ((int)((dt2 - dt1).Seconds * 1000 + (dt2 - dt1).Milliseconds)).ToString());
                        
                        dt1 = System.DateTime.Now;
                        _RoomCal.Fill(_dtDate);
                        dt2 = System.DateTime.Now;
                        EZMisc.CLogger.LogErr("Fill: " + ((int)((dt2 - dt1).Seconds * 1000 + (dt2 - dt1).Milliseconds)).ToString());

                        sHeader = _RoomCal.GetXml_Header(_ePeriodMode);

                        _Reply = new XmlDataDocument();
                        _Reply.LoadXml(sHeader);
                    }
                    catch (Exception ex)
                    {
                        EZMisc.CLogger.LogErr("CalendarRooms.LoadCal", ex);
                    }

                    if (_Settings.transform == null)
                        _Settings.transform = new System.Xml.Xsl.XslCompiledTransform();

                    System.Xml.Xsl.XslCompiledTransform _transform = _Settings.transform;

                    if (this._eRoomCalMode == EZCommon.eRoomCalMode_t.Attendance)
                        _transform.Load(EZMiscForms.XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "CalendarRooms_Header.xsl"));
                    else
                        _transform.Load(EZMiscForms.XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "CalendarRooms_HeaderCleanings.xsl"));
                    try { _transform.Transform(_Reply, null, _StringWriter); }
                    catch (Exception ex) { EZMisc.CLogger.LogErr("CalendarRooms_Header: sXml=" + sXml, ex); }

                    StringBuilder sb = _StringWriter.GetStringBuilder();
                    sb.Replace("Images\\", _Settings.Token.sImagesDir);
                    sb.Replace("Images/", _Settings.Token.sImagesDir);
                    sb.Replace("bt_Click", "window.external.bt_Click");
                    sb.Replace("Cell_Click", "window.external.Cell_Click");
                    sb.Replace("ddl_Change(this.id)", "window.external.ddl_Change(this.id)");
                    sb.Replace("OnMouse_Over", "window.external.OnMouse_Over");

                    sContent = sb.ToString();
                    hel = webBrowser1.Document.GetElementById("Content");
                    hel.InnerHtml = sContent;

                    webBrowser1.Document.GetElementById("ddlPeriodMode").SetAttribute("value", Convert.ToInt32(this._ePeriodMode).ToString());
                    if (_bFilterRoomsByVacancyDates || _bFilterCategories)
                    {
                        hel = webBrowser1.Document.GetElementById("btFilter");
                        hel.SetAttribute("title", _mdb.Translate("remove", _Settings.Token.eLang) + " " + _mdb.Translate("filter", _Settings.Token.eLang));
                        hel.Style = "border:2px solid #E6007D";
                    }
                    if (_Filter.iSubItemId > 0)
                    {
                        hel = webBrowser1.Document.GetElementById("ddlSubItemId");
                        hel.SetAttribute("value", _Filter.iSubItemId.ToString());
                        hel = webBrowser1.Document.GetElementById("btFindSI");
                        hel.SetAttribute("title", _mdb.Translate("remove", _Settings.Token.eLang) + " " + _mdb.Translate("filter", _Settings.Token.eLang));
                        hel.Style = "border:2px solid #E6007D";
                    }
                    if (_Filter.iRoomsGroup > 0)
                    {
                        hel = webBrowser1.Document.GetElementById("ddlRoomsGroup");
                        hel.SetAttribute("value", iSelectedRoomsGroup.ToString());
                        hel = webBrowser1.Document.GetElementById("btFindRoomsGroup");
                        hel.SetAttribute("title", _mdb.Translate("remove", _Settings.Token.eLang) + " " + _mdb.Translate("filter", _Settings.Token.eLang));
                        hel.Style = "border:2px solid #E6007D";
                    }

                    _StringWriter = new StringWriter(new StringBuilder());

                    if (_Settings.transform == null)
                        _Settings.transform = new System.Xml.Xsl.XslCompiledTransform();

                    _transform = _Settings.transform;

                    if (this._eRoomCalMode == EZCommon.eRoomCalMode_t.Attendance)
                    {
                        bool bCellDblHeight = _mdb.GetParam("bRoomBoard_CellDblHeight") == true.ToString();

                        if (ViewCalendar.Period == null
                            || (ViewCalendar.Period != _ePeriodMode
                            || ViewCalendar.Filter == null || !ViewCalendar.Filter.Equals(_Filter)
                            || ViewCalendar.Categories == null || ViewCalendar.Categories != _bFilterCategories
                            || (!bHighlight && bRepl || _ePeriodMode == EZCommon.ePeriod_t.Day3) ||
                            (this.LastRoomBoard_CellDblHeight != null && this.LastRoomBoard_CellDblHeight != bCellDblHeight
                            || (this.LastShowImgsOnMonthly != null && this.LastShowImgsOnMonthly != this._RoomCal.ShowImgOnMonthly)
                            || (ViewCalendar.Rows != null && ViewCalendar.Rows != this._RoomCal.RoomList.Count)
                            || ViewCalendar.RoomNameColWidth != this._RoomCal.iRoomNameColWidth)))
                        {
                            dt1 = System.DateTime.Now;
                            sXml = _RoomCal.GetXml(_ePeriodMode);
                            dt2 = System.DateTime.Now;
                            EZMisc.CLogger.LogErr("GetXml: " + ((int)((dt2 - dt1).Seconds * 1000 + (dt2 - dt1).Milliseconds)).ToString());

                            _Reply = new XmlDataDocument();

                            try 
                            {
                                dt1 = System.DateTime.Now;
                                _Reply.LoadXml(sXml);
                                dt2 = System.DateTime.Now;
                                EZMisc.CLogger.LogErr("LoadXml: " + ((int)((dt2 - dt1).Seconds * 1000 + (dt2 - dt1).Milliseconds)).ToString());
                            }
                            catch (Exception ex) { EZMisc.CLogger.LogErr("CalendarRooms.LoadCal3 sXml: " + sXml, ex); }

                            _transform.Load(EZMiscForms.XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "CalendarRooms_2.xsl"));
                            try 
                            {
                                dt1 = System.DateTime.Now;
                                _transform.Transform(_Reply, null, _StringWriter);
                                dt2 = System.DateTime.Now;
                                EZMisc.CLogger.LogErr("Transform: " + ((int)((dt2 - dt1).Seconds * 1000 + (dt2 - dt1).Milliseconds)).ToString());
                            }
                            catch (Exception ex) { EZMisc.CLogger.LogErr("EZResMgr.frmSimpleHtml: sXml=" + sXml, ex); }

                            sb = _StringWriter.GetStringBuilder();
                            sb.Replace("Images/", _Settings.Token.sImagesDir);
                            sb.Replace("bt_Click", "window.external.bt_Click");
                            sb.Replace("ddl_Change(this.id)", "window.external.ddl_Change(this.id)");
                            sb.Replace("Cell_Click", "window.external.Cell_Click");
                            sContent = sb.ToString();
                            hel = webBrowser2.Document.GetElementById("Content");
                            hel.InnerHtml = sContent;                                
                        }
                    }
                    if (_Settings.Token.Item.eItemType == EZCommon.eItemType_t.Hotels)
                        webBrowser2.Document.InvokeScript("SetbHotel", new string[] { "1" });

                    if (_eRoomCalMode == EZCommon.eRoomCalMode_t.Attendance)
                    {
                        dt1 = System.DateTime.Now;
                        MarkWaitingList(_RoomCal.dtStart, _RoomCal.dtEnd.AddDays(1));
                        dt2 = System.DateTime.Now;

                        ArrayList lstDates = _RoomCal.lstOverBookingDates;
                        if (lstDates != null && lstDates.Count > 0)
                        {
                            for (int i = 0; i < lstDates.Count; i++)
                            {
                                switch (this._ePeriodMode)
                                {
                                    case EZCommon.ePeriod_t.Week:
                                    case EZCommon.ePeriod_t.Month:
                                    case EZCommon.ePeriod_t.Day:
                                        hel = webBrowser1.Document.GetElementById("HeaderDay;" + ((DateTime)lstDates[i]).ToShortDateString());
                                        break;
                                    case EZCommon.ePeriod_t.Year:
                                        string s = String.Format("HeaderDay;{0}", ((DateTime)lstDates[i]).ToString("dd/MM/yyyy"));
                                        hel = webBrowser1.Document.GetElementById(s);
                                        break;
                                    default:
                                        hel = webBrowser1.Document.GetElementById("HeaderGuest"); break;
                                }
                                if (hel != null)
                                {
                                    hel.Style += ";background-color:red";
                                    hel.SetAttribute("title", _mdb.Translate("OverBooking", _Settings.Token.eLang));
                                }
                            }
                        }

                        if (_RoomCal.bFilterRoomsByVacancyDates)
                            MarkSelectedFilterDates(_RoomCal.dtFilterVacancyStart, _RoomCal.dtFilterVacancyEnd);

                        dt1 = System.DateTime.Now;
                        MarkDayUse(_RoomCal.dtStart, _RoomCal.dtEnd.AddDays(1));
                        dt2 = System.DateTime.Now;
                        LoadDayRemarks(_RoomCal.dtStart, _RoomCal.dtEnd);
                    }
                    webBrowser2.Document.InvokeScript("GetVisibleRows", new object[] { bHighlight.ToString(), bRepl.ToString() });
#endif
                }

                else
                {
                    EZMiscForms.CMsg.Show(_Settings.Token, _mdb.Msg(72, _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    MidaLia.MyClasses.COpenForms.OpenFrm(this, _Settings, "SIRoomsNames");
                    this.Close();
                }

                if (_eRoomCalMode == EZCommon.eRoomCalMode_t.Attendance)
                {
                    webBrowser2.Document.InvokeScript("SetPeriod", new string[] { ((int)_ePeriodMode).ToString() });
                    webBrowser2.Document.InvokeScript("OnLocalLoad");
                }

                string sNonRoom = GetNonRoomXml();
                XmlDocument xmlNonRoom = new XmlDocument();
                xmlNonRoom.LoadXml(sNonRoom);
                XslCompiledTransform tnonRoom = new XslCompiledTransform();
                tnonRoom.Load(EZMiscForms.XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "CalendarRooms_NonRoom.xsl"));
                StringWriter swnonRoom = new StringWriter(new StringBuilder());
                tnonRoom.Transform(xmlNonRoom, null, swnonRoom);

                string sInnerHtml = swnonRoom.ToString();
                sInnerHtml = sInnerHtml.Replace("Css\\", _Settings.Token.sCssDir);
                sInnerHtml = sInnerHtml.Replace("Images\\", _Settings.Token.sImagesDir);
                sInnerHtml = sInnerHtml.Replace("Images/", _Settings.Token.sImagesDir);
                sInnerHtml = sInnerHtml.Replace("NonRoomCell_Click", "window.external.NonRoomCell_Click");
                HtmlElement e = webBrowser2.Document.GetElementById("divNonRoom");
                e.InnerHtml = sInnerHtml;

            }
            catch (Exception ex)
            {
                EZMisc.CLogger.LogErr("CalendarRooms.LoadCal sXml: " + sXml, ex);
            }
            finally
            {
                _mdb.bKeepConnOpen = false;
            }

            this.Cursor = Cursors.Default;
            dt2 = System.DateTime.Now;
        }
    }
}
