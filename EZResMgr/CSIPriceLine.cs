/*
 * Loads one ItemPrice row into the public fields of this line by reflection: each field whose name
 * matches a column takes that column's value, converted to the field's type.
 */
using System;
using System.Data;
using System.Reflection;
using EZdb;

namespace EZResMgr
{
    /// <summary>A price list line of a room type (ItemPrice).</summary>
    public class CSIPriceLine
    {
        public int iLineId;
        public int iSubItemId;
        public short iPriceLevel;
        public decimal cWeekEnd, cMidWeek, cOneNightMidWeek, cOneNightWeekend;
        public short iAdultsIncInPrice;
        public decimal cAddAdult, cAddAdult_Weekend, cChild, cChild_Weekend, cInfant;
        public decimal cSingle_MidWeek, cSingle_WeekEnd, cSingle_MidWeek_OneNight, cSingle_WeekEnd_OneNight;
        public decimal cDailyRes_Single, cDailyRes;
        public int iUpdateBy;
        public DateTime dtStart, dtEnd;
        public bool bActive = true;
        public bool bHolidayPriceList;
        public short iCurrency = 1;
        public short eBoardBase;
        public decimal cSecondExtraAdult_MidWeek, cSecondExtraAdult_Weekend, cSaparateRoom_3Childs, cSaparateRoom_3Childs_Weekend;

        /// <summary>Reads the line iLineId of iItemId: each field from the column of its name where the row has it.</summary>
        public bool LoadByLineId(short iItemId, int a_iLineId, CMdb mdb, bool bLog)
        {
            DataSet ds = mdb.ds("SELECT * FROM ItemPrice WHERE iItemId = " + iItemId.ToString() + " AND iLineId = " + a_iLineId.ToString());
            // Returns false both when the query fails and when no row matches.
            if (ds == null || ds.Tables[0].Rows.Count == 0)
                return false;
            DataRow dr = ds.Tables[0].Rows[0];
            // Null columns, and fields with no matching column, keep their current values, e.g.
            // bActive true and iCurrency 1 on a fresh object; a column value that can't convert to
            // its field's type throws.
            foreach (FieldInfo fi in GetType().GetFields())
                if (dr.Table.Columns.Contains(fi.Name) && !dr.IsNull(fi.Name))
                    fi.SetValue(this, Convert.ChangeType(dr[fi.Name], fi.FieldType));
            return true;
        }
    }
}
