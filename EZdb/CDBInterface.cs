namespace EZdb
{
    /// <summary>The local database of the station that a part of the program reads and writes.</summary>
    public class CDBInterface : EZCommon.BCDBInterface
    {
        public CMdb mdb;

        public CDBInterface(CMdb a_mdb)
        {
            mdb = a_mdb;
        }
    }
}
