using EZdb;

namespace EZResMgr
{
    /// <summary>The planned cleanings of the rooms (CleaningsLines).</summary>
    public class CSchedCleaningLines
    {
        private CMdb _mdb;
        public CWebService Service;

        public CSchedCleaningLines(CMdb a_mdb)
        {
            _mdb = a_mdb;
        }
    }
}
