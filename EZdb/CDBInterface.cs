namespace EZdb
{
    /// <summary>The local database of the station, and the online service where the station is its client (null on a server station).</summary>
    public class CDBInterface : EZCommon.BCDBInterface
    {
        public CMdb mdb;
        public CWebService Service;

        public CDBInterface(CMdb a_mdb)
            : this(a_mdb, null)
        {
        }

        public CDBInterface(CMdb a_mdb, CWebService a_Service)
        {
            mdb = a_mdb;
            Service = a_Service;
        }
    }
}
