using System.Collections.Generic;

namespace EZCommon
{
    /// <summary>
    /// A property's branches (table ItemBranches) as the main window's list offers them: the key 0 ("all branches") first,
    /// then each branch; iItemBranches_Index is the one chosen, iItemBranchId its key (0: all).
    /// </summary>
    public class CItemBranchs
    {
        public SortedDictionary<int, CKeyDesc> _lstItemBranches = new SortedDictionary<int, CKeyDesc>();
        public int iItemBranches_Index;

        public int iCount
        {
            get { return _lstItemBranches.Count; }
        }

        public short iItemBranchId
        {
            get
            {
                int i = 0;
                foreach (KeyValuePair<int, CKeyDesc> pair in _lstItemBranches)
                {
                    if (i++ == iItemBranches_Index) return (short)pair.Key;
                }
                return 0;
            }
        }

        public void Add(int iItemBranchId, string sName)
        {
            if (_lstItemBranches.Count == 0 && iItemBranchId != 0) _lstItemBranches[0] = new CKeyDesc(0, "");
            _lstItemBranches[iItemBranchId] = new CKeyDesc(iItemBranchId, sName);
        }
    }
}
