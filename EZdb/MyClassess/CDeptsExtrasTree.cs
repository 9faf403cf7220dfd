/*
 * Builds the parent property's department tree from ExtrasDepartments, places extras on its nodes,
 * and walks them depth first. InitDepts must run first, because it creates the root that Add falls
 * back to. _lstNodes, keyed by department id, is the shared index that Add, GetTreeBranch and
 * ClearExtras use. ClearExtras empties the extras but keeps the departments, so extras can be
 * placed again without rebuilding the tree.
 */
using System;
using System.Collections.Generic;
using System.Data;
using EZMisc;

namespace EZdb.MyClassess
{
    /// <summary>The departments of a property as a tree (root -1), with the extras hung on their departments, walked depth first.</summary>
    public class CDeptsExtrasTree
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        private CDeptsExtrasTree_Node _Root;
        /// <summary>
        /// Every node by department id, with the root under -1; InitDepts rebuilds it.
        /// </summary>
        private Dictionary<int, CDeptsExtrasTree_Node> _lstNodes = new Dictionary<int, CDeptsExtrasTree_Node>();

        public CDeptsExtrasTree(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
        }

        /// <summary>Builds the tree of ExtrasDepartments of the parent property.</summary>
        public void InitDepts()
        {
            _lstNodes.Clear();
            _Root = new CDeptsExtrasTree_Node();
            _Root.iDeptId = -1;
            _lstNodes[-1] = _Root;
            DataSet ds = _mdb.ds("SELECT iDeptId, iParentDeptId FROM ExtrasDepartments WHERE iItemId = " + _Token.iParentItemId.ToString() + " ORDER BY iDeptId");
            if (ds == null)
                return;
            // The first pass creates every node, so the second pass can link a child to a parent
            // that is listed after it.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                CDeptsExtrasTree_Node oNode = new CDeptsExtrasTree_Node();
                oNode.iDeptId = Convert.ToInt32(dr["iDeptId"]);
                _lstNodes[oNode.iDeptId] = oNode;
            }
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                CDeptsExtrasTree_Node oNode = _lstNodes[Convert.ToInt32(dr["iDeptId"])];
                // A null parent becomes 0. A parent that isn't a department here, or a department
                // that names itself, hangs under the root.
                int iParent = dr["iParentDeptId"] == DBNull.Value ? 0 : Convert.ToInt32(dr["iParentDeptId"]);
                oNode.Parent = _lstNodes.ContainsKey(iParent) && iParent != oNode.iDeptId ? _lstNodes[iParent] : _Root;
                oNode.Parent.lstSons.Add(oNode);
            }
        }

        public void ClearExtras()
        {
            foreach (CDeptsExtrasTree_Node oNode in _lstNodes.Values)
                oNode.lstExtras.Clear();
        }

        /// <summary>Hangs the extra on its sub-department, else on its department, else on the root.</summary>
        public void Add(CExtra oExtra)
        {
            CDeptsExtrasTree_Node oNode;
            // iSubDeptId 0 always falls to the department. For example, sub 0 and dept 5 with a
            // node 5 goes to node 5, while dept 9 with no node goes to the root.
            if (!_lstNodes.TryGetValue(oExtra.iSubDeptId, out oNode) || oExtra.iSubDeptId == 0)
                if (!_lstNodes.TryGetValue(oExtra.iDeptId, out oNode))
                    oNode = _Root;
            oNode.lstExtras.Add(oExtra);
        }

        public CDeptsExtrasTree_Node GetTreeBranch(int iDeptId)
        {
            CDeptsExtrasTree_Node oNode;
            return _lstNodes.TryGetValue(iDeptId, out oNode) ? oNode : null;
        }

        /// <summary>True where an extra hangs anywhere under the node.</summary>
        public bool HasItemsOnBranch(CDeptsExtrasTree_Node oNode)
        {
            // Only descendants count; the node's own extras don't.
            foreach (CDeptsExtrasTree_Node oSon in oNode.lstSons)
                if (oSon.lstExtras.Count > 0 || HasItemsOnBranch(oSon))
                    return true;
            return false;
        }

        /// <summary>The node after oNode in a depth-first walk; null after the last.</summary>
        public CDeptsExtrasTree_Node Walk_Through_Tree_GetNextNode(CDeptsExtrasTree_Node oNode)
        {
            if (oNode.lstSons.Count > 0)
                return oNode.lstSons[0];
            // With no sons, climb until an ancestor has a next sibling. With root→A(A1),B, A1
            // gives B, and B gives null once the root, whose Parent is null, is reached.
            while (oNode.Parent != null)
            {
                int i = oNode.Parent.lstSons.IndexOf(oNode);
                if (i + 1 < oNode.Parent.lstSons.Count)
                    return oNode.Parent.lstSons[i + 1];
                oNode = oNode.Parent;
            }
            return null;
        }
    }
}
