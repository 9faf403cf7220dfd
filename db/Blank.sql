-- MidaLia's local database (SQL Server Compact on Windows; here an SQLite file made by the build as Blank.sdf).
-- Every table and column that the code in the build uses, in the plainest types.
-- Types keep their SQL Server names: the SqlServerCe stand-in reads int/smallint/bit/money/datetime back as SQL Server would.

CREATE TABLE Params (iItemId smallint NOT NULL DEFAULT 0, sParam nvarchar(100) COLLATE NOCASE NOT NULL, sValue ntext, PRIMARY KEY (iItemId, sParam));
CREATE TABLE ParamsLong (iItemId smallint NOT NULL DEFAULT 0, sParam nvarchar(100) COLLATE NOCASE NOT NULL, sValue ntext, PRIMARY KEY (iItemId, sParam));
CREATE TABLE Msgs (iMsgId int NOT NULL, iLang smallint NOT NULL, sMsg ntext, PRIMARY KEY (iMsgId, iLang));
INSERT INTO Msgs (iMsgId, iLang, sMsg) VALUES
(1, 1, 'There is no connection to the MidaLia service. Check the Internet connection and try again.'),
(4, 1, 'The data could not be updated from the server.'),
(5, 1, 'The sign-in was refused: the user name or the password is wrong.'),
(6, 1, 'The data were updated successfully.'),
(8, 1, 'The file @sFileName was not found.'),
(10, 1, 'The program''s tables have not been updated from the server for some days. Update them now?'),
(11, 1, 'There are greetings to send to clients (birthdays, anniversaries, holidays). Send them now?'),
(12, 1, 'The extras could not be added to the reservation.'),
(13, 1, 'The MIDALIA licence ends in @x days.' || char(10) || 'To renew it, contact us at www.vendor.example.'),
(14, 1, 'The MIDALIA licence has expired.' || char(10) || 'To renew it, contact us at www.vendor.example.'),
(16, 1, 'The date chosen is in the past. Make a new reservation on it anyway?'),
(19, 1, 'Sending failed.'),
(22, 1, 'Sent successfully.'),
(28, 1, 'Holiday greetings from all of us'),
(32, 1, 'The database could not be prepared for this version of the program, which will now close. Please contact us.'),
(39, 1, 'The business''s tax number (company or licensed dealer number) is not set. Set it in the property''s settings first.'),
(45, 1, 'The action failed.'),
(46, 1, 'Reminder: back up the data of this station, which works off line.'),
(50, 1, 'Please wait...'),
(52, 1, 'Some kinds of greetings are turned off in the properties'' settings and will not be sent. Continue?'),
(55, 1, 'The business name for the invoices is not set. Set it in the invoice settings first.'),
(56, 1, 'The message could not be sent now; try again later.'),
(65, 1, 'Do not show this message again'),
(66, 1, 'The mail was not sent: the date for sending it has passed.'),
(67, 1, 'No price list is set for this property yet.'),
(68, 1, 'Contact us'),
(72, 1, 'Some rooms have no name (number) yet. Name every room of each room type first.'),
(78, 1, 'The update failed. Please contact us.'),
(82, 1, 'Order @iOrderId has no free room on @dt (overbooking).'),
(83, 1, 'Order @iOrderId1 overlaps order @iOrderId2 in the same room.'),
(86, 1, 'The tourism licence of MIDALIA ends in @x days.' || char(10) || 'To renew it, contact us at www.vendor.example.'),
(87, 1, 'Reminder: back up the program''s data.'),
(88, 1, 'The file was saved in @DirPath'),
(97, 1, 'The accounts of the bookkeeping export (debit and credit) are not set. Set them in the export''s settings first.'),
(98, 1, 'Delete this coupon line?'),
(102, 1, 'Set the prices in the price lists (Settings) before taking reservations.'),
(109, 1, 'Loading the settings, please wait...'),
(115, 1, 'A new version of MidaLia is available. Install it now?'),
(125, 1, 'There are no data to show.'),
(129, 1, 'The changes on the board are not saved. Save them now?'),
(141, 1, 'Whole order'),
(142, 1, 'This room only'),
(155, 1, 'This action is not available at a head office station.'),
(163, 1, 'This action is not available at a branch station; it is done at the head office.'),
(185, 1, 'No room is assigned to this reservation. Assign a room first.'),
(191, 1, 'Please note: the station works off line. Do not work on another station meanwhile; for day-to-day work only.'),
(192, 1, 'The station is back to working on line.'),
(193, 1, 'Switch this station to working off line for now? Until it is back on line, work on this station only.'),
(195, 1, 'The check of the data found errors.'),
(199, 1, 'Delete all the coming repeats of this activity? (No: this one only)'),
(202, 1, 'Sending the data of the off-line work to the server failed. Please contact us.'),
(203, 1, 'The action was completed successfully.'),
(233, 1, 'This station has data that were entered while it worked off line.'),
(234, 1, 'They have to be sent to the server before the station goes on.'),
(235, 1, 'Do you want to continue?'),
(239, 1, 'Welcome to MidaLia! There are no reservations yet: open the calendar to enter the first one.'),
(264, 1, 'A service invoice of this order has not been billed yet. Bill it now? Service invoice no.'),
(267, 1, 'The data could not be synchronised with the server several times in a row. Check the Internet connection.'),
(271, 1, 'Order @iOrderId has no free room of its type for its day-use hours.'),
(290, 1, 'The server did not accept the orders entered on this station off line. Please contact us.'),
(291, 1, 'The station works off line: the data were not updated from the server.'),
(296, 1, 'The order has no client to bill.'),
(301, 1, 'Restore this cancelled reservation?'),
(302, 1, 'The maintenance of the database failed.'),
(305, 1, 'The rooms of this reservation are not free any more. Restore it anyway?'),
(306, 1, 'The reservation history comes with the invoices licence.'),
(338, 1, 'Activities that took place in the past were not deleted.'),
(361, 1, 'Order @iOrderId: its activity is not on the board (its activity type or resource is missing).'),
(383, 1, 'Your SMS credit is @1. Buy more SMS credits to send messages.'),
(396, 1, 'The room may be taken on these dates.'),
(397, 1, 'Files of an earlier export are in the folder. Delete them'),
(412, 1, 'This order is marked as paid; there is nothing to bill at check-out.'),
(416, 1, 'The resources of these activities do not match their quantity; check their settings:'),
(428, 1, 'Back to on-line work'),
(442, 1, 'Try to fix them now?'),
(444, 1, 'The server cannot be reached now; the station goes on with the data it has.'),
(1137, 1, 'These reports are made at the station of the property that issues the invoices, not at a head office.'),
(1138, 1, 'Your password expires in @X days. Change it now.'),
(1163, 1, 'Hello @CLIENTNAME@,<br />we received your reservation no. @RESID@ at @SITENAME@.<br />To view your order:'),
(1973, 1, 'All the rooms');
CREATE TABLE Dictionary (sKey nvarchar(100) COLLATE NOCASE NOT NULL, iLang smallint NOT NULL, sValue ntext, PRIMARY KEY (sKey, iLang));
CREATE TABLE tblStatus (iStatusId int, sTblName nvarchar(100) COLLATE NOCASE, sDesc nvarchar(200), iItemId smallint DEFAULT 0);
CREATE TABLE Months (iMonth smallint, iLang smallint, sDesc nvarchar(50), iDays smallint);
CREATE TABLE Continents (iContinentId smallint, iLang smallint, sDesc nvarchar(100));
CREATE TABLE Countries (iCountryId smallint, iItemId smallint DEFAULT 0, iLang smallint, iContinentId smallint, sDesc nvarchar(100));

CREATE TABLE Items (iItemId smallint PRIMARY KEY, iParentItemId smallint DEFAULT 0, sName nvarchar(100) COLLATE NOCASE, sSMSCallBack nvarchar(50), iSMSCredit int DEFAULT 0, bGreet_0 bit DEFAULT 0, bGreet_1 bit DEFAULT 0, bGreet_2 bit DEFAULT 0, bGreet_3 bit DEFAULT 0, bGreet_4 bit DEFAULT 0, bGreet_5 bit DEFAULT 0, bGreet_6 bit DEFAULT 0, bGreet_7 bit DEFAULT 0, bGreetSMS_0 bit DEFAULT 0, bGreetSMS_1 bit DEFAULT 0, bGreetSMS_2 bit DEFAULT 0, bGreetSMS_3 bit DEFAULT 0, bGreetSMS_4 bit DEFAULT 0, bGreetSMS_5 bit DEFAULT 0, bGreetSMS_6 bit DEFAULT 0, bGreetSMS_7 bit DEFAULT 0, sEmailAdd nvarchar(100), sTels nvarchar(100), sWebSite nvarchar(200), iFlag int DEFAULT 0, iCityId smallint DEFAULT 0, iInvoiceItemId smallint, iItemType smallint DEFAULT 0, sHPNumber nvarchar(50));
CREATE TABLE ItemsLang (iItemId smallint, iLang smallint, sName nvarchar(100));
CREATE TABLE SubItems (iItemId smallint, iSubItemId int, sDesc nvarchar(100), iQty int DEFAULT 0, iStandardPersons int DEFAULT 0, sName nvarchar(100) COLLATE NOCASE, iItemBranchId smallint DEFAULT 0, bDorm bit DEFAULT 0, iSort smallint DEFAULT 0, sBarcode nvarchar(50));
CREATE TABLE SubItemsLang (iItemId smallint, iSubItemId int, iLang smallint, sDesc nvarchar(100));
CREATE TABLE tblSIRoomsNames (iItemId smallint, iSubItemId int, iRoomId smallint, sRoomName nvarchar(50), iSort smallint DEFAULT 0, cPropertyOwnerPercent money DEFAULT 100, cManagementFee money DEFAULT 0, sBarcode nvarchar(50));
CREATE TABLE RoomInfo (iItemId smallint, iLineId INTEGER PRIMARY KEY AUTOINCREMENT, iRoomId smallint, iLineType smallint, sValue ntext, bBold bit DEFAULT 0, bDeleted bit DEFAULT 0);
CREATE TABLE RoomInfo_Bills (iItemId smallint, iLineId int, iRoomId smallint);
CREATE TABLE RoomMaintenance (iItemId smallint, iLineId INTEGER PRIMARY KEY AUTOINCREMENT, iRoomId smallint, dtStart datetime, dtEnd datetime, sDesc nvarchar(200), cAmount money DEFAULT 0, bPaid bit DEFAULT 0);
CREATE TABLE RoomsCleanTime (iItemId smallint, iRoomId smallint, iCleanId smallint);
CREATE TABLE RoomStatus (iItemId smallint, iRoomId smallint, iStatus smallint, iStatusId smallint, sDesc nvarchar(100));
CREATE TABLE ItemPrice (iItemId smallint, iSubItemId int, iPriceLevel smallint, cPrice money, dtStart datetime, dtEnd datetime, cMidWeek money, cWeekEnd money, cDailyRes money, cDailyRes_Single money, bActive bit DEFAULT 1);
CREATE TABLE ItemExtrasPriceList (iItemId smallint, iExtraId smallint, cPrice money, sBarcode nvarchar(50), iDeptId smallint DEFAULT 0, iSubDeptId smallint DEFAULT 0, cCost money DEFAULT 0, iDefaultQty smallint DEFAULT 1, iStock int DEFAULT 0, bInventory bit DEFAULT 0, bActive bit DEFAULT 1, iExtraType smallint DEFAULT 0, bTiming bit DEFAULT 0, iPriceLevel smallint DEFAULT 0, sDesc nvarchar(100), cPropertyOwnerPercent money, iDebitType smallint DEFAULT 0, cChildPrice money DEFAULT 0, bCostOnly bit, iActivityDefaultDuiration smallint, bCPI bit, bTuristNoVat bit, sCookOptions nvarchar(200), dtRepl datetime);
CREATE TABLE PriceLevels (iItemId smallint, iPriceLevel smallint, sDesc nvarchar(100), bActive bit DEFAULT 1, dtRepl datetime, iPriceLevel_Extras smallint);
CREATE TABLE TaxSettings (iItemId smallint, iLineId int, cVatPercent money);
CREATE TABLE tblBarcodes (iItemId smallint, sCode nvarchar(50));
CREATE TABLE tblCalendar (iItemId smallint, dtDate datetime);
CREATE TABLE Users (iUserId INTEGER PRIMARY KEY AUTOINCREMENT, iItemId smallint, sUserName nvarchar(50) COLLATE NOCASE, sFullName nvarchar(100));
CREATE TABLE Agents (iItemId smallint, iAgentId int, sDesc nvarchar(100), iClientId int DEFAULT 0, iAgentType smallint DEFAULT 0, cCommissionPercent money DEFAULT 0);

CREATE TABLE Clients (iItemId smallint, iClientId INTEGER PRIMARY KEY AUTOINCREMENT, sFullName nvarchar(100) COLLATE NOCASE, sTel1 nvarchar(50), sEmailAdd nvarchar(100), dtBirth datetime, sTitle nvarchar(50), sTel2 nvarchar(50), sFax nvarchar(50), sAddress2 nvarchar(200), sZipCode nvarchar(20), sCarPlateNo nvarchar(50), sRemark ntext, sRemark2 ntext, sHashClientId nvarchar(100), iLang smallint DEFAULT 0, iStatus smallint DEFAULT 0, iCountryId smallint DEFAULT 0, iFlag int DEFAULT 0, bActive bit DEFAULT 1, bBlackList bit DEFAULT 0, bNoNewsLetter bit DEFAULT 0, dtBirth2 datetime, dtMarriage datetime, dtNoNewsLetter datetime, dtBirthSMS datetime, dtMarriageSMS datetime, bVIP bit DEFAULT 0, sID nvarchar(50), sAddress nvarchar(200), bNoVat bit DEFAULT 0, dtCreated datetime, dtRepl datetime);
CREATE TABLE ClientOpeningCredits (iItemId smallint, iClientId int, cCredit money);
CREATE TABLE Orders (iItemId smallint, iOrderId INTEGER PRIMARY KEY AUTOINCREMENT, iLineType smallint DEFAULT 0, iClientId int, iStatus smallint DEFAULT 1, dtCreated datetime, dtUpdate datetime, dtStart datetime, iCurrency smallint DEFAULT 1, cExchangeRate money DEFAULT 1, cPrice money DEFAULT 0, cVat money DEFAULT 0, cDiscount money DEFAULT 0, bCoupon bit DEFAULT 0, bTurist bit DEFAULT 0, bPaid bit DEFAULT 0, dtEnd datetime, bWelcomeSMS bit DEFAULT 0, bByeByeSMS bit DEFAULT 0, iCompanyId int DEFAULT 0, iSalesSegment smallint DEFAULT 0, iAdvertiserId int DEFAULT 0, iSelfCustFld_0 int DEFAULT 0, iSelfCustFld_1 int DEFAULT 0, iSelfCustFld_2 int DEFAULT 0, sRemark ntext, sPrivateRemark ntext, iBoardBase smallint DEFAULT 0, iOTH_HU smallint DEFAULT 0, iNights smallint DEFAULT 1, iResMode smallint DEFAULT 0, dtRepl datetime, iRoomStatus smallint DEFAULT 0, iFlag int DEFAULT 0, sCCard nvarchar(200), iAgentId int DEFAULT 0, iCallCntr_ClientId int DEFAULT 0, cCommission money DEFAULT 0, iPayClientId int DEFAULT 0, bPriceWithNoVat bit DEFAULT 0, iPriceLevel smallint DEFAULT 0, sCheckOutTime nvarchar(10), sAgentOrderId nvarchar(50), bMonthly bit DEFAULT 0, iRooms smallint DEFAULT 1);
CREATE TABLE Reservations (iItemId smallint, iLineId INTEGER PRIMARY KEY AUTOINCREMENT, iOrderId int, iLineType smallint DEFAULT 0, iSubItemId int, iRoomId smallint, dtStart datetime, dtEnd datetime, iStatus smallint DEFAULT 1, iLineStatus smallint DEFAULT 0, iAdults smallint DEFAULT 0, iChilds smallint DEFAULT 0, iInfants smallint DEFAULT 0, cPrice money DEFAULT 0, bPaid bit DEFAULT 0, iClientId int, sRemark ntext, dtCreated datetime, dtUpdate datetime, iUserId int DEFAULT 0, sRoomRemark ntext, sOperationRemark ntext, iBoardBase smallint DEFAULT 0, iResLineId smallint DEFAULT 0, iRoomStatus smallint DEFAULT 0, sCheckInTime nvarchar(10), sCheckOutTime nvarchar(10), bCoupon bit DEFAULT 0, bCouponRecieved bit DEFAULT 0, cPropertyOwnerFixed money DEFAULT 0, cMidaliaCommission money, cUnitPrice money DEFAULT 0, cDiscount money DEFAULT 0, iCouponRecievedBy int, dtCouponRecieved datetime, iCreatedBy int DEFAULT 0, iUpdateBy int DEFAULT 0, iPackageId smallint, bBlock bit, dtRepl datetime);
CREATE TABLE ResHistory (iItemId smallint, iOrderId int, dtUpdate datetime);
CREATE TABLE ResLinesHistory (iItemId smallint, iLineId int, dtUpdate datetime);
CREATE TABLE ResLinesLines (iItemId smallint, iReservationLineId int, iCouponInvoiceId int, iLineType smallint DEFAULT 0, iLineId smallint DEFAULT 0, iValue int DEFAULT 0, sValue nvarchar(200), sValue2 nvarchar(200));
CREATE TABLE ResNightPrice (iItemId smallint, iReservationsLineId int, dtDate datetime, cPrice money);
CREATE TABLE tblResLines_Paid (iItemId smallint, iReservationLineId int, cPaid money);
CREATE TABLE Adds (iItemId smallint, iLineId INTEGER PRIMARY KEY AUTOINCREMENT, iOrderId int, iReservationLineId int, iExtraId smallint, iQty smallint, cPrice money, iLineStatus smallint DEFAULT 0, iQty_Adult smallint, iQty_Child smallint, sAdds nvarchar(100), iResLineId smallint DEFAULT 0, sRemark ntext, bPaid bit DEFAULT 0, sTiming nvarchar(50), iLineType smallint DEFAULT 0, dtValue datetime, bCoupon bit DEFAULT 0, bCouponRecieved bit DEFAULT 0, cAdds money DEFAULT 0, cMidaliaCommission money, cUnitPrice_Adult money DEFAULT 0, cUnitPrice_Child money DEFAULT 0, cUnitPrice money DEFAULT 0, cDiscount money DEFAULT 0, iDebitType smallint DEFAULT 0, iCurrency smallint DEFAULT 1, dtCreated datetime, iCreatedBy int DEFAULT 0, dtUpdate datetime, iUpdateBy int DEFAULT 0, iCouponId smallint, iCouponRecievedBy int, iCouponInvoiceId int, dtRepl datetime);
CREATE TABLE AddsMealsTiming (iItemId smallint, iAddsLineId int, dtDate datetime, iAdults smallint DEFAULT 0, iChilds smallint DEFAULT 0);
CREATE TABLE Activities (iItemId smallint, iLineId INTEGER PRIMARY KEY AUTOINCREMENT, iAddsLineId int, dtStart datetime, bSMS bit DEFAULT 0, iIndex smallint DEFAULT 0, iActivityItemId smallint DEFAULT 0, iActivityId smallint DEFAULT 0, dtEnd datetime, iQty smallint DEFAULT 1, iRoomStatus smallint DEFAULT 0, iStatus smallint DEFAULT 1, iTreatId int DEFAULT 0, iWorkerId smallint DEFAULT 0, sRemark ntext, dtRepl datetime);
CREATE TABLE ActivitiesJoinExtras (iItemId smallint, iActivityTypeId smallint, iExtraId smallint, iActivityItemId smallint, iActivityId smallint, iExtraItemId smallint, bStatus bit DEFAULT 1, dtRepl datetime);
CREATE TABLE ActivitiesTypes (iItemId smallint, iActivityTypeId smallint, sDesc nvarchar(100), iActivityId smallint, iDeptId smallint DEFAULT 0, bActive bit DEFAULT 1, iType smallint DEFAULT 0, iQty smallint DEFAULT 1, iSort smallint DEFAULT 0, iDuration smallint DEFAULT 0, iDefaultCleanId smallint, dtRepl datetime);
CREATE TABLE ActvTreatTypes (iItemId smallint, iTreatTypeId smallint, sDesc nvarchar(100), iTreatId int, sColor nvarchar(20), iDeptId smallint DEFAULT 0, bActive bit DEFAULT 1, dtRepl datetime);
CREATE TABLE Cleanings (iItemId smallint, iCleaningId INTEGER PRIMARY KEY AUTOINCREMENT, iRoomId smallint, dtDate datetime, iCleanId smallint, iOrderId int, iReservationsLineId int, iLineStatus smallint DEFAULT 0, iTimingType int, iTimingTypeValue int, dtRepl datetime);
CREATE TABLE CleaningsManual (iItemId smallint, iRoomId smallint, dtDate datetime);
CREATE TABLE CleanTypes (iCleanId smallint, sDesc nvarchar(100), bCheckIn bit DEFAULT 0, bDaily bit DEFAULT 0, bCheckOut bit DEFAULT 0);
CREATE TABLE Notices (iItemId smallint, iNoticeId INTEGER PRIMARY KEY AUTOINCREMENT, iOrderId int, sNotice ntext, iOrderType smallint DEFAULT 0, dtDate datetime, sTime nvarchar(10), bJumping bit DEFAULT 0, iClientId int DEFAULT 0);
CREATE TABLE OrderBills (iItemId smallint, iOrderId int, iBillId int);
CREATE TABLE BillsTypes (iItemId smallint, iBillTypeId smallint, sDesc nvarchar(100));
CREATE TABLE ExtrasDepartments (iItemId smallint, iDeptId smallint, sDesc nvarchar(100), iParentDeptId smallint DEFAULT 0, bActive bit DEFAULT 1);
CREATE TABLE ExpensesTypes (iItemId smallint, iExpenseId smallint, iExpenseType smallint, sDesc nvarchar(100), cDepreciation money, cPartiality money, cVatPartiality money);
CREATE TABLE tblExpenses (iItemId smallint, iLineId INTEGER PRIMARY KEY AUTOINCREMENT, iExpenseId smallint, dtDate datetime, cAmount money, iSubItemId int DEFAULT 0, iRoomId smallint DEFAULT 0, iParentLineId int DEFAULT 0, dtValue datetime, bPaid bit DEFAULT 0);
CREATE TABLE tblStatistics (iItemId smallint, dtDate datetime, iRooms int, cPrice money);

CREATE TABLE InvoiceHeader (iItemId smallint, iInvoiceInternalKey INTEGER PRIMARY KEY AUTOINCREMENT, iInvoiceId int, iOrderId int, iClientId int, dtDate datetime, cTotal money, bHasTenderLines bit DEFAULT 0, bCashReg bit DEFAULT 0, iInvoiceType smallint, iResItemId smallint, iHPIndex smallint DEFAULT 0, cAmount money DEFAULT 0, cVat money DEFAULT 0, cDiscount money DEFAULT 0, cAdvance money DEFAULT 0, iRoomId smallint DEFAULT 0, sRemark ntext, iCurrency smallint DEFAULT 1, cExchangeRate money DEFAULT 1, iTenderCurrency smallint DEFAULT 1, bClientNoVat bit DEFAULT 0, dtCreated datetime, bPriceWithNoVat bit DEFAULT 0, bLocationHeadOffice bit DEFAULT 0, cNikuyMasBaMakor money DEFAULT 0, dtPayment datetime, dtValue datetime, sInvFixedDetails ntext, iReservationsLineId int DEFAULT 0, iCashRegistrNo smallint DEFAULT 0, iAttribution smallint DEFAULT 0, bStatus bit DEFAULT 1, bPrint bit DEFAULT 0, dtRepl datetime);
CREATE TABLE InvoiceLines (iItemId smallint, iInvoiceInternalKey int, iRefId int, iBaseDocId int, cPrice money, iRefType smallint DEFAULT 1, iItemInternalKey int DEFAULT 0, iQty int DEFAULT 1, cVat money DEFAULT 0, bCoupon bit DEFAULT 0, iResItemId smallint, iBaseDocType smallint, cAmount money, cExchangeRate money DEFAULT 1, iCurrency smallint DEFAULT 1, iIndex smallint, sDesc nvarchar(200), cUnitPrice money, cDiscount money, iRefId2 int, iTaxDealType smallint, iRefRoomId smallint);
CREATE TABLE InvoiceTender (iItemId smallint, iInvoiceInternalKey int, cAmount money, iIndex smallint, iTenderId smallint, sDetails nvarchar(200), iCurrency smallint, cExchangeRate money);
CREATE TABLE InvoiceJoin (iItemId smallint, iInvInternalKey int, iBaseInvInternalKey int, iLineStatus smallint, iLineId int, cInvAmount money, dtRepl datetime);
CREATE TABLE Deposits (iItemId smallint, iDepositId int, dtDate datetime);
CREATE TABLE CouponTypes (iItemId smallint, iCouponTypeId smallint, sDesc nvarchar(100), cCouponValue money, bMyCoupon bit DEFAULT 0, iCouponType smallint DEFAULT 0);
CREATE TABLE CouponHeader (iItemId smallint, iCouponId int, iSeriesId int, iQty int, cValue money, dtValidStart datetime, dtValidEnd datetime, dtUpdate datetime, iUpdateBy int, bDynamicSeries bit, sCouponSerialNoStart nvarchar(50));
CREATE TABLE CouponLines (iItemId smallint, iCouponInternalKey INTEGER PRIMARY KEY AUTOINCREMENT, iCouponId int, iSeriesId int, sCouponNo nvarchar(50), cValue money, iStatus smallint, iClientId int, iGuestClientId int, dtCreated datetime, dtValidEnd datetime, iCreatedBy int);
CREATE TABLE MailsLog (iItemId smallint, iLineId INTEGER PRIMARY KEY AUTOINCREMENT, sEmailTo nvarchar(200), dtSend datetime, iOrderId int DEFAULT 0, iMailType smallint, iClientId int DEFAULT 0, iStatus smallint, bCCOnly bit DEFAULT 0, iUserId int DEFAULT 0);

CREATE TABLE tmpOpenArgs (sArg ntext);
CREATE TABLE tmpPeriodVacancyList (iItemId smallint, iSubItemId int, dtDate datetime, iQty int);
CREATE TABLE tmpLineKeys (iLineId INTEGER PRIMARY KEY AUTOINCREMENT, iItemId smallint, iKeyType smallint, iOldVal int, iNewVal int, iStatus smallint);
CREATE TABLE OffLineToOnLineLog (iTransId smallint, iItemId smallint, dtUpdate datetime, iEntityType smallint, iOldKey int, iNewKey int, iLineType smallint);

INSERT INTO Params (iItemId, sParam, sValue) VALUES (0, 'iDBVer', '30');
INSERT INTO Params (iItemId, sParam, sValue) VALUES (0, 'iLang', '0');
INSERT INTO Params (iItemId, sParam, sValue) VALUES (0, 'dtLastSysTblsRepl', '01/01/2000');
INSERT INTO Params (iItemId, sParam, sValue) VALUES (0, 'FirstInvoiceType_0', '8001');
INSERT INTO Params (iItemId, sParam, sValue) VALUES (0, 'FirstInvoiceType_1', '9001');
INSERT INTO Params (iItemId, sParam, sValue) VALUES (0, 'FirstInvoiceType_2', '7001');
INSERT INTO Params (iItemId, sParam, sValue) VALUES (0, 'FirstInvoiceType_3', '6001');
INSERT INTO Params (iItemId, sParam, sValue) VALUES (0, 'VersionDots', '0.0.0.0');

-- 3: local database procedures
CREATE TABLE MemberEntriesLog (iItemId smallint, iPK int, iAddsLineId int, dtEntry datetime, bActive bit DEFAULT 1);
CREATE TABLE tmpMailingList (iLineId INTEGER PRIMARY KEY AUTOINCREMENT, iItemId smallint, iId int, sFullName nvarchar(100), sEmailAdd nvarchar(100), iLang smallint, iEmailType smallint, iSubItemId int, iAgentId int, bSend bit DEFAULT 0);
CREATE TABLE tmpTblSIRoomsNames (iItemId smallint, iSubItemId int, iRoomId smallint, sRoomName nvarchar(50));
CREATE TABLE DepositLines (iItemId smallint, iDepositId int, iLineId int, iInvoiceInternalKey int, iInvoiceTenderLineId int, cAmount money, iHPIndex smallint DEFAULT 0);
CREATE TABLE Cities (iCityId smallint, iLang smallint, sDesc nvarchar(100));
CREATE TABLE SysMessages (iSysMsgId INTEGER PRIMARY KEY AUTOINCREMENT, sMsg ntext, bRead bit DEFAULT 0, dtCreated datetime, dtLastShow datetime);
CREATE TABLE MarketingHeader (iItemId smallint, iLineId int, bDeleted bit DEFAULT 0, iAdvertiserId smallint, iClientId int, iContactId int, iMarketingStatus smallint, sDesc nvarchar(200), iClerkId smallint, dtRepl datetime);
CREATE TABLE MarketingLines (iItemId smallint, iLineId int, iHeaderLineId int, iClerkId int, iStatus smallint, iNextStatus smallint, sSummary ntext, dtStatus datetime, dtNextStatus datetime, iLineType smallint DEFAULT 0, dtRepl datetime);
CREATE TABLE Advertisers (iItemId smallint, iAdvertiserId int, sDesc nvarchar(100));

-- 4: reports
CREATE TABLE tmpIncomeDetailed (iItemId smallint, iOrderId int, iReservationLineId int, iClientId int, iSalesSegment smallint, iSubItemId int, iRoomId smallint, dtStart datetime, dtEnd datetime, dtCreated datetime, iCurrency smallint, bCoupon bit, bTurist bit, cVatFactor money, cLocalRate money, iTotalNights int, iNightsInRange int, cLinePrice money, cExtrasPrice money, cLina_NoCoupons money, cLina_CouponsOnly money, cExtras_NoCoupons money, cExtras_CouponsOnly money, cLina_NoCoupons_NoVat money, cLina_CouponsOnly_NoVat money, cExtras_NoCoupons_NoVat money, cExtras_CouponsOnly_NoVat money, cLina_NoCoupons_ForiegnCurrency money, cLina_NoCoupons_ForiegnCurrency_NoVat money);
ALTER TABLE Reservations ADD COLUMN iTariffType smallint DEFAULT 0;
ALTER TABLE tblSIRoomsNames ADD COLUMN iRoomGroup smallint DEFAULT 0;
ALTER TABLE MarketingHeader ADD COLUMN dtTmpMarketingLinesStatus datetime;

-- 5: boards
CREATE TABLE WorkersScheduler (iItemId smallint, iLineId int, iWorkerId int, bActive bit DEFAULT 1, dtStart datetime, dtEnd datetime, dtRepl datetime);
CREATE TABLE ServiceWorkers (iItemId smallint, iWorkerId smallint, sName nvarchar(100), sColor nvarchar(20), iWorkerType smallint DEFAULT 0, iTreats int DEFAULT 0, bActive bit DEFAULT 1, iSort smallint DEFAULT 0, sEMailAdd nvarchar(100), sTel1 nvarchar(50), sUniqeBarcode nvarchar(50), dtRepl datetime);
CREATE TABLE Currencies (iItemId smallint, iCurrencyId smallint, sShortDesc nvarchar(20), sCountryName nvarchar(100), sCurrencySymbol nvarchar(10), dtRepl datetime);
CREATE TABLE PriceLevels_BetweenDates (iItemId smallint, iLineId int, iPriceLevel smallint, dtStart datetime, dtEnd datetime, bActive bit DEFAULT 1, dtRepl datetime);
CREATE TABLE Holidays (iItemId smallint, iLineId INTEGER PRIMARY KEY AUTOINCREMENT, sDesc nvarchar(100), dtStart datetime, dtEnd datetime, bHoliday bit DEFAULT 1, iPriceLevel smallint DEFAULT 0);
CREATE TABLE tblTexts (iItemId smallint, iRefType smallint, iRefId int, sText ntext, dtRepl datetime);
CREATE TABLE tblJoins (iItemId smallint, iJoinType smallint, iLeftId int, iRightId int, bActive bit DEFAULT 1, sText ntext, dtRepl datetime);

-- 6: reservations
CREATE TABLE tblRemarks (iItemId smallint, iRefType smallint, iRefId int, sRemark ntext, dtRepl datetime);
CREATE TABLE OrderCreditCards (iItemId smallint, iOrderId int, iLineType smallint, sCCard nvarchar(200));

-- 7: online service
CREATE TABLE IntegrityCheck (iItemId smallint, iType smallint, dtDate datetime, cLocal money, cServer money);
CREATE TABLE AddsLinesLines (iItemId smallint, iAddsLineId int, iLineType smallint, iLineId smallint, iValue int DEFAULT 0, sValue nvarchar(200), iInvoiceId int);
CREATE TABLE ResTerms (iItemId smallint, iLang smallint, iLineId smallint, sText ntext, dtRepl datetime);
CREATE TABLE RestaurantTblsStatus (iItemId smallint, iTableId smallint, sValue ntext, dtRepl datetime);
CREATE TABLE CleaningsLines (iItemId smallint, iLineId int, iRefType smallint DEFAULT 0, bManualSched bit DEFAULT 0, iRoomId smallint, iRefLineId int, dtDate datetime, iCleanId smallint, iServiceWorker int DEFAULT 0, iLineStatus smallint DEFAULT 0, dtRepl datetime);
CREATE TABLE ClientStatusTypes (iItemId smallint, iStatusId int, sDesc nvarchar(100), dtRepl datetime);
ALTER TABLE tmpLineKeys ADD COLUMN iClientId int;
ALTER TABLE Clients ADD COLUMN bForceOffLine bit DEFAULT 0;
ALTER TABLE Orders ADD COLUMN bForceOffLine bit DEFAULT 0;
ALTER TABLE Reservations ADD COLUMN bForceOffLine bit DEFAULT 0;
ALTER TABLE Adds ADD COLUMN bForceOffLine bit DEFAULT 0;
ALTER TABLE InvoiceHeader ADD COLUMN bForceOffLine bit DEFAULT 0;
ALTER TABLE ItemPrice ADD COLUMN iLineId int;
ALTER TABLE ItemPrice ADD COLUMN dtRepl datetime;
ALTER TABLE PriceLevels ADD COLUMN bBreakFastInclude bit DEFAULT 0;
ALTER TABLE PriceLevels ADD COLUMN bLunchInclude bit DEFAULT 0;
ALTER TABLE PriceLevels ADD COLUMN bDinnerInclude bit DEFAULT 0;
ALTER TABLE PriceLevels ADD COLUMN iBoardBases int;
ALTER TABLE PriceLevels ADD COLUMN bVirtual bit;
ALTER TABLE PriceLevels ADD COLUMN sParams ntext;
ALTER TABLE Agents ADD COLUMN sName nvarchar(100);
ALTER TABLE Agents ADD COLUMN cAgent money DEFAULT 0;
ALTER TABLE Agents ADD COLUMN iPriceLevel smallint;
ALTER TABLE Agents ADD COLUMN dtRepl datetime;
ALTER TABLE RoomMaintenance ADD COLUMN iOrderId int DEFAULT 0;
ALTER TABLE RoomMaintenance ADD COLUMN dtCreated datetime;
ALTER TABLE RoomMaintenance ADD COLUMN bStatus bit DEFAULT 1;
ALTER TABLE RoomMaintenance ADD COLUMN bDeleted bit DEFAULT 0;
ALTER TABLE RoomMaintenance ADD COLUMN dtRepl datetime;
ALTER TABLE Deposits ADD COLUMN iLineStatus smallint DEFAULT 1;
ALTER TABLE Deposits ADD COLUMN iUpdateBy int DEFAULT 0;
ALTER TABLE Deposits ADD COLUMN iHPIndex smallint DEFAULT 0;
ALTER TABLE Deposits ADD COLUMN iResItemId smallint;
ALTER TABLE Deposits ADD COLUMN dtRepl datetime;
CREATE TABLE DepositsLines (iItemId smallint, iDepositId int, iLineId int, iInvoiceTenderLineId int);
ALTER TABLE InvoiceTender ADD COLUMN iDepositId int;
ALTER TABLE InvoiceTender ADD COLUMN iLineId int;
ALTER TABLE InvoiceTender ADD COLUMN dtRepl datetime;
ALTER TABLE TaxSettings ADD COLUMN sDesc nvarchar(100);
ALTER TABLE TaxSettings ADD COLUMN cTax money;
ALTER TABLE TaxSettings ADD COLUMN bIncInPrice bit DEFAULT 0;
ALTER TABLE TaxSettings ADD COLUMN bRoomRate bit DEFAULT 0;
ALTER TABLE TaxSettings ADD COLUMN bServicies bit DEFAULT 0;
ALTER TABLE TaxSettings ADD COLUMN dtRepl datetime;
ALTER TABLE tblStatus ADD COLUMN dtRepl datetime;
ALTER TABLE tblExpenses ADD COLUMN bHasChilds bit DEFAULT 0;
ALTER TABLE tblExpenses ADD COLUMN dtCreated datetime;
ALTER TABLE tblExpenses ADD COLUMN cInputAmount money DEFAULT 0;
ALTER TABLE tblExpenses ADD COLUMN cAmountNoVat money DEFAULT 0;
ALTER TABLE tblExpenses ADD COLUMN cVat money DEFAULT 0;
ALTER TABLE tblExpenses ADD COLUMN dtRepl datetime;
CREATE TABLE PackageHeader (iItemId smallint, iPackageId smallint, iExtraId smallint, bWithLina bit DEFAULT 0, bActive bit DEFAULT 1, cRoomPrice money, bDynamic bit, bVirtual bit, dtRepl datetime);
CREATE TABLE PackageLines (iItemId smallint, iPackageId smallint, iIndex smallint, iExtraId smallint, iQty smallint, cPrice money, bActive bit DEFAULT 1, dtRepl datetime);
CREATE TABLE RoomingList (iItemId smallint, iReservationsLineId int, sClientName nvarchar(100), bStaff bit DEFAULT 0, iNoVat smallint, dtRepl datetime);

-- 8: import, cash register, tax documents, coupons
ALTER TABLE ResTerms ADD COLUMN iItemBranchId smallint DEFAULT 0;
ALTER TABLE ResTerms ADD COLUMN iType smallint DEFAULT 1;
ALTER TABLE ResTerms ADD COLUMN iSort smallint DEFAULT 0;
ALTER TABLE ResTerms ADD COLUMN bActive bit DEFAULT 1;
ALTER TABLE ResTerms ADD COLUMN iFlag_eOrderLineType int DEFAULT 0;
ALTER TABLE ResTerms ADD COLUMN iFlag_eOrderType2 int DEFAULT 0;
ALTER TABLE ResTerms ADD COLUMN iSalesSegment int DEFAULT 0;
ALTER TABLE ResTerms ADD COLUMN iSelfCustField_0 int DEFAULT 0;
ALTER TABLE ResTerms ADD COLUMN lstSIs ntext;
CREATE TABLE CouponLinesLines (iItemId smallint, iCouponInternalKey int, iIndex smallint, iExtraItemId smallint, iExtraId smallint, iQty smallint, dtUpdate datetime, bIsPackageHeader bit DEFAULT 0, bPackageWithLina bit DEFAULT 0, bIsPackageLine bit DEFAULT 0);
CREATE TABLE ItemBranches (iItemId smallint, iItemBranchId smallint, sName nvarchar(100));
ALTER TABLE Adds ADD COLUMN bBonPrinted bit DEFAULT 0;
ALTER TABLE InvoiceHeader ADD COLUMN cVatPercent money DEFAULT 0;
ALTER TABLE InvoiceHeader ADD COLUMN iLineStatus smallint DEFAULT 1;
ALTER TABLE InvoiceLines ADD COLUMN iExtraId smallint DEFAULT 0;
ALTER TABLE CouponTypes ADD COLUMN iCouponId smallint;
ALTER TABLE Orders ADD COLUMN sGroupName nvarchar(100);

-- 10: room calendar
ALTER TABLE CleaningsManual ADD COLUMN iCleaningId smallint DEFAULT 0;
ALTER TABLE CleaningsManual ADD COLUMN iOrderId int DEFAULT 0;
ALTER TABLE CleaningsManual ADD COLUMN iResLineId smallint DEFAULT 0;
ALTER TABLE CleaningsManual ADD COLUMN bActive bit DEFAULT 1;
ALTER TABLE tblSIRoomsNames ADD COLUMN iRoomsGroup int DEFAULT 0;
ALTER TABLE tblSIRoomsNames ADD COLUMN iCategories int DEFAULT 0;
ALTER TABLE tblSIRoomsNames ADD COLUMN sCategories nvarchar(200);
ALTER TABLE tblSIRoomsNames ADD COLUMN bClean bit DEFAULT 1;
ALTER TABLE tblSIRoomsNames ADD COLUMN iCleanId smallint DEFAULT 0;
ALTER TABLE tblSIRoomsNames ADD COLUMN iSonRoomId smallint DEFAULT 0;
ALTER TABLE SubItems ADD COLUMN bExcStat bit DEFAULT 0;
ALTER TABLE SubItems ADD COLUMN bHide bit DEFAULT 0;
ALTER TABLE SubItems ADD COLUMN sColor nvarchar(20);
ALTER TABLE Items ADD COLUMN iSort smallint;
ALTER TABLE CleanTypes ADD COLUMN iItemId smallint DEFAULT 0;
ALTER TABLE CleanTypes ADD COLUMN sShortDesc nvarchar(20);
ALTER TABLE RoomsCleanTime ADD COLUMN dTime money DEFAULT 0;

-- 12: clients, CRM, greetings, mail
ALTER TABLE Clients ADD COLUMN dtBirthMail datetime;
ALTER TABLE Clients ADD COLUMN dtMarriageMail datetime;
ALTER TABLE Clients ADD COLUMN dtHolidayMail datetime;
ALTER TABLE Clients ADD COLUMN bFreeTextMail bit DEFAULT 0;
ALTER TABLE Clients ADD COLUMN dtLast_FreeTextMail datetime;
ALTER TABLE Clients ADD COLUMN CalcDtLastOrder datetime;
ALTER TABLE Orders ADD COLUMN bWelcomeMail bit DEFAULT 0;
ALTER TABLE Orders ADD COLUMN bByeByeMail bit DEFAULT 0;

-- 9: main window
ALTER TABLE Orders ADD COLUMN iContactId int DEFAULT 0;
ALTER TABLE Orders ADD COLUMN iAgentContactId int DEFAULT 0;
ALTER TABLE Users ADD COLUMN dtUpdate datetime;
ALTER TABLE Users ADD COLUMN iPermission smallint DEFAULT 0;
ALTER TABLE Users ADD COLUMN bActive bit DEFAULT 1;
ALTER TABLE Users ADD COLUMN iBranchItemId smallint DEFAULT 0;

-- 9b: main window (Form1Ext, COpenForms)
CREATE TABLE CashRegHistory (iItemId smallint, iLineId INTEGER PRIMARY KEY AUTOINCREMENT, iCashRegNo smallint, iActionType smallint, dtCreated datetime, cAmount money DEFAULT 0, sData ntext, iInvoiceInternalKey_Start int DEFAULT 0, iInvoiceInternalKey_End int DEFAULT 0, cCashierDeclaration money DEFAULT -1);
ALTER TABLE Items ADD COLUMN iLicenseType int DEFAULT 0;
ALTER TABLE Items ADD COLUMN iPropertyOwnerId int DEFAULT 0;
CREATE TABLE KupaRpt (iItemId smallint, iInternalKey INTEGER PRIMARY KEY AUTOINCREMENT, iCashRegNo smallint DEFAULT 0, dtCreated datetime, cAmount money DEFAULT 0, sDetails nvarchar(200), iUserId int DEFAULT 0);

-- 13: exports, settings, replication agent, maintenance
CREATE TABLE BookKeepingExport (iItemId smallint PRIMARY KEY, iBookKeepingExport smallint DEFAULT 1, iHashFileNumerator int DEFAULT 0, iLastExport_Start int DEFAULT 0, iLastExport_End int DEFAULT 0, dtLastExport_Start datetime, dtLastExport_End datetime, iLastDepositExport_Start int DEFAULT 0, iLastDepositExport_End int DEFAULT 0, dtUpdate datetime);
