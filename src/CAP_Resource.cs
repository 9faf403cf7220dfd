using System;

namespace MidaLia
{
  public class CAP_Resource
  {            
      public int iId;
      public string sDesc;      
      public bool bActive;
      public EZResMgr.MyClasses.ePoolResourceStatus_t eStatus;

      //Pool columns:
      public bool bPool;
      public int iSort; //For pools only
      public EZResMgr.MyClasses.ePoolResourceStatus_t eManualStatus; //For pools only
      public int iAddsLineId;
      public int iAddsLineIdIndex;
      
      /// <summary>
      /// Return the pool columns as a semicolon-separated string.
      /// </summary>
      /// <returns></returns>
      public string ToPoolString()
      {
          // Six fields in fixed order: id, pool flag as 1 or 0, sort, manual status as its integer
          // value, adds line id, index.
          return this.iId.ToString() + ";" + (bPool?"1":"0")  + ";" + iSort.ToString() + ";" + ((int)eManualStatus).ToString() + ";" + iAddsLineId.ToString() + ";" + iAddsLineIdIndex.ToString();            
      }

      //Convenient
      public System.DateTime dtCurrEnd = Convert.ToDateTime("2001-01-01");
  }

}
