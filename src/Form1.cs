/*
 * Main application window: the constructor takes the shared settings, the database wrapper and a
 * previous form, and registers itself with the settings token. On load it restores saved
 * preferences from database parameters: language direction, toolbar width, window size, position
 * and maximized state. For right-to-left languages it then lays out the clock and nearby controls.
 * It then subscribes to the token's resource, server-connection and general events. Last, it fills
 * the top-bar browser with an HTML template whose asset paths and script handlers are rewritten
 * for this window. Most setup steps are wrapped in try/catch, so a failing step is skipped and
 * later steps still run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using Microsoft.Win32;

using EZCommon;
using EZMisc;
using EZdb;
using EZMiscForms;
using EZResMgr;


namespace MidaLia
{
	[ComVisibleAttribute(true),PermissionSet(SecurityAction.Demand, Name="FullTrust")]
    public partial class Form1 : Form, IUiForm
    {


      /// <summary>
      /// Shared settings object, assigned first in the constructor; the database wrapper, the token
      /// and the window registration all come from it.
      /// </summary>
      CSettings       _Settings;
      /// <summary>
      /// Reads through to _Settings.Token on every access, so it always reflects the token the
      /// settings object currently holds.
      /// </summary>
      CInfoToken _Token{get{ return _Settings.Token;}}
      /// <summary>
      /// Copied from _Settings.mdb in the constructor; Form1_Load reads every saved preference
      /// (toolbar width, position, window state) through GetParam on it.
      /// </summary>
      CMdb _mdb;
      frmSimpleMsg _fMsg;
      frmSimpleProgressMsg _fProgMsg;
      frmSendGreetingsMonitor _fSendMailMonitor;

      /// <summary>
      /// Form supplied by the caller; Form1_Load refreshes it first so it repaints while this
      /// window finishes loading.
      /// </summary>
      Form _frmPre;
      int _iProgressBarValue;
      /// <summary>
      /// Window state recorded after the saved "Maximized" preference has been applied in
      /// Form1_Load.
      /// </summary>
      FormWindowState _WindowState;

   enum eToolBarWidth_t{ WIDE, NARROW};
   /// <summary>
   /// Defaults to WIDE, the enum's first (zero) value; Form1_Load switches it only when the saved
   /// parameter equals "Narrow".
   /// </summary>
   eToolBarWidth_t _eToolBarWidth;

   ToolTip _ttContactUs;

    #region Private variables

        string sPrevSId = "";

        private DateTime _dtClock = EZMisc.CMisc.dt20000101();

        #endregion

        #region Visual Studio Generated Memebers

        private event EventHandler _OnTableReplicationEvent;
        /// <summary>
        /// The property hands out and replaces the whole delegate, so assigning through the setter
        /// overwrites any handlers already attached rather than adding one.
        /// </summary>
        public EventHandler OnTableReplicationEvent
        {
          get { return _OnTableReplicationEvent;}
          set { _OnTableReplicationEvent = value;}
        }
        /// <summary>
        /// Designer container that holds components such as the timer and tooltip.
        /// </summary>
        private IContainer components;
      
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem SettingsToolStripMenuItem;
        private ToolStripMenuItem replicateToolStripMenuItem;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ProgressBar progressBar1;

        private ToolStripMenuItem aboutToolStripMenuItem;

        private ToolStripMenuItem helpToolStripMenuItem;

        private ToolStripMenuItem aboutToolStripMenuItem1;

        private ToolStripMenuItem setingsToolStripMenuItem;

        private ToolStripMenuItem frmGreetingsSettingsToolStripMenuItem;

        private ToolStripMenuItem priceListsToolStripMenuItem;
        private ToolStripMenuItem frmAddsPriceList2ToolStripMenuItem;
        private ToolStripMenuItem frmItemPriceToolStripMenuItem1;
        private ToolStripMenuItem frmPriceLevels2ToolStripMenuItem;
        
        private ToolStripMenuItem generalSettingsToolStripMenuItem;
        private ToolStripMenuItem paramsToolStripMenuItem;

        private ToolStripMenuItem generalParamsToolStripMenuItem;

        private ToolStripMenuItem ordersToolStripMenuItem;
        private ToolStripMenuItem resFormSettingsToolStripMenuItem;
        private ToolStripMenuItem invoiceBookToolStripMenuItem;
        private ToolStripMenuItem invoiceBookParamsToolStripMenuItem;
        private ToolStripMenuItem taxSettingsToolStripMenuItem;
        private ToolStripMenuItem hashExportSettingsToolStripMenuItem;
        private ToolStripMenuItem expensesTypesToolStripMenuItem;
        private ToolStripMenuItem tblBarcodesToolStripMenuItem;
        private ToolStripMenuItem guestRegCardToolStripMenuItem;
        private ToolStripMenuItem roomsToolStripMenuItem;
        private ToolStripMenuItem cleanTypesToolStripMenuItem;
        
        private ToolStripMenuItem roomsInfoToolStripMenuItem1;
        private ToolStripMenuItem frmSIRoomsNamesToolStripMenuItem;
        private ToolStripMenuItem mngRoomsToolStripMenuItem;
        private ToolStripMenuItem billsTypesToolStripMenuItem;

        private ToolStripSeparator toolStripSeparator3;

        private ToolStripMenuItem frmAgentsToolStripMenuItem;

        private ToolStripMenuItem couponTypesToolStripMenuItem;
       
        private ToolStripMenuItem holidaysEventsToolStripMenuItem;
       
        private ToolStripMenuItem actionsToolStripMenuItem;
        private ToolStripMenuItem findReservationToolStripMenuItem;
        private ToolStripMenuItem addNoticeToolStripMenuItem;
        private ToolStripMenuItem roomMaintenanceToolStripMenuItem1;
        private Panel panel1;
        private ToolStripMenuItem openingCreditsToolStripMenuItem;
        private ToolStripMenuItem subItemsInfoToolStripMenuItem;
        private ToolStripMenuItem findInvoiceToolStripMenuItem;
        private ToolStripMenuItem eZCreditToolStripMenuItem;
        private ToolStripMenuItem usersToolStripMenuItem;
        private ToolStripMenuItem logOffToolStripMenuItem;
        private ToolStripMenuItem mergeClientsToolStripMenuItem1;
        private ToolStripMenuItem changePwdToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripStatusLabel toolStripStatusLabel2;
        private ComboBox ddlItems;
        private ToolStripMenuItem clientStatusTypesToolStripMenuItem;
        private ToolStripMenuItem advertisersToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem couponPublicationToolStripMenuItem;
        private ToolStripMenuItem myCouponTypesToolStripMenuItem;
        private ToolStripMenuItem couponsCreateSeriesToolStripMenuItem;
        private ToolStripMenuItem tempOffLineToolStripMenuItem;
        private ToolStripStatusLabel toolStripStatusLabel3;
        private ToolStripMenuItem offlineToOnlineToolStripMenuItem;
        private ToolStripStatusLabel toolStripStatusLabel_ver;

        private ToolStripMenuItem deptsToolStripMenuItem;

        private ToolStripMenuItem activitiesToolStripMenuItem;
        private ToolStripMenuItem activitiesTypesToolStripMenuItem;
        private ToolStripMenuItem activitesJoinExtrasToolStripMenuItem1;
        private ToolStripMenuItem actvTreatTypesToolStripMenuItem1;
        private ToolStripMenuItem serviceWorkersToolStripMenuItem1;
        private ToolStripMenuItem actSetCenterToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem marketingToolStripMenuItem;
        private ToolStripMenuItem planningBoardToolStripMenuItem;
        private ToolStripMenuItem languageToolStripMenuItem;
        private ToolStripMenuItem usToolStripMenuItem;
        private ToolStripMenuItem hebToolStripMenuItem;
        private ToolStripMenuItem activityInfoToolStripMenuItem;
        private ToolStripMenuItem roomGroupsToolStripMenuItem;
        private ToolStripMenuItem priceLevelsBetweenDatesToolStripMenuItem;
        private ToolStripMenuItem salesSegmentToolStripMenuItem;
        private ToolStripMenuItem findClientToolStripMenuItem;
        private ToolStripMenuItem workereSchedulerBoardToolStripMenuItem;
        private ToolStripMenuItem checkInOutBoardToolStripMenuItem;
        private ToolStripMenuItem showMoveInToolStripMenuItem;
        private ToolStripMenuItem itemsListToolStripMenuItem;
        private ToolStripStatusLabel toolStripStatusLabel_Clerk;
        private ToolStripMenuItem dynamicCouponSettingsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripMenuItem priceListHotelsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripSeparator toolStripSeparator10;
        private ToolStripSeparator toolStripSeparator11;
        private ToolStripMenuItem exportToolStripMenuItem1;
        private ToolStripMenuItem openFormatToolStripMenuItem;
        private ToolStripMenuItem openFrmtToolStripMenuItem2;
        private ToolStripMenuItem peletHazutiToolStripMenuItem1;
        private ToolStripMenuItem checkLineIdContinuityToolStripMenuItem1;
        private ToolStripMenuItem peletDocsTotalToolStripMenuItem1;
        private ToolStripSeparator toolStripSeparator12;
        private ToolStripMenuItem invoiceDocHeaderToolStripMenuItem;
        private ToolStripMenuItem invoiceDocLinesToolStripMenuItem;
        private ToolStripMenuItem invoiceTenderLinesToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator13;
        private ToolStripMenuItem ordersPeletToolStripMenuItem;
        private ToolStripMenuItem orderLinesPeletToolStripMenuItem;
        private ToolStripMenuItem ordersAddsToolStripMenuItem;
        private ToolStripMenuItem exportExcelToolStripMenuItem1;
        private ToolStripMenuItem exportHashavshevetToolStripMenuItem1;
        private ToolStripMenuItem russianToolStripMenuItem;
        private ToolStripMenuItem dictionaryToolStripMenuItem;
        private ToolStripMenuItem dayUsePriceListToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem sysMsgsToolStripMenuItem;
        private Label lblRelpStop;
        private ToolStripMenuItem importToolStripMenuItem;
        private ToolStripMenuItem importExtrasToolStripMenuItem;
        private ToolStripMenuItem extrasAndDeptsMngToolStripMenuItem;
        private ToolStripMenuItem restaurantToolStripMenuItem;
        private ToolStripMenuItem waitersToolStripMenuItem;
        private ToolStripMenuItem tableSettingsToolStripMenuItem;
        private ToolStripMenuItem accClientToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem cashRegRibbonToolStripMenuItem;
        private ToolStripMenuItem refreshDataToolStripMenuItem;
        private ToolStripMenuItem aptMngToolStripMenuItem;
        private ToolStripMenuItem sMSSettingsToolStripMenuItem;
        private ToolStripMenuItem voucherTypesToolStripMenuItem1;
        private ToolStripMenuItem profitCentersToolStripMenuItem;
        private ToolStripMenuItem cashRegNamesToolStripMenuItem;
        private ToolStripMenuItem checkManuyToolStripMenuItem;
        private ToolStripMenuItem activityResourcesToolStripMenuItem;
        private ToolStripMenuItem priceCategoryToolStripMenuItem;
        private Label lblStationSleep;
        private Label lblSchedLoop;
        private ToolStripMenuItem inventoryToolStripMenuItem;
        private ToolStripMenuItem inventoryInToolStripMenuItem;
        private ToolStripMenuItem inventoryStocktakingToolStripMenuItem;
        private ToolStripMenuItem vendorsToolStripMenuItem;
        private PictureBox btExit;
        private PictureBox btHelp;
        private ToolStripSeparator toolStripSeparator14;
        private PictureBox btContactUs;
        private ToolStripMenuItem inventoryOutToolStripMenuItem;
        private ToolStripMenuItem rptInventoryToolStripMenuItem;
        private Label lblTempOffLine;
    private PictureBox ClockDigit_Center;
    private PictureBox ClockDigit_1;
    private PictureBox ClockDigit_0;
    private PictureBox ClockDigit_3;
    private PictureBox ClockDigit_2;
    private System.Windows.Forms.Timer timer1;
    private Label lblClockDate;
    private Panel panel3;
    private ToolStripSeparator toolStripSeparator15;
    private ToolStripMenuItem itemBranchesToolStripMenuItem;
    private ComboBox ddlItemBranches;
    private ToolStripMenuItem roomStatusToolStripMenuItem1;
    private ToolTip toolTip1;
    private ToolStripMenuItem inquiriesToolStripMenuItem;
    private ToolStripMenuItem toolStripMenuItem_FindCoupon;
    private WebBrowser webBrowser1;
    private WebBrowser webBrowserTopBar;

        #endregion

        #region Constructor / Dispose member



        /// <summary>
        /// The order of steps matters: _Settings is stored before InitializeComponent so that
        /// _Token resolves if anything touches it during control creation. The form then publishes
        /// itself on the settings (Frm) and appends itself to the token's Forms collection.
        /// </summary>
        public Form1(CSettings a_Settings, Form a_frmPre)
        {
            _Settings = a_Settings;
            InitializeComponent();

            _mdb = _Settings.mdb;
            _frmPre = a_frmPre;

            // After these two lines, other code holding the settings or token can reach this
            // window.
            _Settings.Frm = this;
            _Settings.Token.Forms.Add(this);      

        }
        #endregion

        private void Form1_Load(object sender, EventArgs e)
        {
            // Exposes this form's public members to scripts in webBrowser1 as window.external;
            // this relies on the ComVisible attribute on the class.
            webBrowser1.ObjectForScripting = this;
            _frmPre.Refresh();

            // Failure to turn off full redraw on resize is ignored so loading continues.
            try {this.ResizeRedraw = false;} catch {};

            //
            //  Left to Right
            //
            if (_Settings.Token.eLang != eLang_t.HEB)
            {
                // Any language other than Hebrew switches the form and menu to left-to-right and
                // docks the side panel on the left.
                this.RightToLeft      = RightToLeft.No;
                panel1.Dock           = DockStyle.Left;          
                menuStrip1.RightToLeft = RightToLeft.No;
                this.Text = "MidaLia";
            }

            //
            //  Init Tool bar width
            //
            if (_mdb.GetParam("LastToolBarWidth") == "Narrow")
            {
                // Only the exact saved value "Narrow" changes the toolbar; any other value, or
                // none, leaves it at the default width.
                SetToolBarWidth(eToolBarWidth_t.NARROW);    
            }

            try
            {
              toolTip1.SetToolTip(btContactUs, _Token.Dictionary.Translate("ContactUs"));
            }
            catch {}

            try
            {
              // The saved value is "width,height,left,top"; for example "1024,768,10,20" gives
              // Width 1024, Height 768, Left 10, Top 20. If the value has fewer than four parts or
              // a part is not a number, an exception skips the rest. Height and Width are set
              // before Left and Top, so a bad position part can still leave the restored size in
              // place.
              string[] szRect = _mdb.GetParam("Form1PosSize").Split(Convert.ToChar(","));
              Height = Convert.ToInt32(szRect[1]);
              Width  = Convert.ToInt32(szRect[0]);

              Left   = Convert.ToInt32(szRect[2]);
              Top    = Convert.ToInt32(szRect[3]);
              
            }
            catch {}

            try
            {
              // Only the exact text "Maximized" is acted on; otherwise the designer's window state
              // stays, and the resulting state is recorded either way. Failures here are logged,
              // unlike the other silent catches.
              if (_mdb.GetParam("Form1WindowState") == "Maximized") WindowState = FormWindowState.Maximized;     
              _WindowState = WindowState;
            }
            catch(Exception ex)
            {
              CLogger.LogErr("_WindowState = this.WindowState",ex);
            }

            try
            {
            // Right-to-left layout runs after the saved size is restored, so it uses the final
            // Width. The first clock digit sits 100 pixels in from the right edge, and each
            // following digit starts where the previous one ends.
            if (_Token.eLangDir == eDir_t.RTL) 
            {
              lblRelpStop.Dock = DockStyle.Right; 
              lblTempOffLine.Dock = DockStyle.Right; 

              ClockDigit_0.Left = this.Width - 100;

              // Example with Width 1200 and 20-pixel-wide digits: ClockDigit_0 at 1100,
              // ClockDigit_1 at 1120, the centre piece at 1140, ClockDigit_2 at 1160, ClockDigit_3
              // at 1180.
              ClockDigit_1.Left = ClockDigit_0.Left + ClockDigit_0.Width;
              ClockDigit_Center.Left = ClockDigit_1.Left + ClockDigit_1.Width;
              ClockDigit_2.Left    = ClockDigit_Center.Left + ClockDigit_Center.Width;
              ClockDigit_3.Left    = ClockDigit_2.Left + ClockDigit_2.Width;

              // The date label goes 20 pixels to the left of the first digit, the contact button
              // 20 pixels left of the date, and the progress bar 50 pixels left of the date.
              lblClockDate.Left  = ClockDigit_0.Left - lblClockDate.Width - 20;
              btContactUs.Left   = lblClockDate.Left - btContactUs.Width - 20;

              progressBar1.Left   = lblClockDate.Left - progressBar1.Width- 50;

              // Both item combo boxes stay left-to-right even when the rest of the layout is
              // mirrored.
              ddlItems.RightToLeft =  ddlItemBranches.RightToLeft = RightToLeft.No;
            }
            }
            catch {}

            
            // Subscribed inside Load rather than in the constructor; Shown is raised after Load
            // completes, so the handler still fires for this first display.
            Shown           += new EventHandler(Form1_Shown);

            // Subscribes to three token events: resource changes, connect-to-server display
            // requests and general notifications. Because the form has registered itself in the
            // token's Forms list, all three handlers are bound to this instance.
            _Settings.Token.ResChangedEvent.ResChangedEvent += new CResChangedEvent.ResChangedDelegate(ResChangedEvent_ResChangedEvent);
            _Settings.Token.DisplayConnectToServer_Event.DisplayConnectToServer_Event += new CDisplayConnectToServer_Event.DisplayConnectToServer_Delegate(DisplayConnectToServer_Event_DisplayConnectToServer_Event);
            _Settings.Token.GeneralEvent.GeneralEvent_Event += new CGeneralEvent.GeneralEvent_Delegate(GeneralEvent_GeneralEvent_Event);

            try
            {
            // Loads the "TopBar.htm" template for the current language; the Replace calls below
            // adapt it for this window.
            string szHtml = CWasMisc.InnerHTML("TopBar.htm",_mdb, _Settings.Token, _Settings.Token.eLang);
            
            // Redirects relative "Css\" references to the token's CSS directory.
            szHtml       = szHtml.Replace("Css\\",_Settings.Token.sCssDir);
            // The default stylesheet becomes Hotel.css for Hebrew, or Hotel_<iLang>.css otherwise;
            // for example iLang 2 gives Hotel_2.css.
            szHtml       = szHtml.Replace("Default.css", _Settings.Token.eLang == eLang_t.HEB ? "Hotel.css" : "Hotel_" + _Settings.Token.iLang.ToString() + ".css");
            // Both backslash and forward-slash image paths are rewritten, so templates using
            // either style resolve to the token's images directory.
            szHtml       = szHtml.Replace("Images\\",_Settings.Token.sImagesDir);
            szHtml = szHtml.Replace("Images/", _Settings.Token.sImagesDir);
            // Button and dropdown handlers in the template are rerouted to window.external, so
            // page clicks and selection changes call the bt_Click and ddl_Change members of the
            // page's scripting object.
            szHtml       = szHtml.Replace("bt_Click", "window.external.bt_Click");
            szHtml = szHtml.Replace("ddl_Change(this.id)", "window.external.ddl_Change(this.id)");
                        
            // Setting DocumentText loads asynchronously, and completion is raised later through
            // the message loop, so attaching DocumentCompleted on the next line still catches this
            // load.
            webBrowserTopBar.DocumentText = szHtml;

            // Any exception while building or loading the top bar is swallowed, which leaves the
            // bar without content while the rest of the form keeps working.
            webBrowserTopBar.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(WebBrowserTopBar_DocumentCompleted);


            }
            catch {}

        }
  }
}
