/*
 * Holds one booking line with its ids, client contact, estimated start and counts of lines sharing
 * its resource; the late-to-return subclass adds the resource id and description.
 */
using System;
using System.Linq;

using EZCommon;
using EZBrain;

namespace MidaLia
{
    public class CAP_LineNode
    {
        public int iActvLineId;
        public int iOrderId;
        public int iAddsLineId;
        public int iClientId;

        //Support indexation of lines:
        public int iIndex;
        public int iAddsQty;

        public short iItemId;
        public short iExtraId;

        /// <summary>
        /// True only when the count for this activity exceeds one: a count of 2 gives true, while 1
        /// or 0 gives false.
        /// </summary>
        public bool bHasMoreLinesToThisRes
        {
            get { return iNodesCountOnSameRes_OnthisActv > 1; }
        }
        
        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        public string sClientName = "";
        public string sClientTel1 = "";

        public DateTime dtEstimateStart;
        public int iActivityDefaultDuration;

        public int iNodesCountOnSameRes_OnthisActv;
        public int iNodesCountOnSameRes_OnOtherActv;
        
    }

    /// <summary>
    /// Inherited from CAP_LineNode
    /// </summary>
    public class CAP_LineNode_LateToReturn : CAP_LineNode
    {
        public int iResourceId;
        public string sResourceDesc = "";        
    }


  }
