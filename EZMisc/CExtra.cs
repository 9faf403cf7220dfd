using EZCommon;

namespace EZMisc
{
    /// <summary>An extra that a property sells (a line of ItemExtrasPriceList), read through a database interface.</summary>
    public class CExtra : BCExtra
    {
        private BCDBInterface _DB;
        public decimal cPrice;

        public CExtra(BCDBInterface a_DB)
        {
            _DB = a_DB;
        }
    }
}
