/*
 * Provides static helpers over a CMdb database. There are three methods that return an XML report
 * or list string; each returns an empty string and reads none of its parameters. EmptyDB clears
 * the local database. It sends a fixed sequence of SQL statements through CMdb.ExecuteSQL and
 * chains their boolean results, so the first false skips every later guarded statement. Between
 * those statements it makes CMdb.SetParam calls that run whatever the chain's state is.
 */
using System;
using EZdb;
using EZCommon;

namespace MidaLia
{
  public static partial class CLocalMdb
  {




      /// <summary>
      /// Callers get an empty string for any date range or sub item, so an empty result does not
      /// mean that no rows matched.
      /// </summary>
      public static string XmlRptBySubItem(bool bHeadOffice, CMdb _mdb, Int16 iItemId, String sRpt, String sRptName, System.DateTime dtstart, System.DateTime dtEnd, int iSubItemId)
      {


          String _sXmlRpt = "";


          return _sXmlRpt;


      }





      /// <summary>
      /// As with the check-out list below, the date passed in has no effect on the empty string
      /// returned.
      /// </summary>
      public static string XmlCheckInList(bool bHeadOffice, CMdb _mdb, Int16 iItemId, DateTime dtDate)
      {






          String _sXmlList = "";


          return _sXmlList;

      }




      public static string XmlCheckOutList(bool bHeadOffice, CMdb _mdb, Int16 iItemId, DateTime dtDate)
      {



          String _sXmlList = "";


          return _sXmlList;
      }





      /// <summary>
      /// Clears the data tables and resets chosen Params rows to fixed values. Returns true only
      /// when every guarded ExecuteSQL call returned true.
      /// </summary>
      public static bool EmptyDB(CMdb _mdb)
      {
          // bRes starts true so that the first statement runs. Once any call returns false, every
          // later guarded statement is skipped and the method returns false.
          bool bRes = true;
          String q = "";





          // Each statement is sent on its own, so a false result partway through leaves the
          // earlier tables emptied and the later ones untouched.
          q = "delete from Adds";
          if (bRes) bRes = _mdb.ExecuteSQL(q);


          q = "delete from AddsMealsTiming";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from Activities";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from ActivitiesJoinExtras";
          if (bRes) bRes = _mdb.ExecuteSQL(q);


          q = "delete from ActivitiesTypes";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from ActvTreatTypes";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from Agents";
          if (bRes) bRes = _mdb.ExecuteSQL(q);


          q = "delete from BillsTypes";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from Clients";
          if (bRes) bRes = _mdb.ExecuteSQL(q);


          q = "delete from Cleanings";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from CleaningsManual";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from CleanTypes";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from ClientOpeningCredits";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from CouponTypes";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from Continents";
          if (bRes) bRes = _mdb.ExecuteSQL(q);


          q = "delete from Countries";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from Deposits";
          if (bRes) bRes = _mdb.ExecuteSQL(q);


          q = "delete from ExpensesTypes";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from ExpensesTypes";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from InvoiceHeader";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from InvoiceJoin";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from InvoiceLines";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from InvoiceTender";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from ItemExtrasPriceList";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from ItemPrice";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from Items";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from ItemsLang";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from MailsLog";
          if (bRes) bRes = _mdb.ExecuteSQL(q);


          q = "delete from Notices";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from OrderBills";
          if (bRes) bRes = _mdb.ExecuteSQL(q);


          q = "delete from Orders";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from PriceLevels";
          if (bRes) bRes = _mdb.ExecuteSQL(q);


          q = "delete from ParamsLong";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from Reservations";
          if (bRes) bRes = _mdb.ExecuteSQL(q); ;



          q = "delete from ResHistory";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from ResLinesHistory";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from ResLinesLines";
          if (bRes) bRes =_mdb.ExecuteSQL(q);



          q = "delete from ResNightPrice";
          if (bRes) bRes = _mdb.ExecuteSQL(q);


          q = "delete from RoomInfo";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from RoomInfo_Bills";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from RoomMaintenance";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from RoomsCleanTime";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from SubItems";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from SubItemsLang";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from TaxSettings";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from tblBarcodes";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from tblCalendar";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from tblExpenses";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from tblResLines_Paid";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from tblStatistics";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from tblSIRoomsNames";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from Users";
          if (bRes) bRes = _mdb.ExecuteSQL(q);




          // Unlike its neighbours, this statement drops the tmpOpenArgs table rather than deleting
          // its rows. If it returns false, every remaining guarded statement is skipped.
          q = "drop table tmpOpenArgs";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from tmpPeriodVacancyList";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from ExtrasDepartments";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "delete from RoomStatus";
          if (bRes) bRes = _mdb.ExecuteSQL(q);


          q = "delete from CouponHeader";
          if (bRes) bRes = _mdb.ExecuteSQL(q);

          q = "delete from CouponLines";
          if (bRes) bRes = _mdb.ExecuteSQL(q);





          // Only Params rows with iItemId above zero are removed. Rows with zero or a negative
          // iItemId are kept, so the UPDATE statements below still have rows to change.
          q = "delete from Params where iItemId > 0";
          if (bRes) bRes = _mdb.ExecuteSQL(q);


          // These SetParam calls are not guarded by bRes, so they run even after an earlier
          // statement returned false. No result from them is folded into the return value. The
          // first call stores the time from EZCommon.dt.Now() under dtBlank_mdb.
          _mdb.SetParam("dtBlank_mdb", EZCommon.dt.Now());
          _mdb.SetParam("sHPNumber", "");
          _mdb.SetParam("sMailPwd", "");
          _mdb.SetParam("sMailUsrName", "");






          // These UPDATE statements only change rows that already exist. If a parameter name has
          // no row, nothing is inserted and the statement can still count as success.
          q = "UPDATE Params SET sValue = '01/01/2000' WHERE sParam = 'dtLastSysTblsRepl'";
          if (bRes) bRes = _mdb.ExecuteSQL(q);


          // The four invoice-type parameters, suffixed 0 to 3, each get their own fixed starting
          // value in the same way.
          q = "UPDATE Params SET sValue = '8001' WHERE sParam = 'FirstInvoiceType_0'";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "UPDATE Params SET sValue = '9001' WHERE sParam = 'FirstInvoiceType_1'";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "UPDATE Params SET sValue = '7001' WHERE sParam = 'FirstInvoiceType_2'";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "UPDATE Params SET sValue = '6001' WHERE sParam = 'FirstInvoiceType_3'";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          // Like the calls above, these run whatever bRes holds, even when the UPDATE chain has
          // already stopped.
          _mdb.SetParam("InvoiceBusinessName", "");
          _mdb.SetParam("InvoiceSelfAddress", "");

          _mdb.SetParam("bForceBarcode", "");




          _mdb.SetParam("", "");



          q = "UPDATE Params SET sValue = '' WHERE sParam = ''";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "UPDATE Params SET sValue = '' WHERE sParam = ''";
          if (bRes) bRes = _mdb.ExecuteSQL(q);



          q = "UPDATE Params SET sValue = '' WHERE sParam = ''";
          if (bRes) bRes = _mdb.ExecuteSQL(q);








          // i takes the values 1 and 2, so HashAcc_1 and HashAcc_2 are deleted. The parameter name
          // is built by concatenating the counter into the SQL text.
          for (int i = 1; i < 3; i++)
          {

              q = "delete from Params where sParam = 'HashAcc_" + i.ToString() + "'";
              if (bRes) bRes = _mdb.ExecuteSQL(q);


          }


          // i runs from 1 to 6, deleting HashCCName_1 through HashCCName_6. If bRes was already
          // false, none of these deletes run.
          for (int i = 1; i < 7; i++)
          {

              q = "delete from Params where sParam = 'HashCCName_" + i.ToString() + "'";
              if (bRes) bRes = _mdb.ExecuteSQL(q);


          }



          q = "delete from Params where sParam = 'TransferOffLineToOnLine'";
          if (bRes) bRes = _mdb.ExecuteSQL(q);


          // iDBVer is written as the string 30 through the unguarded SetParam path, so it is set
          // even when the method is about to return false.
          _mdb.SetParam("iDBVer", "30");



          // A true result says only that every guarded statement returned true. The SetParam calls
          // play no part in it.
          return bRes;
      }
  }
}
