/*
 * Keeps the CMdb and CSettings objects given to the constructor in private fields, unchecked for
 * null.
 */
using EZdb;

namespace MidaLia
{
    internal partial class CMaintenance
    {
        private CMdb _mdb;
        private CSettings _Settings;

        public CMaintenance( CMdb a_mdb, CSettings a_Settings )
        {
            _mdb = a_mdb;
            _Settings = a_Settings;
        }
    }
}
