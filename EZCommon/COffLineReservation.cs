using EZdb;
using EZMisc;

namespace EZCommon
{
    /// <summary>An order made on the station while it is off line: made as the online one is, in the station's database (CAgent moves it on to the service later).</summary>
    public class COffLineReservation : COnLineReservation
    {
        public COffLineReservation(short a_iItemId, CInfoToken a_Token, CMdb a_mdb)
            : base(a_iItemId, a_Token, a_mdb)
        {
        }
    }
}
