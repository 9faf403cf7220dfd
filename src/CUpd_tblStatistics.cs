/*
 * Wraps a single statistics update. The constructor stores an item id, token and database object,
 * and Upd_tblStatistics passes them to EZReports.Upd_tblStatistics and keeps its result.
 */
using EZBrain;
using EZdb;
using EZMisc;
using System;
using System.Windows.Forms;

namespace MidaLia
{
   public class CUpd_tblStatistics
   {
      
      private Int16 _iItemId;
      private CInfoToken _Token;
      private CMdb _mdb;
      /// <summary>
      /// Reads true until Upd_tblStatistics has run.
      /// </summary>
      private bool _bStatus = true;
      public CUpd_tblStatistics(Int16 a_iItemId, CInfoToken a_Token, CMdb a_mdb)
      {
         _iItemId = a_iItemId;
         _Token = a_Token;
         _mdb = a_mdb;
      }
      public bool bStatus
      {
         get
         { return _bStatus;}
      }
      public void Upd_tblStatistics()
      {
         _bStatus = EZReports.Upd_tblStatistics(_iItemId, _Token, _mdb);
      }
   }
}
