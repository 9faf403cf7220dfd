using System;
using System.Collections;
using System.Data;
using EZMisc;
using EZdb;

namespace EZCommon
{
    /// <summary>The departments of the extras of a property (ExtrasDepartments), in their language where ExtrasDepartmentsLang has it.</summary>
    public class CDeptsList
    {
        private CInfoToken _Token;
        public ArrayList lstDepts = new ArrayList();

        public CDeptsList(CInfoToken a_Token)
        {
            _Token = a_Token;
        }

        public bool LoadFromDB(short iItemId, short iParentItemId, CMdb mdb, eLang_t eLang)
        {
            lstDepts.Clear();
            try
            {
                DataSet ds = mdb.ds("SELECT D.iDeptId, isnull(D.iParentDeptId, -1) AS iParentDeptId, isnull(D.bActive, 1) AS bActive, " +
                    "isnull(L.sDesc, D.sDesc) AS sDesc FROM ExtrasDepartments D " +
                    "LEFT JOIN ExtrasDepartmentsLang L ON L.iItemId = D.iItemId AND L.iDeptId = D.iDeptId AND L.iLang = " + ((int)eLang).ToString() + " " +
                    "WHERE D.iItemId IN (" + iItemId.ToString() + ", " + iParentItemId.ToString() + ") ORDER BY D.iDeptId");
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    CDept oDept = new CDept();
                    oDept.iDeptId = Convert.ToInt16(dr["iDeptId"]);
                    oDept.iParentDeptId = Convert.ToInt16(dr["iParentDeptId"]);
                    oDept.bActive = Convert.ToBoolean(dr["bActive"]);
                    oDept.sDesc = dr["sDesc"].ToString();
                    if (GetDept_ByDeptId(oDept.iDeptId) == null)
                        lstDepts.Add(oDept);
                }
                return true;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CDeptsList.LoadFromDB", ex);
                return false;
            }
        }

        /// <summary>The department iDeptId; null where the list lacks it.</summary>
        public CDept GetDept_ByDeptId(int iDeptId)
        {
            foreach (CDept oDept in lstDepts)
                if (oDept.iDeptId == iDeptId)
                    return oDept;
            return null;
        }
    }
}
