using System.Collections.Generic;
using EZdb;

namespace EZCommon
{
    /// <summary>An order (reservation) with its lines (lstSubItems) and extras, as the program makes it.</summary>
    public abstract class CReservation
    {
        public int iOrderId;
        public string sRemark = "";
        public List<CSubItem> lstSubItems = new List<CSubItem>();
        /// <summary>The extras of the whole order (those of a line are in its lstAdds).</summary>
        public List<CAdd> lstAdds = new List<CAdd>();

        /// <summary>Makes the order for client iClientId; answers its number (0 where it failed).</summary>
        public abstract wsInsUpdRes_response MakeReservation(int iClientId, string a_sRemark, bool bSilent, bool bMonthlyPayCoordination);
    }
}
