using System;
using System.Collections.Generic;
using System.Data;
using EZdb;

namespace EZCommon
{
    /// <summary>The tree of the departments of the extras (ExtrasDepartments: a department names its parent): names and ancestry.</summary>
    public class CDeptsRelations
    {
        private Dictionary<int, int> _lstParents = new Dictionary<int, int>();
        private Dictionary<int, string> _lstNames = new Dictionary<int, string>();

        public CDeptsRelations(BCDBInterface dbi, short iParentItemId, eLang_t eLang)
        {
            DataSet ds = ((CDBInterface)dbi).mdb.ds("SELECT iDeptId, iParentDeptId, sDesc FROM ExtrasDepartments WHERE iItemId = " + iParentItemId.ToString());
            if (ds == null)
                return;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                int iDeptId = Convert.ToInt32(dr["iDeptId"]);
                _lstParents[iDeptId] = dr["iParentDeptId"] == DBNull.Value ? 0 : Convert.ToInt32(dr["iParentDeptId"]);
                _lstNames[iDeptId] = dr["sDesc"].ToString();
            }
        }

        public string GetDeptName(int iDeptId)
        {
            string sName;
            return _lstNames.TryGetValue(iDeptId, out sName) ? sName : "";
        }

        /// <summary>True where iDeptId lies under iAncestorDeptId (at any depth): the extras list keeps a department and those under it.</summary>
        public bool IsSonOf(int iAncestorDeptId, int iDeptId)
        {
            int iParent;
            for (int i = 0; i < 100 && _lstParents.TryGetValue(iDeptId, out iParent) && iParent > 0; i++)
            {
                if (iParent == iAncestorDeptId)
                    return true;
                iDeptId = iParent;
            }
            return false;
        }
    }
}
