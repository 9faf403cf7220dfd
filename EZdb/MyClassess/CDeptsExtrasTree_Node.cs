using System.Collections.Generic;
using EZMisc;

namespace EZdb.MyClassess
{
    /// <summary>A department in CDeptsExtrasTree: its extras and its sub-departments.</summary>
    public class CDeptsExtrasTree_Node
    {
        public int iDeptId;
        public CDeptsExtrasTree_Node Parent;
        public List<CDeptsExtrasTree_Node> lstSons = new List<CDeptsExtrasTree_Node>();
        public List<CExtra> lstExtras = new List<CExtra>();
    }
}
