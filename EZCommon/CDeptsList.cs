using System;
using System.Collections;
using System.Data;
using EZdb;
using EZMisc;

namespace EZCommon
{
    /// <summary>The departments of the extras of a property, in their language where ExtrasDepartments has it.</summary>
    public class CDeptsList
    {
        private CInfoToken _Token;
        public ArrayList lstDepts = new ArrayList();

        public CDeptsList(CInfoToken a_Token)
        {
            _Token = a_Token;
        }

        /// <summary>The departments of the property, or of its parent where the property has none of its own.</summary>
        public bool LoadFromDB(short iItemId, short iParentItemId, CMdb mdb, eLang_t eLang)
        {
            lstDepts.Clear();
            DataSet ds = mdb.ds("SELECT iItemId, iDeptId, iParentDeptId, sDesc, bActive FROM ExtrasDepartments WHERE iItemId IN (" + iItemId.ToString() + ", " + iParentItemId.ToString() + ") ORDER BY iDeptId");
            if (ds == null)
                return false;
            DataView dv = ds.Tables[0].DefaultView;
            dv.RowFilter = "iItemId = " + iItemId.ToString();
            if (dv.Count == 0)
                dv.RowFilter = "iItemId = " + iParentItemId.ToString();
            foreach (DataRowView dr in dv)
            {
                CDept oDept = new CDept();
                oDept.iDeptId = Convert.ToInt16(dr["iDeptId"]);
                oDept.iParentDeptId = dr["iParentDeptId"] == DBNull.Value ? (short)0 : Convert.ToInt16(dr["iParentDeptId"]);
                oDept.sDesc = dr["sDesc"].ToString();
                oDept.bActive = dr["bActive"] == DBNull.Value || Convert.ToBoolean(dr["bActive"]);
                lstDepts.Add(oDept);
            }
            return true;
        }

        /// <summary>The department iDeptId; an empty one where the list lacks it.</summary>
        public CDept GetDept_ByDeptId(short iDeptId)
        {
            foreach (CDept oDept in lstDepts)
                if (oDept.iDeptId == iDeptId)
                    return oDept;
            return new CDept();
        }
    }
}
