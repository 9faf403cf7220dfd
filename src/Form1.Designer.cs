namespace MidaLia
{
    public partial class Form1
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MidaLia.Form1));
            this.ddlItemBranches = new System.Windows.Forms.ComboBox();
            this.lblClockDate = new System.Windows.Forms.Label();
            this.ClockDigit_3 = new System.Windows.Forms.PictureBox();
            this.ClockDigit_2 = new System.Windows.Forms.PictureBox();
            this.ClockDigit_Center = new System.Windows.Forms.PictureBox();
            this.ClockDigit_1 = new System.Windows.Forms.PictureBox();
            this.ClockDigit_0 = new System.Windows.Forms.PictureBox();
            this.lblTempOffLine = new System.Windows.Forms.Label();
            this.btContactUs = new System.Windows.Forms.PictureBox();
            this.btHelp = new System.Windows.Forms.PictureBox();
            this.btExit = new System.Windows.Forms.PictureBox();
            this.lblSchedLoop = new System.Windows.Forms.Label();
            this.lblStationSleep = new System.Windows.Forms.Label();
            this.lblRelpStop = new System.Windows.Forms.Label();
            this.ddlItems = new System.Windows.Forms.ComboBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.logOffToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changePwdToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.actionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.findReservationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.findInvoiceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.findClientToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_FindCoupon = new System.Windows.Forms.ToolStripMenuItem();
            this.checkManuyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.addNoticeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.roomMaintenanceToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.mergeClientsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.eZCreditToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.marketingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.inquiriesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.planningBoardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.workereSchedulerBoardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkInOutBoardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aptMngToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.inventoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.inventoryInToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.inventoryOutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.inventoryStocktakingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rptInventoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.exportToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.exportExcelToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.exportHashavshevetToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.openFormatToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFrmtToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.peletHazutiToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.peletDocsTotalToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.invoiceDocHeaderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.invoiceDocLinesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.invoiceTenderLinesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
            this.ordersPeletToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.orderLinesPeletToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ordersAddsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.cashRegRibbonToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkLineIdContinuityToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.importToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importExtrasToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.replicateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.priceListsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.frmItemPriceToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.priceLevelsBetweenDatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.priceListHotelsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.frmAddsPriceList2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.extrasAndDeptsMngToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.dayUsePriceListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.frmPriceLevels2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deptsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.priceCategoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.generalSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.paramsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.generalParamsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.itemsListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.itemBranchesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.frmAgentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.couponTypesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.holidaysEventsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.advertisersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.salesSegmentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.profitCentersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.vendorsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.usersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.couponPublicationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.myCouponTypesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.couponsCreateSeriesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dynamicCouponSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
            this.roomsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.frmSIRoomsNamesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.subItemsInfoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.roomsInfoToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.cleanTypesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mngRoomsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.billsTypesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.roomGroupsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.roomStatusToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.ordersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resFormSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.guestRegCardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.frmGreetingsSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sMSSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clientStatusTypesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.invoiceBookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.invoiceBookParamsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.hashExportSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tblBarcodesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.accClientToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.expensesTypesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openingCreditsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showMoveInToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.voucherTypesToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.cashRegNamesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.taxSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.activitiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.actSetCenterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.activitiesTypesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.activitesJoinExtrasToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.actvTreatTypesToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.serviceWorkersToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.activityInfoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.activityResourcesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.restaurantToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.waitersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tableSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
            this.tempOffLineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.offlineToOnlineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.languageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.usToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.hebToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.russianToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dictionaryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sysMsgsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel_ver = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel_Clerk = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel3 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel3 = new System.Windows.Forms.Panel();
            this.webBrowserTopBar = new System.Windows.Forms.WebBrowser();
            ((System.ComponentModel.ISupportInitialize)(this.ClockDigit_3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClockDigit_2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClockDigit_Center)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClockDigit_1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClockDigit_0)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btContactUs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btHelp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btExit)).BeginInit();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // ddlItemBranches
            // 
            this.ddlItemBranches.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.ddlItemBranches.FormattingEnabled = true;
            this.ddlItemBranches.Location = new System.Drawing.Point(342, 11);
            this.ddlItemBranches.Name = "ddlItemBranches";
            this.ddlItemBranches.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.ddlItemBranches.Size = new System.Drawing.Size(177, 24);
            this.ddlItemBranches.TabIndex = 22;
            this.ddlItemBranches.Visible = false;
            this.ddlItemBranches.SelectedIndexChanged += new System.EventHandler(this.ddlItemBranches_SelectedIndexChanged);
            // 
            // lblClockDate
            // 
            this.lblClockDate.Font = new System.Drawing.Font("Palatino Linotype", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblClockDate.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(27)))), ((int)(((byte)(148)))), ((int)(((byte)(194)))));
            this.lblClockDate.Location = new System.Drawing.Point(85, 0);
            this.lblClockDate.Name = "lblClockDate";
            this.lblClockDate.Size = new System.Drawing.Size(125, 38);
            this.lblClockDate.TabIndex = 21;
            this.lblClockDate.Text = "27/03/2017";
            this.lblClockDate.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblClockDate.Visible = false;
            // 
            // ClockDigit_3
            // 
            this.ClockDigit_3.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ClockDigit_3.BackgroundImage")));
            this.ClockDigit_3.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ClockDigit_3.Location = new System.Drawing.Point(64, 5);
            this.ClockDigit_3.Name = "ClockDigit_3";
            this.ClockDigit_3.Size = new System.Drawing.Size(13, 38);
            this.ClockDigit_3.TabIndex = 20;
            this.ClockDigit_3.TabStop = false;
            this.ClockDigit_3.Visible = false;
            // 
            // ClockDigit_2
            // 
            this.ClockDigit_2.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ClockDigit_2.BackgroundImage")));
            this.ClockDigit_2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ClockDigit_2.Location = new System.Drawing.Point(51, 5);
            this.ClockDigit_2.Name = "ClockDigit_2";
            this.ClockDigit_2.Size = new System.Drawing.Size(13, 38);
            this.ClockDigit_2.TabIndex = 19;
            this.ClockDigit_2.TabStop = false;
            this.ClockDigit_2.Visible = false;
            // 
            // ClockDigit_Center
            // 
            this.ClockDigit_Center.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ClockDigit_Center.BackgroundImage")));
            this.ClockDigit_Center.Location = new System.Drawing.Point(46, 5);
            this.ClockDigit_Center.Name = "ClockDigit_Center";
            this.ClockDigit_Center.Size = new System.Drawing.Size(5, 38);
            this.ClockDigit_Center.TabIndex = 18;
            this.ClockDigit_Center.TabStop = false;
            this.ClockDigit_Center.Visible = false;
            // 
            // ClockDigit_1
            // 
            this.ClockDigit_1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ClockDigit_1.BackgroundImage")));
            this.ClockDigit_1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ClockDigit_1.Location = new System.Drawing.Point(33, 5);
            this.ClockDigit_1.Name = "ClockDigit_1";
            this.ClockDigit_1.Size = new System.Drawing.Size(13, 38);
            this.ClockDigit_1.TabIndex = 17;
            this.ClockDigit_1.TabStop = false;
            this.ClockDigit_1.Visible = false;
            // 
            // ClockDigit_0
            // 
            this.ClockDigit_0.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ClockDigit_0.BackgroundImage")));
            this.ClockDigit_0.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ClockDigit_0.Location = new System.Drawing.Point(20, 5);
            this.ClockDigit_0.Name = "ClockDigit_0";
            this.ClockDigit_0.Size = new System.Drawing.Size(13, 38);
            this.ClockDigit_0.TabIndex = 16;
            this.ClockDigit_0.TabStop = false;
            this.ClockDigit_0.Visible = false;
            // 
            // lblTempOffLine
            // 
            this.lblTempOffLine.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this.lblTempOffLine.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblTempOffLine.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblTempOffLine.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.lblTempOffLine.Location = new System.Drawing.Point(5, 0);
            this.lblTempOffLine.Name = "lblTempOffLine";
            this.lblTempOffLine.Size = new System.Drawing.Size(7, 48);
            this.lblTempOffLine.TabIndex = 15;
            this.lblTempOffLine.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblTempOffLine.Visible = false;
            this.lblTempOffLine.Click += new System.EventHandler(this.lblTempOffLine_Click);
            // 
            // btContactUs
            // 
            this.btContactUs.BackColor = System.Drawing.Color.Transparent;
            this.btContactUs.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btContactUs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.btContactUs.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btContactUs.Image = global::MidaLia.Properties.Resources.ContactUs;
            this.btContactUs.Location = new System.Drawing.Point(216, 10);
            this.btContactUs.Name = "btContactUs";
            this.btContactUs.Size = new System.Drawing.Size(25, 25);
            this.btContactUs.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.btContactUs.TabIndex = 11;
            this.btContactUs.TabStop = false;
            this.toolTip1.SetToolTip(this.btContactUs, "ContactUs");
            this.btContactUs.Visible = false;
            this.btContactUs.Click += new System.EventHandler(this.btContactUs_Click);
            // 
            // btHelp
            // 
            this.btHelp.BackColor = System.Drawing.Color.Transparent;
            this.btHelp.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btHelp.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.btHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btHelp.Image = global::MidaLia.Properties.Resources.btHelp2;
            this.btHelp.Location = new System.Drawing.Point(661, 5);
            this.btHelp.Name = "btHelp";
            this.btHelp.Size = new System.Drawing.Size(25, 25);
            this.btHelp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.btHelp.TabIndex = 10;
            this.btHelp.TabStop = false;
            this.btHelp.Visible = false;
            this.btHelp.Click += new System.EventHandler(this.btHelp_Click);
            // 
            // btExit
            // 
            this.btExit.BackColor = System.Drawing.Color.Transparent;
            this.btExit.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btExit.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.btExit.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btExit.Image = global::MidaLia.Properties.Resources.X;
            this.btExit.Location = new System.Drawing.Point(635, 5);
            this.btExit.Name = "btExit";
            this.btExit.Size = new System.Drawing.Size(25, 25);
            this.btExit.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.btExit.TabIndex = 9;
            this.btExit.TabStop = false;
            this.btExit.Visible = false;
            this.btExit.Click += new System.EventHandler(this.btExit_Click);
            // 
            // lblSchedLoop
            // 
            this.lblSchedLoop.BackColor = System.Drawing.Color.OliveDrab;
            this.lblSchedLoop.Location = new System.Drawing.Point(363, 10);
            this.lblSchedLoop.Name = "lblSchedLoop";
            this.lblSchedLoop.Size = new System.Drawing.Size(34, 11);
            this.lblSchedLoop.TabIndex = 8;
            this.lblSchedLoop.Visible = false;
            // 
            // lblStationSleep
            // 
            this.lblStationSleep.BackColor = System.Drawing.Color.Gold;
            this.lblStationSleep.Location = new System.Drawing.Point(306, 10);
            this.lblStationSleep.Name = "lblStationSleep";
            this.lblStationSleep.Size = new System.Drawing.Size(17, 11);
            this.lblStationSleep.TabIndex = 7;
            this.lblStationSleep.Visible = false;
            // 
            // lblRelpStop
            // 
            this.lblRelpStop.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.lblRelpStop.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblRelpStop.Location = new System.Drawing.Point(0, 0);
            this.lblRelpStop.Name = "lblRelpStop";
            this.lblRelpStop.Size = new System.Drawing.Size(5, 48);
            this.lblRelpStop.TabIndex = 6;
            this.lblRelpStop.Visible = false;
            // 
            // ddlItems
            // 
            this.ddlItems.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.ddlItems.FormattingEnabled = true;
            this.ddlItems.Location = new System.Drawing.Point(478, 11);
            this.ddlItems.Name = "ddlItems";
            this.ddlItems.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.ddlItems.Size = new System.Drawing.Size(177, 24);
            this.ddlItems.TabIndex = 5;
            this.ddlItems.Visible = false;
            this.ddlItems.SelectedIndexChanged += new System.EventHandler(this.ddlItems_SelectedIndexChanged);
            // 
            // progressBar1
            // 
            this.progressBar1.BackColor = System.Drawing.Color.CornflowerBlue;
            this.progressBar1.ForeColor = System.Drawing.Color.GreenYellow;
            this.progressBar1.Location = new System.Drawing.Point(280, 10);
            this.progressBar1.Maximum = 15;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(83, 11);
            this.progressBar1.Step = 1;
            this.progressBar1.TabIndex = 1;
            this.progressBar1.Value = 15;
            this.progressBar1.Visible = false;
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.actionsToolStripMenuItem,
            this.SettingsToolStripMenuItem,
            this.aboutToolStripMenuItem,
            this.languageToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1206, 24);
            this.menuStrip1.TabIndex = 7;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.logOffToolStripMenuItem,
            this.changePwdToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            this.fileToolStripMenuItem.Click += new System.EventHandler(this.fileToolStripMenuItem_Click);
            // 
            // logOffToolStripMenuItem
            // 
            this.logOffToolStripMenuItem.Name = "logOffToolStripMenuItem";
            this.logOffToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.logOffToolStripMenuItem.Text = "Log off";
            this.logOffToolStripMenuItem.Click += new System.EventHandler(this.logOffToolStripMenuItem_Click);
            // 
            // changePwdToolStripMenuItem
            // 
            this.changePwdToolStripMenuItem.Name = "changePwdToolStripMenuItem";
            this.changePwdToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.changePwdToolStripMenuItem.Text = "ChangePwd";
            this.changePwdToolStripMenuItem.Click += new System.EventHandler(this.changePwdToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // actionsToolStripMenuItem
            // 
            this.actionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.findReservationToolStripMenuItem,
            this.findInvoiceToolStripMenuItem,
            this.findClientToolStripMenuItem,
            this.toolStripMenuItem_FindCoupon,
            this.checkManuyToolStripMenuItem,
            this.toolStripSeparator7,
            this.addNoticeToolStripMenuItem,
            this.roomMaintenanceToolStripMenuItem1,
            this.mergeClientsToolStripMenuItem1,
            this.eZCreditToolStripMenuItem,
            this.toolStripSeparator8,
            this.marketingToolStripMenuItem,
            this.inquiriesToolStripMenuItem,
            this.planningBoardToolStripMenuItem,
            this.workereSchedulerBoardToolStripMenuItem,
            this.checkInOutBoardToolStripMenuItem,
            this.aptMngToolStripMenuItem,
            this.inventoryToolStripMenuItem,
            this.toolStripSeparator11,
            this.exportToolStripMenuItem1,
            this.openFormatToolStripMenuItem,
            this.importToolStripMenuItem});
            this.actionsToolStripMenuItem.Name = "actionsToolStripMenuItem";
            this.actionsToolStripMenuItem.Size = new System.Drawing.Size(59, 20);
            this.actionsToolStripMenuItem.Text = "Actions";
            this.actionsToolStripMenuItem.Click += new System.EventHandler(this.actionsToolStripMenuItem_Click_1);
            // 
            // findReservationToolStripMenuItem
            // 
            this.findReservationToolStripMenuItem.Name = "findReservationToolStripMenuItem";
            this.findReservationToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.findReservationToolStripMenuItem.Text = "FindReservation";
            this.findReservationToolStripMenuItem.Click += new System.EventHandler(this.findReservationToolStripMenuItem_Click);
            // 
            // findInvoiceToolStripMenuItem
            // 
            this.findInvoiceToolStripMenuItem.Name = "findInvoiceToolStripMenuItem";
            this.findInvoiceToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.findInvoiceToolStripMenuItem.Text = "FindInvoice";
            this.findInvoiceToolStripMenuItem.Click += new System.EventHandler(this.findInvoiceToolStripMenuItem_Click);
            // 
            // findClientToolStripMenuItem
            // 
            this.findClientToolStripMenuItem.Name = "findClientToolStripMenuItem";
            this.findClientToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.findClientToolStripMenuItem.Text = "FindClient";
            this.findClientToolStripMenuItem.Click += new System.EventHandler(this.findClientToolStripMenuItem_Click);
            // 
            // toolStripMenuItem_FindCoupon
            // 
            this.toolStripMenuItem_FindCoupon.Name = "toolStripMenuItem_FindCoupon";
            this.toolStripMenuItem_FindCoupon.Size = new System.Drawing.Size(201, 22);
            this.toolStripMenuItem_FindCoupon.Text = "FindCoupon";
            this.toolStripMenuItem_FindCoupon.Click += new System.EventHandler(this.toolStripMenuItem_FindCoupon_Click);
            // 
            // checkManuyToolStripMenuItem
            // 
            this.checkManuyToolStripMenuItem.Name = "checkManuyToolStripMenuItem";
            this.checkManuyToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.checkManuyToolStripMenuItem.Text = "CheckManuy";
            this.checkManuyToolStripMenuItem.Click += new System.EventHandler(this.checkManuyToolStripMenuItem_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(198, 6);
            // 
            // addNoticeToolStripMenuItem
            // 
            this.addNoticeToolStripMenuItem.Name = "addNoticeToolStripMenuItem";
            this.addNoticeToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.addNoticeToolStripMenuItem.Text = "AddNotice";
            this.addNoticeToolStripMenuItem.Click += new System.EventHandler(this.addNoticeToolStripMenuItem_Click);
            // 
            // roomMaintenanceToolStripMenuItem1
            // 
            this.roomMaintenanceToolStripMenuItem1.Name = "roomMaintenanceToolStripMenuItem1";
            this.roomMaintenanceToolStripMenuItem1.Size = new System.Drawing.Size(201, 22);
            this.roomMaintenanceToolStripMenuItem1.Tag = "RoomsOnly";
            this.roomMaintenanceToolStripMenuItem1.Text = "RoomMaintenance";
            this.roomMaintenanceToolStripMenuItem1.Click += new System.EventHandler(this.roomMaintenanceToolStripMenuItem1_Click);
            // 
            // mergeClientsToolStripMenuItem1
            // 
            this.mergeClientsToolStripMenuItem1.Name = "mergeClientsToolStripMenuItem1";
            this.mergeClientsToolStripMenuItem1.Size = new System.Drawing.Size(201, 22);
            this.mergeClientsToolStripMenuItem1.Text = "MergeClients";
            this.mergeClientsToolStripMenuItem1.Click += new System.EventHandler(this.mergeClientsToolStripMenuItem1_Click);
            // 
            // eZCreditToolStripMenuItem
            // 
            this.eZCreditToolStripMenuItem.Name = "eZCreditToolStripMenuItem";
            this.eZCreditToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.eZCreditToolStripMenuItem.Text = "EZCredit";
            this.eZCreditToolStripMenuItem.Click += new System.EventHandler(this.eZCreditToolStripMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(198, 6);
            // 
            // marketingToolStripMenuItem
            // 
            this.marketingToolStripMenuItem.Name = "marketingToolStripMenuItem";
            this.marketingToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.marketingToolStripMenuItem.Text = "Marketing";
            this.marketingToolStripMenuItem.Click += new System.EventHandler(this.marketingToolStripMenuItem_Click);
            // 
            // inquiriesToolStripMenuItem
            // 
            this.inquiriesToolStripMenuItem.Name = "inquiriesToolStripMenuItem";
            this.inquiriesToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.inquiriesToolStripMenuItem.Text = "Inquiries";
            this.inquiriesToolStripMenuItem.Click += new System.EventHandler(this.inquiriesToolStripMenuItem_Click);
            // 
            // planningBoardToolStripMenuItem
            // 
            this.planningBoardToolStripMenuItem.Name = "planningBoardToolStripMenuItem";
            this.planningBoardToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.planningBoardToolStripMenuItem.Text = "PlanningBoard";
            this.planningBoardToolStripMenuItem.Visible = false;
            this.planningBoardToolStripMenuItem.Click += new System.EventHandler(this.planningBoardToolStripMenuItem_Click);
            // 
            // workereSchedulerBoardToolStripMenuItem
            // 
            this.workereSchedulerBoardToolStripMenuItem.Name = "workereSchedulerBoardToolStripMenuItem";
            this.workereSchedulerBoardToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.workereSchedulerBoardToolStripMenuItem.Text = "WorkereSchedulerBoard";
            this.workereSchedulerBoardToolStripMenuItem.Click += new System.EventHandler(this.workereSchedulerBoardToolStripMenuItem_Click);
            // 
            // checkInOutBoardToolStripMenuItem
            // 
            this.checkInOutBoardToolStripMenuItem.Name = "checkInOutBoardToolStripMenuItem";
            this.checkInOutBoardToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.checkInOutBoardToolStripMenuItem.Text = "CheckInOutBoard";
            this.checkInOutBoardToolStripMenuItem.Visible = false;
            this.checkInOutBoardToolStripMenuItem.Click += new System.EventHandler(this.checkInOutBoardToolStripMenuItem_Click);
            // 
            // aptMngToolStripMenuItem
            // 
            this.aptMngToolStripMenuItem.Name = "aptMngToolStripMenuItem";
            this.aptMngToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.aptMngToolStripMenuItem.Text = "AptMng";
            this.aptMngToolStripMenuItem.Click += new System.EventHandler(this.aptMngToolStripMenuItem_Click);
            // 
            // inventoryToolStripMenuItem
            // 
            this.inventoryToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.inventoryInToolStripMenuItem,
            this.inventoryOutToolStripMenuItem,
            this.inventoryStocktakingToolStripMenuItem,
            this.rptInventoryToolStripMenuItem});
            this.inventoryToolStripMenuItem.Name = "inventoryToolStripMenuItem";
            this.inventoryToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.inventoryToolStripMenuItem.Text = "Inventory";
            this.inventoryToolStripMenuItem.Click += new System.EventHandler(this.inventoryToolStripMenuItem_Click);
            // 
            // inventoryInToolStripMenuItem
            // 
            this.inventoryInToolStripMenuItem.Name = "inventoryInToolStripMenuItem";
            this.inventoryInToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.inventoryInToolStripMenuItem.Text = "InventoryIn";
            this.inventoryInToolStripMenuItem.Click += new System.EventHandler(this.inventoryInToolStripMenuItem_Click);
            // 
            // inventoryOutToolStripMenuItem
            // 
            this.inventoryOutToolStripMenuItem.Name = "inventoryOutToolStripMenuItem";
            this.inventoryOutToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.inventoryOutToolStripMenuItem.Text = "InventoryOut";
            this.inventoryOutToolStripMenuItem.Click += new System.EventHandler(this.inventoryOutToolStripMenuItem_Click);
            // 
            // inventoryStocktakingToolStripMenuItem
            // 
            this.inventoryStocktakingToolStripMenuItem.Name = "inventoryStocktakingToolStripMenuItem";
            this.inventoryStocktakingToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.inventoryStocktakingToolStripMenuItem.Text = "Inventory_Stocktaking";
            this.inventoryStocktakingToolStripMenuItem.Click += new System.EventHandler(this.inventoryStocktakingToolStripMenuItem_Click);
            // 
            // rptInventoryToolStripMenuItem
            // 
            this.rptInventoryToolStripMenuItem.Name = "rptInventoryToolStripMenuItem";
            this.rptInventoryToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.rptInventoryToolStripMenuItem.Text = "RptInventory";
            this.rptInventoryToolStripMenuItem.Click += new System.EventHandler(this.rptInventoryToolStripMenuItem_Click);
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            this.toolStripSeparator11.Size = new System.Drawing.Size(198, 6);
            // 
            // exportToolStripMenuItem1
            // 
            this.exportToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exportExcelToolStripMenuItem1,
            this.exportHashavshevetToolStripMenuItem1});
            this.exportToolStripMenuItem1.Name = "exportToolStripMenuItem1";
            this.exportToolStripMenuItem1.Size = new System.Drawing.Size(201, 22);
            this.exportToolStripMenuItem1.Text = "Export";
            // 
            // exportExcelToolStripMenuItem1
            // 
            this.exportExcelToolStripMenuItem1.Name = "exportExcelToolStripMenuItem1";
            this.exportExcelToolStripMenuItem1.Size = new System.Drawing.Size(181, 22);
            this.exportExcelToolStripMenuItem1.Text = "ExportExcel";
            this.exportExcelToolStripMenuItem1.Click += new System.EventHandler(this.exportExcelToolStripMenuItem1_Click);
            // 
            // exportHashavshevetToolStripMenuItem1
            // 
            this.exportHashavshevetToolStripMenuItem1.Name = "exportHashavshevetToolStripMenuItem1";
            this.exportHashavshevetToolStripMenuItem1.Size = new System.Drawing.Size(181, 22);
            this.exportHashavshevetToolStripMenuItem1.Text = "exportHashavshevet";
            this.exportHashavshevetToolStripMenuItem1.Click += new System.EventHandler(this.exportHashavshevetToolStripMenuItem1_Click);
            // 
            // openFormatToolStripMenuItem
            // 
            this.openFormatToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openFrmtToolStripMenuItem2,
            this.peletHazutiToolStripMenuItem1,
            this.checkLineIdContinuityToolStripMenuItem1});
            this.openFormatToolStripMenuItem.Name = "openFormatToolStripMenuItem";
            this.openFormatToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.openFormatToolStripMenuItem.Text = "OpenFormat";
            // 
            // openFrmtToolStripMenuItem2
            // 
            this.openFrmtToolStripMenuItem2.Name = "openFrmtToolStripMenuItem2";
            this.openFrmtToolStripMenuItem2.Size = new System.Drawing.Size(195, 22);
            this.openFrmtToolStripMenuItem2.Text = "OpenFrmt";
            this.openFrmtToolStripMenuItem2.Click += new System.EventHandler(this.openFrmtToolStripMenuItem2_Click);
            // 
            // peletHazutiToolStripMenuItem1
            // 
            this.peletHazutiToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.peletDocsTotalToolStripMenuItem1,
            this.toolStripSeparator12,
            this.invoiceDocHeaderToolStripMenuItem,
            this.invoiceDocLinesToolStripMenuItem,
            this.invoiceTenderLinesToolStripMenuItem,
            this.toolStripSeparator13,
            this.ordersPeletToolStripMenuItem,
            this.orderLinesPeletToolStripMenuItem,
            this.ordersAddsToolStripMenuItem,
            this.toolStripSeparator2,
            this.cashRegRibbonToolStripMenuItem});
            this.peletHazutiToolStripMenuItem1.Name = "peletHazutiToolStripMenuItem1";
            this.peletHazutiToolStripMenuItem1.Size = new System.Drawing.Size(195, 22);
            this.peletHazutiToolStripMenuItem1.Text = "PeletHazuti";
            // 
            // peletDocsTotalToolStripMenuItem1
            // 
            this.peletDocsTotalToolStripMenuItem1.Name = "peletDocsTotalToolStripMenuItem1";
            this.peletDocsTotalToolStripMenuItem1.Size = new System.Drawing.Size(174, 22);
            this.peletDocsTotalToolStripMenuItem1.Text = "PeletDocsTotal";
            this.peletDocsTotalToolStripMenuItem1.Click += new System.EventHandler(this.peletDocsTotalToolStripMenuItem1_Click);
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            this.toolStripSeparator12.Size = new System.Drawing.Size(171, 6);
            // 
            // invoiceDocHeaderToolStripMenuItem
            // 
            this.invoiceDocHeaderToolStripMenuItem.Name = "invoiceDocHeaderToolStripMenuItem";
            this.invoiceDocHeaderToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
            this.invoiceDocHeaderToolStripMenuItem.Text = "invoiceDocHeader";
            this.invoiceDocHeaderToolStripMenuItem.Click += new System.EventHandler(this.invoiceDocHeaderToolStripMenuItem_Click_1);
            // 
            // invoiceDocLinesToolStripMenuItem
            // 
            this.invoiceDocLinesToolStripMenuItem.Name = "invoiceDocLinesToolStripMenuItem";
            this.invoiceDocLinesToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
            this.invoiceDocLinesToolStripMenuItem.Text = "InvoiceDocLines";
            this.invoiceDocLinesToolStripMenuItem.Click += new System.EventHandler(this.invoiceDocLinesToolStripMenuItem_Click_1);
            // 
            // invoiceTenderLinesToolStripMenuItem
            // 
            this.invoiceTenderLinesToolStripMenuItem.Name = "invoiceTenderLinesToolStripMenuItem";
            this.invoiceTenderLinesToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
            this.invoiceTenderLinesToolStripMenuItem.Text = "InvoiceTenderLines";
            this.invoiceTenderLinesToolStripMenuItem.Click += new System.EventHandler(this.invoiceTenderLinesToolStripMenuItem_Click_1);
            // 
            // toolStripSeparator13
            // 
            this.toolStripSeparator13.Name = "toolStripSeparator13";
            this.toolStripSeparator13.Size = new System.Drawing.Size(171, 6);
            // 
            // ordersPeletToolStripMenuItem
            // 
            this.ordersPeletToolStripMenuItem.Name = "ordersPeletToolStripMenuItem";
            this.ordersPeletToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
            this.ordersPeletToolStripMenuItem.Text = "OrdersPelet";
            this.ordersPeletToolStripMenuItem.Click += new System.EventHandler(this.ordersPeletToolStripMenuItem_Click_1);
            // 
            // orderLinesPeletToolStripMenuItem
            // 
            this.orderLinesPeletToolStripMenuItem.Name = "orderLinesPeletToolStripMenuItem";
            this.orderLinesPeletToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
            this.orderLinesPeletToolStripMenuItem.Text = "OrderLinesPelet";
            this.orderLinesPeletToolStripMenuItem.Click += new System.EventHandler(this.orderLinesPeletToolStripMenuItem_Click_1);
            // 
            // ordersAddsToolStripMenuItem
            // 
            this.ordersAddsToolStripMenuItem.Name = "ordersAddsToolStripMenuItem";
            this.ordersAddsToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
            this.ordersAddsToolStripMenuItem.Text = "OrdersAdds";
            this.ordersAddsToolStripMenuItem.Click += new System.EventHandler(this.ordersAddsToolStripMenuItem_Click_1);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(171, 6);
            // 
            // cashRegRibbonToolStripMenuItem
            // 
            this.cashRegRibbonToolStripMenuItem.Name = "cashRegRibbonToolStripMenuItem";
            this.cashRegRibbonToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
            this.cashRegRibbonToolStripMenuItem.Text = "CashRegRibbon";
            this.cashRegRibbonToolStripMenuItem.Click += new System.EventHandler(this.cashRegRibbonToolStripMenuItem_Click);
            // 
            // checkLineIdContinuityToolStripMenuItem1
            // 
            this.checkLineIdContinuityToolStripMenuItem1.Name = "checkLineIdContinuityToolStripMenuItem1";
            this.checkLineIdContinuityToolStripMenuItem1.Size = new System.Drawing.Size(195, 22);
            this.checkLineIdContinuityToolStripMenuItem1.Text = "CheckLineIdContinuity";
            this.checkLineIdContinuityToolStripMenuItem1.Click += new System.EventHandler(this.checkLineIdContinuityToolStripMenuItem1_Click);
            // 
            // importToolStripMenuItem
            // 
            this.importToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.importExtrasToolStripMenuItem});
            this.importToolStripMenuItem.Name = "importToolStripMenuItem";
            this.importToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.importToolStripMenuItem.Text = "Import";
            // 
            // importExtrasToolStripMenuItem
            // 
            this.importExtrasToolStripMenuItem.Name = "importExtrasToolStripMenuItem";
            this.importExtrasToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
            this.importExtrasToolStripMenuItem.Text = "ImportExtras";
            this.importExtrasToolStripMenuItem.Click += new System.EventHandler(this.importExtrasToolStripMenuItem_Click);
            // 
            // SettingsToolStripMenuItem
            // 
            this.SettingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.refreshDataToolStripMenuItem,
            this.replicateToolStripMenuItem,
            this.priceListsToolStripMenuItem,
            this.generalSettingsToolStripMenuItem,
            this.roomsToolStripMenuItem,
            this.ordersToolStripMenuItem,
            this.setingsToolStripMenuItem,
            this.invoiceBookToolStripMenuItem,
            this.taxSettingsToolStripMenuItem,
            this.activitiesToolStripMenuItem,
            this.restaurantToolStripMenuItem,
            this.toolStripSeparator15,
            this.tempOffLineToolStripMenuItem,
            this.offlineToOnlineToolStripMenuItem});
            this.SettingsToolStripMenuItem.Name = "SettingsToolStripMenuItem";
            this.SettingsToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.SettingsToolStripMenuItem.Text = "Settings";
            this.SettingsToolStripMenuItem.Click += new System.EventHandler(this.actionsToolStripMenuItem_Click);
            // 
            // refreshDataToolStripMenuItem
            // 
            this.refreshDataToolStripMenuItem.Name = "refreshDataToolStripMenuItem";
            this.refreshDataToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.refreshDataToolStripMenuItem.Text = "RefreshData";
            this.refreshDataToolStripMenuItem.Click += new System.EventHandler(this.refreshDataToolStripMenuItem_Click);
            // 
            // replicateToolStripMenuItem
            // 
            this.replicateToolStripMenuItem.Name = "replicateToolStripMenuItem";
            this.replicateToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.replicateToolStripMenuItem.Text = "Replicate";
            this.replicateToolStripMenuItem.Click += new System.EventHandler(this.replicateToolStripMenuItem_Click);
            // 
            // priceListsToolStripMenuItem
            // 
            this.priceListsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.frmItemPriceToolStripMenuItem1,
            this.priceLevelsBetweenDatesToolStripMenuItem,
            this.priceListHotelsToolStripMenuItem,
            this.toolStripSeparator9,
            this.frmAddsPriceList2ToolStripMenuItem,
            this.extrasAndDeptsMngToolStripMenuItem,
            this.toolStripSeparator10,
            this.dayUsePriceListToolStripMenuItem,
            this.toolStripSeparator1,
            this.frmPriceLevels2ToolStripMenuItem,
            this.deptsToolStripMenuItem,
            this.priceCategoryToolStripMenuItem});
            this.priceListsToolStripMenuItem.Name = "priceListsToolStripMenuItem";
            this.priceListsToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.priceListsToolStripMenuItem.Text = "PriceLists";
            this.priceListsToolStripMenuItem.Click += new System.EventHandler(this.priceListsToolStripMenuItem_Click);
            // 
            // frmItemPriceToolStripMenuItem1
            // 
            this.frmItemPriceToolStripMenuItem1.Name = "frmItemPriceToolStripMenuItem1";
            this.frmItemPriceToolStripMenuItem1.Size = new System.Drawing.Size(211, 22);
            this.frmItemPriceToolStripMenuItem1.Tag = "RoomsOnly";
            this.frmItemPriceToolStripMenuItem1.Text = "frmItemPrice";
            this.frmItemPriceToolStripMenuItem1.Click += new System.EventHandler(this.frmItemPriceToolStripMenuItem1_Click);
            // 
            // priceLevelsBetweenDatesToolStripMenuItem
            // 
            this.priceLevelsBetweenDatesToolStripMenuItem.Name = "priceLevelsBetweenDatesToolStripMenuItem";
            this.priceLevelsBetweenDatesToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.priceLevelsBetweenDatesToolStripMenuItem.Tag = "RoomsOnly";
            this.priceLevelsBetweenDatesToolStripMenuItem.Text = "PriceLevels_BetweenDates";
            this.priceLevelsBetweenDatesToolStripMenuItem.Click += new System.EventHandler(this.priceLevelsBetweenDatesToolStripMenuItem_Click);
            // 
            // priceListHotelsToolStripMenuItem
            // 
            this.priceListHotelsToolStripMenuItem.Name = "priceListHotelsToolStripMenuItem";
            this.priceListHotelsToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.priceListHotelsToolStripMenuItem.Text = "PriceList_Hotels";
            this.priceListHotelsToolStripMenuItem.Click += new System.EventHandler(this.priceListHotelsToolStripMenuItem_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(208, 6);
            // 
            // frmAddsPriceList2ToolStripMenuItem
            // 
            this.frmAddsPriceList2ToolStripMenuItem.Name = "frmAddsPriceList2ToolStripMenuItem";
            this.frmAddsPriceList2ToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.frmAddsPriceList2ToolStripMenuItem.Text = "frmAddsPriceList2";
            this.frmAddsPriceList2ToolStripMenuItem.Click += new System.EventHandler(this.frmAddsPriceList2ToolStripMenuItem_Click);
            // 
            // extrasAndDeptsMngToolStripMenuItem
            // 
            this.extrasAndDeptsMngToolStripMenuItem.Name = "extrasAndDeptsMngToolStripMenuItem";
            this.extrasAndDeptsMngToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.extrasAndDeptsMngToolStripMenuItem.Text = "Extras_And_Depts_Mng";
            this.extrasAndDeptsMngToolStripMenuItem.Click += new System.EventHandler(this.extrasAndDeptsMngToolStripMenuItem_Click);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            this.toolStripSeparator10.Size = new System.Drawing.Size(208, 6);
            // 
            // dayUsePriceListToolStripMenuItem
            // 
            this.dayUsePriceListToolStripMenuItem.Name = "dayUsePriceListToolStripMenuItem";
            this.dayUsePriceListToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.dayUsePriceListToolStripMenuItem.Text = "DayUsePriceList";
            this.dayUsePriceListToolStripMenuItem.Click += new System.EventHandler(this.dayUsePriceListToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(208, 6);
            // 
            // frmPriceLevels2ToolStripMenuItem
            // 
            this.frmPriceLevels2ToolStripMenuItem.Name = "frmPriceLevels2ToolStripMenuItem";
            this.frmPriceLevels2ToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.frmPriceLevels2ToolStripMenuItem.Tag = "RoomsOnly";
            this.frmPriceLevels2ToolStripMenuItem.Text = "frmPriceLevels2";
            this.frmPriceLevels2ToolStripMenuItem.Click += new System.EventHandler(this.frmPriceLevels2ToolStripMenuItem_Click);
            // 
            // deptsToolStripMenuItem
            // 
            this.deptsToolStripMenuItem.Name = "deptsToolStripMenuItem";
            this.deptsToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.deptsToolStripMenuItem.Text = "Depts";
            this.deptsToolStripMenuItem.Click += new System.EventHandler(this.deptsToolStripMenuItem_Click);
            // 
            // priceCategoryToolStripMenuItem
            // 
            this.priceCategoryToolStripMenuItem.Name = "priceCategoryToolStripMenuItem";
            this.priceCategoryToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.priceCategoryToolStripMenuItem.Text = "PriceCategory";
            this.priceCategoryToolStripMenuItem.Click += new System.EventHandler(this.priceCategoryToolStripMenuItem_Click);
            // 
            // generalSettingsToolStripMenuItem
            // 
            this.generalSettingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.paramsToolStripMenuItem,
            this.generalParamsToolStripMenuItem,
            this.itemsListToolStripMenuItem,
            this.itemBranchesToolStripMenuItem,
            this.toolStripSeparator3,
            this.frmAgentsToolStripMenuItem,
            this.couponTypesToolStripMenuItem,
            this.holidaysEventsToolStripMenuItem,
            this.advertisersToolStripMenuItem,
            this.salesSegmentToolStripMenuItem,
            this.profitCentersToolStripMenuItem,
            this.vendorsToolStripMenuItem,
            this.toolStripSeparator4,
            this.usersToolStripMenuItem,
            this.toolStripSeparator5,
            this.couponPublicationToolStripMenuItem,
            this.toolStripSeparator14});
            this.generalSettingsToolStripMenuItem.Name = "generalSettingsToolStripMenuItem";
            this.generalSettingsToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.generalSettingsToolStripMenuItem.Text = "GeneralSettings";
            this.generalSettingsToolStripMenuItem.Click += new System.EventHandler(this.generalSettingsToolStripMenuItem_Click);
            // 
            // paramsToolStripMenuItem
            // 
            this.paramsToolStripMenuItem.Name = "paramsToolStripMenuItem";
            this.paramsToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.paramsToolStripMenuItem.Text = "Params";
            this.paramsToolStripMenuItem.Click += new System.EventHandler(this.paramsToolStripMenuItem_Click_1);
            // 
            // generalParamsToolStripMenuItem
            // 
            this.generalParamsToolStripMenuItem.Name = "generalParamsToolStripMenuItem";
            this.generalParamsToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.generalParamsToolStripMenuItem.Text = "GeneralParams";
            this.generalParamsToolStripMenuItem.Click += new System.EventHandler(this.generalParamsToolStripMenuItem_Click);
            // 
            // itemsListToolStripMenuItem
            // 
            this.itemsListToolStripMenuItem.Name = "itemsListToolStripMenuItem";
            this.itemsListToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.itemsListToolStripMenuItem.Text = "ItemsList";
            this.itemsListToolStripMenuItem.Click += new System.EventHandler(this.itemsListToolStripMenuItem_Click);
            // 
            // itemBranchesToolStripMenuItem
            // 
            this.itemBranchesToolStripMenuItem.Name = "itemBranchesToolStripMenuItem";
            this.itemBranchesToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.itemBranchesToolStripMenuItem.Text = "ItemBranches";
            this.itemBranchesToolStripMenuItem.Click += new System.EventHandler(this.itemBranchesToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(174, 6);
            // 
            // frmAgentsToolStripMenuItem
            // 
            this.frmAgentsToolStripMenuItem.Name = "frmAgentsToolStripMenuItem";
            this.frmAgentsToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.frmAgentsToolStripMenuItem.Text = "frmAgents";
            this.frmAgentsToolStripMenuItem.Click += new System.EventHandler(this.frmAgentsToolStripMenuItem_Click);
            // 
            // couponTypesToolStripMenuItem
            // 
            this.couponTypesToolStripMenuItem.Name = "couponTypesToolStripMenuItem";
            this.couponTypesToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.couponTypesToolStripMenuItem.Text = "CouponTypes";
            this.couponTypesToolStripMenuItem.Click += new System.EventHandler(this.couponTypesToolStripMenuItem_Click);
            // 
            // holidaysEventsToolStripMenuItem
            // 
            this.holidaysEventsToolStripMenuItem.Name = "holidaysEventsToolStripMenuItem";
            this.holidaysEventsToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.holidaysEventsToolStripMenuItem.Text = "HolidaysEvents";
            this.holidaysEventsToolStripMenuItem.Click += new System.EventHandler(this.holidaysEventsToolStripMenuItem_Click);
            // 
            // advertisersToolStripMenuItem
            // 
            this.advertisersToolStripMenuItem.Name = "advertisersToolStripMenuItem";
            this.advertisersToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.advertisersToolStripMenuItem.Text = "Advertisers";
            this.advertisersToolStripMenuItem.Click += new System.EventHandler(this.advertisersToolStripMenuItem_Click);
            // 
            // salesSegmentToolStripMenuItem
            // 
            this.salesSegmentToolStripMenuItem.Name = "salesSegmentToolStripMenuItem";
            this.salesSegmentToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.salesSegmentToolStripMenuItem.Text = "SalesSegment";
            this.salesSegmentToolStripMenuItem.Click += new System.EventHandler(this.salesSegmentToolStripMenuItem_Click);
            // 
            // profitCentersToolStripMenuItem
            // 
            this.profitCentersToolStripMenuItem.Name = "profitCentersToolStripMenuItem";
            this.profitCentersToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.profitCentersToolStripMenuItem.Text = "profitCenters";
            this.profitCentersToolStripMenuItem.Click += new System.EventHandler(this.profitCentersToolStripMenuItem_Click);
            // 
            // vendorsToolStripMenuItem
            // 
            this.vendorsToolStripMenuItem.Name = "vendorsToolStripMenuItem";
            this.vendorsToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.vendorsToolStripMenuItem.Text = "Vendors";
            this.vendorsToolStripMenuItem.Click += new System.EventHandler(this.vendorsToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(174, 6);
            // 
            // usersToolStripMenuItem
            // 
            this.usersToolStripMenuItem.Name = "usersToolStripMenuItem";
            this.usersToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.usersToolStripMenuItem.Text = "Users";
            this.usersToolStripMenuItem.Click += new System.EventHandler(this.usersToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(174, 6);
            // 
            // couponPublicationToolStripMenuItem
            // 
            this.couponPublicationToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.myCouponTypesToolStripMenuItem,
            this.couponsCreateSeriesToolStripMenuItem,
            this.dynamicCouponSettingsToolStripMenuItem});
            this.couponPublicationToolStripMenuItem.Name = "couponPublicationToolStripMenuItem";
            this.couponPublicationToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.couponPublicationToolStripMenuItem.Text = "CouponPublication";
            // 
            // myCouponTypesToolStripMenuItem
            // 
            this.myCouponTypesToolStripMenuItem.Name = "myCouponTypesToolStripMenuItem";
            this.myCouponTypesToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.myCouponTypesToolStripMenuItem.Text = "MyCouponTypes";
            this.myCouponTypesToolStripMenuItem.Click += new System.EventHandler(this.myCouponTypesToolStripMenuItem_Click);
            // 
            // couponsCreateSeriesToolStripMenuItem
            // 
            this.couponsCreateSeriesToolStripMenuItem.Name = "couponsCreateSeriesToolStripMenuItem";
            this.couponsCreateSeriesToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.couponsCreateSeriesToolStripMenuItem.Text = "Coupons_CreateSeries";
            this.couponsCreateSeriesToolStripMenuItem.Click += new System.EventHandler(this.couponsCreateSeriesToolStripMenuItem_Click);
            // 
            // dynamicCouponSettingsToolStripMenuItem
            // 
            this.dynamicCouponSettingsToolStripMenuItem.Name = "dynamicCouponSettingsToolStripMenuItem";
            this.dynamicCouponSettingsToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.dynamicCouponSettingsToolStripMenuItem.Text = "DynamicCoupon_Settings";
            this.dynamicCouponSettingsToolStripMenuItem.Click += new System.EventHandler(this.dynamicCouponSettingsToolStripMenuItem_Click);
            // 
            // toolStripSeparator14
            // 
            this.toolStripSeparator14.Name = "toolStripSeparator14";
            this.toolStripSeparator14.Size = new System.Drawing.Size(174, 6);
            // 
            // roomsToolStripMenuItem
            // 
            this.roomsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.frmSIRoomsNamesToolStripMenuItem,
            this.subItemsInfoToolStripMenuItem,
            this.roomsInfoToolStripMenuItem1,
            this.cleanTypesToolStripMenuItem,
            this.mngRoomsToolStripMenuItem,
            this.billsTypesToolStripMenuItem,
            this.roomGroupsToolStripMenuItem,
            this.roomStatusToolStripMenuItem1});
            this.roomsToolStripMenuItem.Name = "roomsToolStripMenuItem";
            this.roomsToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.roomsToolStripMenuItem.Tag = "RoomsOnly";
            this.roomsToolStripMenuItem.Text = "Rooms";
            this.roomsToolStripMenuItem.Click += new System.EventHandler(this.roomsToolStripMenuItem_Click);
            // 
            // frmSIRoomsNamesToolStripMenuItem
            // 
            this.frmSIRoomsNamesToolStripMenuItem.Name = "frmSIRoomsNamesToolStripMenuItem";
            this.frmSIRoomsNamesToolStripMenuItem.Size = new System.Drawing.Size(176, 22);
            this.frmSIRoomsNamesToolStripMenuItem.Text = "frmSIRoomsNames";
            this.frmSIRoomsNamesToolStripMenuItem.Click += new System.EventHandler(this.frmSIRoomsNamesToolStripMenuItem_Click);
            // 
            // subItemsInfoToolStripMenuItem
            // 
            this.subItemsInfoToolStripMenuItem.Name = "subItemsInfoToolStripMenuItem";
            this.subItemsInfoToolStripMenuItem.Size = new System.Drawing.Size(176, 22);
            this.subItemsInfoToolStripMenuItem.Text = "SubItemsInfo";
            this.subItemsInfoToolStripMenuItem.Click += new System.EventHandler(this.subItemsInfoToolStripMenuItem_Click);
            // 
            // roomsInfoToolStripMenuItem1
            // 
            this.roomsInfoToolStripMenuItem1.Name = "roomsInfoToolStripMenuItem1";
            this.roomsInfoToolStripMenuItem1.Size = new System.Drawing.Size(176, 22);
            this.roomsInfoToolStripMenuItem1.Text = "RoomsInfo";
            this.roomsInfoToolStripMenuItem1.Click += new System.EventHandler(this.roomsInfoToolStripMenuItem1_Click);
            // 
            // cleanTypesToolStripMenuItem
            // 
            this.cleanTypesToolStripMenuItem.Name = "cleanTypesToolStripMenuItem";
            this.cleanTypesToolStripMenuItem.Size = new System.Drawing.Size(176, 22);
            this.cleanTypesToolStripMenuItem.Text = "CleanTypes";
            this.cleanTypesToolStripMenuItem.Click += new System.EventHandler(this.cleanTypesToolStripMenuItem_Click);
            // 
            // mngRoomsToolStripMenuItem
            // 
            this.mngRoomsToolStripMenuItem.Name = "mngRoomsToolStripMenuItem";
            this.mngRoomsToolStripMenuItem.Size = new System.Drawing.Size(176, 22);
            this.mngRoomsToolStripMenuItem.Text = "MngRooms";
            this.mngRoomsToolStripMenuItem.Click += new System.EventHandler(this.mngRoomsToolStripMenuItem_Click);
            // 
            // billsTypesToolStripMenuItem
            // 
            this.billsTypesToolStripMenuItem.Name = "billsTypesToolStripMenuItem";
            this.billsTypesToolStripMenuItem.Size = new System.Drawing.Size(176, 22);
            this.billsTypesToolStripMenuItem.Text = "BillsTypes";
            this.billsTypesToolStripMenuItem.Click += new System.EventHandler(this.billsTypesToolStripMenuItem_Click);
            // 
            // roomGroupsToolStripMenuItem
            // 
            this.roomGroupsToolStripMenuItem.Name = "roomGroupsToolStripMenuItem";
            this.roomGroupsToolStripMenuItem.Size = new System.Drawing.Size(176, 22);
            this.roomGroupsToolStripMenuItem.Text = "RoomGroups";
            this.roomGroupsToolStripMenuItem.Click += new System.EventHandler(this.roomGroupsToolStripMenuItem_Click);
            // 
            // roomStatusToolStripMenuItem1
            // 
            this.roomStatusToolStripMenuItem1.Name = "roomStatusToolStripMenuItem1";
            this.roomStatusToolStripMenuItem1.Size = new System.Drawing.Size(176, 22);
            this.roomStatusToolStripMenuItem1.Text = "RoomStatus";
            this.roomStatusToolStripMenuItem1.Click += new System.EventHandler(this.roomStatusToolStripMenuItem1_Click);
            // 
            // ordersToolStripMenuItem
            // 
            this.ordersToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.resFormSettingsToolStripMenuItem,
            this.guestRegCardToolStripMenuItem});
            this.ordersToolStripMenuItem.Name = "ordersToolStripMenuItem";
            this.ordersToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.ordersToolStripMenuItem.Text = "Orders";
            this.ordersToolStripMenuItem.Click += new System.EventHandler(this.ordersToolStripMenuItem_Click);
            // 
            // resFormSettingsToolStripMenuItem
            // 
            this.resFormSettingsToolStripMenuItem.Name = "resFormSettingsToolStripMenuItem";
            this.resFormSettingsToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.resFormSettingsToolStripMenuItem.Text = "ResFormSettings";
            this.resFormSettingsToolStripMenuItem.Click += new System.EventHandler(this.resFormSettingsToolStripMenuItem_Click);
            // 
            // guestRegCardToolStripMenuItem
            // 
            this.guestRegCardToolStripMenuItem.Name = "guestRegCardToolStripMenuItem";
            this.guestRegCardToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.guestRegCardToolStripMenuItem.Text = "GuestRegCard";
            this.guestRegCardToolStripMenuItem.Click += new System.EventHandler(this.guestRegCardToolStripMenuItem_Click);
            // 
            // setingsToolStripMenuItem
            // 
            this.setingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.frmGreetingsSettingsToolStripMenuItem,
            this.sMSSettingsToolStripMenuItem,
            this.clientStatusTypesToolStripMenuItem});
            this.setingsToolStripMenuItem.Name = "setingsToolStripMenuItem";
            this.setingsToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.setingsToolStripMenuItem.Text = "CRM";
            this.setingsToolStripMenuItem.Click += new System.EventHandler(this.setingsToolStripMenuItem_Click);
            // 
            // frmGreetingsSettingsToolStripMenuItem
            // 
            this.frmGreetingsSettingsToolStripMenuItem.Name = "frmGreetingsSettingsToolStripMenuItem";
            this.frmGreetingsSettingsToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this.frmGreetingsSettingsToolStripMenuItem.Text = "Greetings_Settings";
            this.frmGreetingsSettingsToolStripMenuItem.Click += new System.EventHandler(this.frmGreetingsSettingsToolStripMenuItem_Click_1);
            // 
            // sMSSettingsToolStripMenuItem
            // 
            this.sMSSettingsToolStripMenuItem.Name = "sMSSettingsToolStripMenuItem";
            this.sMSSettingsToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this.sMSSettingsToolStripMenuItem.Text = "SMS_Settings";
            this.sMSSettingsToolStripMenuItem.Click += new System.EventHandler(this.sMSSettingsToolStripMenuItem_Click);
            // 
            // clientStatusTypesToolStripMenuItem
            // 
            this.clientStatusTypesToolStripMenuItem.Name = "clientStatusTypesToolStripMenuItem";
            this.clientStatusTypesToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this.clientStatusTypesToolStripMenuItem.Text = "ClientStatusTypes";
            this.clientStatusTypesToolStripMenuItem.Click += new System.EventHandler(this.clientStatusTypesToolStripMenuItem_Click);
            // 
            // invoiceBookToolStripMenuItem
            // 
            this.invoiceBookToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.invoiceBookParamsToolStripMenuItem,
            this.hashExportSettingsToolStripMenuItem,
            this.tblBarcodesToolStripMenuItem,
            this.accClientToolStripMenuItem,
            this.expensesTypesToolStripMenuItem,
            this.openingCreditsToolStripMenuItem,
            this.showMoveInToolStripMenuItem,
            this.voucherTypesToolStripMenuItem1,
            this.cashRegNamesToolStripMenuItem});
            this.invoiceBookToolStripMenuItem.Name = "invoiceBookToolStripMenuItem";
            this.invoiceBookToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.invoiceBookToolStripMenuItem.Text = "InvoiceBook";
            this.invoiceBookToolStripMenuItem.Click += new System.EventHandler(this.invoiceBookToolStripMenuItem_Click);
            // 
            // invoiceBookParamsToolStripMenuItem
            // 
            this.invoiceBookParamsToolStripMenuItem.Name = "invoiceBookParamsToolStripMenuItem";
            this.invoiceBookParamsToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.invoiceBookParamsToolStripMenuItem.Text = "InvoiceBookParams";
            this.invoiceBookParamsToolStripMenuItem.Click += new System.EventHandler(this.invoiceBookParamsToolStripMenuItem_Click);
            // 
            // hashExportSettingsToolStripMenuItem
            // 
            this.hashExportSettingsToolStripMenuItem.Name = "hashExportSettingsToolStripMenuItem";
            this.hashExportSettingsToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.hashExportSettingsToolStripMenuItem.Text = "ייצוא לחשבשבת";
            this.hashExportSettingsToolStripMenuItem.Click += new System.EventHandler(this.hashExportSettingsToolStripMenuItem_Click);
            // 
            // tblBarcodesToolStripMenuItem
            // 
            this.tblBarcodesToolStripMenuItem.Name = "tblBarcodesToolStripMenuItem";
            this.tblBarcodesToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.tblBarcodesToolStripMenuItem.Text = "tblBarcodes";
            this.tblBarcodesToolStripMenuItem.Click += new System.EventHandler(this.tblBarcodesToolStripMenuItem_Click);
            // 
            // accClientToolStripMenuItem
            // 
            this.accClientToolStripMenuItem.Name = "accClientToolStripMenuItem";
            this.accClientToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.accClientToolStripMenuItem.Text = "AccClient";
            this.accClientToolStripMenuItem.Click += new System.EventHandler(this.accClientToolStripMenuItem_Click);
            // 
            // expensesTypesToolStripMenuItem
            // 
            this.expensesTypesToolStripMenuItem.Name = "expensesTypesToolStripMenuItem";
            this.expensesTypesToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.expensesTypesToolStripMenuItem.Text = "ExpensesTypes";
            this.expensesTypesToolStripMenuItem.Click += new System.EventHandler(this.expensesTypesToolStripMenuItem_Click);
            // 
            // openingCreditsToolStripMenuItem
            // 
            this.openingCreditsToolStripMenuItem.Name = "openingCreditsToolStripMenuItem";
            this.openingCreditsToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.openingCreditsToolStripMenuItem.Text = "OpeningCredits";
            this.openingCreditsToolStripMenuItem.Click += new System.EventHandler(this.openingCreditsToolStripMenuItem_Click);
            // 
            // showMoveInToolStripMenuItem
            // 
            this.showMoveInToolStripMenuItem.Name = "showMoveInToolStripMenuItem";
            this.showMoveInToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.showMoveInToolStripMenuItem.Text = "ShowMoveIn";
            this.showMoveInToolStripMenuItem.Click += new System.EventHandler(this.showMoveInToolStripMenuItem_Click);
            // 
            // voucherTypesToolStripMenuItem1
            // 
            this.voucherTypesToolStripMenuItem1.Name = "voucherTypesToolStripMenuItem1";
            this.voucherTypesToolStripMenuItem1.Size = new System.Drawing.Size(178, 22);
            this.voucherTypesToolStripMenuItem1.Text = "VoucherTypes";
            this.voucherTypesToolStripMenuItem1.Click += new System.EventHandler(this.voucherTypesToolStripMenuItem1_Click);
            // 
            // cashRegNamesToolStripMenuItem
            // 
            this.cashRegNamesToolStripMenuItem.Name = "cashRegNamesToolStripMenuItem";
            this.cashRegNamesToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.cashRegNamesToolStripMenuItem.Text = "CashReg_Names";
            this.cashRegNamesToolStripMenuItem.Click += new System.EventHandler(this.cashRegNamesToolStripMenuItem_Click);
            // 
            // taxSettingsToolStripMenuItem
            // 
            this.taxSettingsToolStripMenuItem.Name = "taxSettingsToolStripMenuItem";
            this.taxSettingsToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.taxSettingsToolStripMenuItem.Text = "TaxSettings";
            this.taxSettingsToolStripMenuItem.Click += new System.EventHandler(this.taxSettingsToolStripMenuItem_Click);
            // 
            // activitiesToolStripMenuItem
            // 
            this.activitiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.actSetCenterToolStripMenuItem,
            this.toolStripSeparator6,
            this.activitiesTypesToolStripMenuItem,
            this.activitesJoinExtrasToolStripMenuItem1,
            this.actvTreatTypesToolStripMenuItem1,
            this.serviceWorkersToolStripMenuItem1,
            this.activityInfoToolStripMenuItem,
            this.activityResourcesToolStripMenuItem});
            this.activitiesToolStripMenuItem.Name = "activitiesToolStripMenuItem";
            this.activitiesToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.activitiesToolStripMenuItem.Text = "Activities";
            // 
            // actSetCenterToolStripMenuItem
            // 
            this.actSetCenterToolStripMenuItem.Name = "actSetCenterToolStripMenuItem";
            this.actSetCenterToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this.actSetCenterToolStripMenuItem.Text = "ActSetCenter";
            this.actSetCenterToolStripMenuItem.Click += new System.EventHandler(this.actSetCenterToolStripMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(168, 6);
            // 
            // activitiesTypesToolStripMenuItem
            // 
            this.activitiesTypesToolStripMenuItem.Name = "activitiesTypesToolStripMenuItem";
            this.activitiesTypesToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this.activitiesTypesToolStripMenuItem.Text = "ActivitiesTypes";
            this.activitiesTypesToolStripMenuItem.Click += new System.EventHandler(this.activitiesTypesToolStripMenuItem_Click);
            // 
            // activitesJoinExtrasToolStripMenuItem1
            // 
            this.activitesJoinExtrasToolStripMenuItem1.Name = "activitesJoinExtrasToolStripMenuItem1";
            this.activitesJoinExtrasToolStripMenuItem1.Size = new System.Drawing.Size(171, 22);
            this.activitesJoinExtrasToolStripMenuItem1.Text = "ActivitesJoinExtras";
            this.activitesJoinExtrasToolStripMenuItem1.Click += new System.EventHandler(this.activitesJoinExtrasToolStripMenuItem1_Click);
            // 
            // actvTreatTypesToolStripMenuItem1
            // 
            this.actvTreatTypesToolStripMenuItem1.Name = "actvTreatTypesToolStripMenuItem1";
            this.actvTreatTypesToolStripMenuItem1.Size = new System.Drawing.Size(171, 22);
            this.actvTreatTypesToolStripMenuItem1.Text = "ActvTreatTypes";
            this.actvTreatTypesToolStripMenuItem1.Click += new System.EventHandler(this.actvTreatTypesToolStripMenuItem1_Click);
            // 
            // serviceWorkersToolStripMenuItem1
            // 
            this.serviceWorkersToolStripMenuItem1.Name = "serviceWorkersToolStripMenuItem1";
            this.serviceWorkersToolStripMenuItem1.Size = new System.Drawing.Size(171, 22);
            this.serviceWorkersToolStripMenuItem1.Text = "ServiceWorkers";
            this.serviceWorkersToolStripMenuItem1.Click += new System.EventHandler(this.serviceWorkersToolStripMenuItem1_Click);
            // 
            // activityInfoToolStripMenuItem
            // 
            this.activityInfoToolStripMenuItem.Name = "activityInfoToolStripMenuItem";
            this.activityInfoToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this.activityInfoToolStripMenuItem.Text = "ActivityInfo";
            this.activityInfoToolStripMenuItem.Click += new System.EventHandler(this.activityInfoToolStripMenuItem_Click);
            // 
            // activityResourcesToolStripMenuItem
            // 
            this.activityResourcesToolStripMenuItem.Name = "activityResourcesToolStripMenuItem";
            this.activityResourcesToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this.activityResourcesToolStripMenuItem.Text = "ActivityResources";
            this.activityResourcesToolStripMenuItem.Click += new System.EventHandler(this.activityResourcesToolStripMenuItem_Click);
            // 
            // restaurantToolStripMenuItem
            // 
            this.restaurantToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.waitersToolStripMenuItem,
            this.tableSettingsToolStripMenuItem});
            this.restaurantToolStripMenuItem.Name = "restaurantToolStripMenuItem";
            this.restaurantToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.restaurantToolStripMenuItem.Text = "Restaurant";
            this.restaurantToolStripMenuItem.Click += new System.EventHandler(this.restaurantToolStripMenuItem_Click);
            // 
            // waitersToolStripMenuItem
            // 
            this.waitersToolStripMenuItem.Name = "waitersToolStripMenuItem";
            this.waitersToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.waitersToolStripMenuItem.Text = "Waiters";
            this.waitersToolStripMenuItem.Click += new System.EventHandler(this.waitersToolStripMenuItem_Click);
            // 
            // tableSettingsToolStripMenuItem
            // 
            this.tableSettingsToolStripMenuItem.Name = "tableSettingsToolStripMenuItem";
            this.tableSettingsToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.tableSettingsToolStripMenuItem.Text = "Table_Settings";
            this.tableSettingsToolStripMenuItem.Click += new System.EventHandler(this.tableSettingsToolStripMenuItem_Click);
            // 
            // toolStripSeparator15
            // 
            this.toolStripSeparator15.Name = "toolStripSeparator15";
            this.toolStripSeparator15.Size = new System.Drawing.Size(154, 6);
            // 
            // tempOffLineToolStripMenuItem
            // 
            this.tempOffLineToolStripMenuItem.Name = "tempOffLineToolStripMenuItem";
            this.tempOffLineToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.tempOffLineToolStripMenuItem.Text = "TempOffLine";
            this.tempOffLineToolStripMenuItem.Click += new System.EventHandler(this.tempOffLineToolStripMenuItem_Click);
            // 
            // offlineToOnlineToolStripMenuItem
            // 
            this.offlineToOnlineToolStripMenuItem.Name = "offlineToOnlineToolStripMenuItem";
            this.offlineToOnlineToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.offlineToOnlineToolStripMenuItem.Text = "OfflineToOnline";
            this.offlineToOnlineToolStripMenuItem.Visible = false;
            this.offlineToOnlineToolStripMenuItem.Click += new System.EventHandler(this.offlineToOnlineToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpToolStripMenuItem,
            this.aboutToolStripMenuItem1});
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.aboutToolStripMenuItem.Text = "Help";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.helpToolStripMenuItem.Text = "Help";
            this.helpToolStripMenuItem.Click += new System.EventHandler(this.helpToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem1
            // 
            this.aboutToolStripMenuItem1.Name = "aboutToolStripMenuItem1";
            this.aboutToolStripMenuItem1.Size = new System.Drawing.Size(107, 22);
            this.aboutToolStripMenuItem1.Text = "About";
            this.aboutToolStripMenuItem1.Click += new System.EventHandler(this.aboutToolStripMenuItem1_Click);
            // 
            // languageToolStripMenuItem
            // 
            this.languageToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.usToolStripMenuItem,
            this.hebToolStripMenuItem,
            this.russianToolStripMenuItem,
            this.dictionaryToolStripMenuItem,
            this.sysMsgsToolStripMenuItem});
            this.languageToolStripMenuItem.Name = "languageToolStripMenuItem";
            this.languageToolStripMenuItem.Size = new System.Drawing.Size(71, 20);
            this.languageToolStripMenuItem.Text = "Language";
            // 
            // usToolStripMenuItem
            // 
            this.usToolStripMenuItem.Image = global::MidaLia.Properties.Resources.Lng_1;
            this.usToolStripMenuItem.Name = "usToolStripMenuItem";
            this.usToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.usToolStripMenuItem.Text = "english";
            this.usToolStripMenuItem.Click += new System.EventHandler(this.usToolStripMenuItem_Click);
            // 
            // hebToolStripMenuItem
            // 
            this.hebToolStripMenuItem.Image = global::MidaLia.Properties.Resources.Lng_0;
            this.hebToolStripMenuItem.Name = "hebToolStripMenuItem";
            this.hebToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.hebToolStripMenuItem.Text = "hebrew";
            this.hebToolStripMenuItem.Click += new System.EventHandler(this.hebToolStripMenuItem_Click);
            // 
            // russianToolStripMenuItem
            // 
            this.russianToolStripMenuItem.Image = global::MidaLia.Properties.Resources.flag_2;
            this.russianToolStripMenuItem.Name = "russianToolStripMenuItem";
            this.russianToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.russianToolStripMenuItem.Text = "Russian";
            this.russianToolStripMenuItem.Click += new System.EventHandler(this.russianToolStripMenuItem_Click);
            // 
            // dictionaryToolStripMenuItem
            // 
            this.dictionaryToolStripMenuItem.Name = "dictionaryToolStripMenuItem";
            this.dictionaryToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.dictionaryToolStripMenuItem.Text = "dictionary";
            this.dictionaryToolStripMenuItem.Click += new System.EventHandler(this.dictionaryToolStripMenuItem_Click);
            // 
            // sysMsgsToolStripMenuItem
            // 
            this.sysMsgsToolStripMenuItem.Name = "sysMsgsToolStripMenuItem";
            this.sysMsgsToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.sysMsgsToolStripMenuItem.Text = "SysMsgs";
            this.sysMsgsToolStripMenuItem.Click += new System.EventHandler(this.sysMsgsToolStripMenuItem_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel_ver,
            this.toolStripStatusLabel_Clerk,
            this.toolStripStatusLabel3,
            this.toolStripStatusLabel2,
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 575);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.statusStrip1.Size = new System.Drawing.Size(1206, 22);
            this.statusStrip1.TabIndex = 9;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel_ver
            // 
            this.toolStripStatusLabel_ver.Name = "toolStripStatusLabel_ver";
            this.toolStripStatusLabel_ver.Size = new System.Drawing.Size(23, 17);
            this.toolStripStatusLabel_ver.Text = "ver";
            this.toolStripStatusLabel_ver.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toolStripStatusLabel_ver.Click += new System.EventHandler(this.toolStripStatusLabel_ver_Click);
            // 
            // toolStripStatusLabel_Clerk
            // 
            this.toolStripStatusLabel_Clerk.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.toolStripStatusLabel_Clerk.Name = "toolStripStatusLabel_Clerk";
            this.toolStripStatusLabel_Clerk.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.toolStripStatusLabel_Clerk.Size = new System.Drawing.Size(35, 17);
            this.toolStripStatusLabel_Clerk.Text = "clerk";
            // 
            // toolStripStatusLabel3
            // 
            this.toolStripStatusLabel3.AutoSize = false;
            this.toolStripStatusLabel3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.toolStripStatusLabel3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(121)))), ((int)(((byte)(0)))));
            this.toolStripStatusLabel3.Name = "toolStripStatusLabel3";
            this.toolStripStatusLabel3.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.toolStripStatusLabel3.Size = new System.Drawing.Size(180, 17);
            this.toolStripStatusLabel3.Text = "-";
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.AutoSize = false;
            this.toolStripStatusLabel2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripStatusLabel2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            this.toolStripStatusLabel2.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.toolStripStatusLabel2.Size = new System.Drawing.Size(773, 17);
            this.toolStripStatusLabel2.Spring = true;
            this.toolStripStatusLabel2.Text = "toolStripStatusLabel2";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.AutoSize = false;
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(180, 17);
            this.toolStripStatusLabel1.Text = "-";
            this.toolStripStatusLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.webBrowser1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(1006, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(200, 551);
            this.panel1.TabIndex = 0;
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.ScrollBarsEnabled = false;
            this.webBrowser1.Size = new System.Drawing.Size(200, 551);
            this.webBrowser1.TabIndex = 7;
            // 
            // timer1
            // 
            this.timer1.Interval = 500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // toolTip1
            // 
            this.toolTip1.IsBalloon = true;
            this.toolTip1.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.White;
            this.panel3.Controls.Add(this.ddlItemBranches);
            this.panel3.Controls.Add(this.ddlItems);
            this.panel3.Controls.Add(this.lblClockDate);
            this.panel3.Controls.Add(this.ClockDigit_3);
            this.panel3.Controls.Add(this.ClockDigit_2);
            this.panel3.Controls.Add(this.ClockDigit_Center);
            this.panel3.Controls.Add(this.ClockDigit_1);
            this.panel3.Controls.Add(this.ClockDigit_0);
            this.panel3.Controls.Add(this.lblTempOffLine);
            this.panel3.Controls.Add(this.btContactUs);
            this.panel3.Controls.Add(this.btHelp);
            this.panel3.Controls.Add(this.btExit);
            this.panel3.Controls.Add(this.lblSchedLoop);
            this.panel3.Controls.Add(this.lblStationSleep);
            this.panel3.Controls.Add(this.lblRelpStop);
            this.panel3.Controls.Add(this.progressBar1);
            this.panel3.Controls.Add(this.webBrowserTopBar);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Location = new System.Drawing.Point(0, 24);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(1006, 48);
            this.panel3.TabIndex = 14;
            // 
            // webBrowserTopBar
            // 
            this.webBrowserTopBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowserTopBar.Location = new System.Drawing.Point(0, 0);
            this.webBrowserTopBar.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowserTopBar.Name = "webBrowserTopBar";
            this.webBrowserTopBar.ScrollBarsEnabled = false;
            this.webBrowserTopBar.Size = new System.Drawing.Size(1006, 48);
            this.webBrowserTopBar.TabIndex = 23;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1206, 597);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "איזיגו";
            this.MaximumSizeChanged += new System.EventHandler(this.Form1_MaximumSizeChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResizeEnd += new System.EventHandler(this.Form1_ResizeEnd);
            this.Resize += new System.EventHandler(this.Form1_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.ClockDigit_3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClockDigit_2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClockDigit_Center)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClockDigit_1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClockDigit_0)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btContactUs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btHelp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btExit)).EndInit();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }
}
