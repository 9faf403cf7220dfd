/*
 * Holds one activity's resources and lines, and converts the resources' pool settings to and from
 * text. PoolToString joins each resource's pool string with "~". SetPoolStatus splits a "~" string
 * into entries of ";"-separated fields and applies each entry, through GetResource, to the
 * resource with that id. The counting properties and SortLstResources read lstResources directly,
 * so it must be assigned before they are used.
 */
using System;
using System.Collections.Generic;
using EZResMgr;


namespace MidaLia
{
    public class CAP_Activity
    {
        public int iId;
        public string sDesc;
        public List<CAP_Resource> lstResources;
        public List<CAP_LineNode> lstNonSchedualed;
        public List<TValueAndCount> lstOrdersIds = new List<TValueAndCount>();
        public DateTime dtNextEstimateStart = new DateTime();
        public List<CAP_LineNode_LateToReturn> lstLateToReturn = new List<CAP_LineNode_LateToReturn>();

        /// <summary>
        /// Orders the resources in place by ascending iSort. List.Sort is not stable, so resources
        /// with equal iSort may change places.
        /// </summary>
        public void SortLstResources()
        {
            lstResources.Sort(delegate (CAP_Resource x, CAP_Resource y)
            {
                return x.iSort.CompareTo(y.iSort);
            });
        }

        /// <summary>
        /// Returns the first resource whose iId matches, or null when none does. Any exception,
        /// such as lstResources being null, is swallowed and also gives null.
        /// </summary>
        public CAP_Resource GetResource(int iResourceId)
        {
            CAP_Resource R = null;
            try
            { 
                R = lstResources.Find(x => x.iId == iResourceId);
            }
            catch { }
            return R;
        }

        public int iCountResources
        {
            get
            {
                return lstResources.Count;
            }
        }

        /// <summary>
        /// Counts resources whose eStatus is ocupied. Unlike GetResource, this throws if
        /// lstResources is null.
        /// </summary>
        public int iCountResourcesInUse
        {
            get
            {
                int i = 0;
                for (int j = 0; j < lstResources.Count; j++)
                {
                    if (lstResources[j].eStatus == EZResMgr.MyClasses.ePoolResourceStatus_t.ocupied)
                        i++;
                }

                return i;
            }
        }

        public int iCountResourcesNotInPool
        {
            get
            {
                int i = 0;
                for (int j = 0; j < lstResources.Count; j++)
                {
                    if (!lstResources[j].bPool)
                        i++;
                }

                return i;
            }
        }

        public string PoolToString()
        {
            string s = "";
            // A null or empty list gives an empty string, and "~" goes only between entries, so a
            // single resource has no separator.
            for (int i = 0; lstResources != null && i < lstResources.Count; i++)
            {
                CAP_Resource res = lstResources[i];
                if (i > 0)
                    s += "~";
                s += res.ToPoolString();
            }

            return s;
        }

        /// <summary>
        /// Each entry is read as id;pool;sort;status;addsLineId;index. Only the id and pool fields
        /// are required.
        /// </summary>
        public void SetPoolStatus(string sResourcesPool)
        {
            string[] aRes = sResourcesPool.Split(Convert.ToChar("~"));
            // These are declared outside the loop, so an entry whose later fields are missing or
            // unparsable reuses the previous entry's values. For "3;1;2~4;0", resource 4 also gets
            // sort 2.
            int iSort = 0;
            int iAddsLineId = 0;
            int iAddsLineId_Index = 0;
            EZResMgr.MyClasses.ePoolResourceStatus_t ePoolResourceStatus = EZResMgr.MyClasses.ePoolResourceStatus_t.free;

            for (int i = 0; i < aRes.Length; i++)
            {
                string[] a = aRes[i].Split(Convert.ToChar(";"));
                short iResourceId = 0;
                bool bPool;


                try
                {
                    // A missing or non-numeric id, or a missing pool field, throws here, and the
                    // outer catch skips the whole entry.
                    iResourceId = Convert.ToInt16(a[0]);
                    // Only the exact text "1" puts the resource in the pool; any other value gives
                    // false.
                    bPool = a[1] == "1" ? true : false;
                    try
                    {
                        iSort = Convert.ToInt32(a[2]);
                    }
                    catch { }
                    try
                    {
                        ePoolResourceStatus = (EZResMgr.MyClasses.ePoolResourceStatus_t)Convert.ToInt32(a[3]);
                    }
                    catch { }
                    try
                    {
                        // If addsLineId parses but index does not, the new id is kept with the
                        // previous entry's index.
                        iAddsLineId = Convert.ToInt32(a[4]);
                        iAddsLineId_Index = Convert.ToInt32(a[5]);
                    }
                    catch { }

                    // Entries whose id matches no resource are ignored without error.
                    CAP_Resource R = GetResource(iResourceId);
                    if (R != null)
                    {
                        R.bPool = bPool;
                        R.iSort = iSort;
                        R.eManualStatus = ePoolResourceStatus;
                        R.iAddsLineId = iAddsLineId;
                        R.iAddsLineIdIndex = iAddsLineId_Index;
                    }
                }
                catch { }
            }
        }
    }
}
