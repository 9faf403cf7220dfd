using System;
using System.Collections.Generic;

namespace EZBrain
{
    /// <summary>A day of the dining room report and its rooms.</summary>
    public class CDinningRoomRpt_DateNode
    {
        public DateTime dtDate;
        public List<CDinningRoomRpt2_Line> lstValues = new List<CDinningRoomRpt2_Line>();
    }
}
