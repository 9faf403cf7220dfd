using System;
using System.Collections.Generic;
using System.Data;
using EZdb;
using EZMisc;

namespace EZCommon
{
    /// <summary>The tree of the extras' departments of a property (ExtrasDepartments.iParentDeptId; -1 at the top).</summary>
    public class CDeptsRelations
    {
        private Dictionary<short, short> _lstParents = new Dictionary<short, short>();
        private Dictionary<short, string> _lstNames = new Dictionary<short, string>();

        public CDeptsRelations(CDBInterface DBInterface, short iParentItemId, eLang_t eLang)
        {
            try
            {
                DataSet ds = DBInterface.mdb.ds("SELECT D.iDeptId, isnull(D.iParentDeptId, -1) AS iParentDeptId, isnull(L.sDesc, D.sDesc) AS sDesc FROM ExtrasDepartments D " +
                    "LEFT JOIN ExtrasDepartmentsLang L ON L.iItemId = D.iItemId AND L.iDeptId = D.iDeptId AND L.iLang = " + ((int)eLang).ToString() + " " +
                    "WHERE D.iItemId = " + iParentItemId.ToString());
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    short iDeptId = Convert.ToInt16(dr["iDeptId"]);
                    _lstParents[iDeptId] = Convert.ToInt16(dr["iParentDeptId"]);
                    _lstNames[iDeptId] = dr["sDesc"].ToString();
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CDeptsRelations", ex);
            }
        }

        /// <summary>True where iDeptId stands under iParentDeptId, at any depth.</summary>
        public bool IsSonOf(short iParentDeptId, short iDeptId)
        {
            short iParent;
            for (int iDepth = 0; iDepth < 100 && _lstParents.TryGetValue(iDeptId, out iParent) && iParent >= 0; iDepth++)
            {
                if (iParent == iParentDeptId) return true;
                iDeptId = iParent;
            }
            return false;
        }

        public string GetDeptName(short iDeptId)
        {
            string sName;
            return _lstNames.TryGetValue(iDeptId, out sName) ? sName : "";
        }
    }
}
