using System;
using System.Collections.Generic;

namespace EZCommon
{
    /// <summary>The reservation lines (Reservations.iLineId) that an action takes, e.g. those billed at check-out.</summary>
    public class CLstReservationLines
    {
        public List<int> lst = new List<int>();

        public int Count
        {
            get { return lst.Count; }
        }

        /// <summary>Fills the list from line ids split by ',' or ';'.</summary>
        public void FromString(string sLines)
        {
            lst.Clear();
            foreach (string s in (sLines ?? "").Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int iLineId;
                if (int.TryParse(s.Trim(), out iLineId) && iLineId > 0)
                    lst.Add(iLineId);
            }
        }
    }
}
