using EZCommon;

namespace EZdb
{
    /// <summary>
    /// Where an entity reads and writes: the station's local database, and the online service when one is given
    /// (then a change goes to the service, which the station gets back by replication).
    /// </summary>
    public class CDBInterface : BCDBInterface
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
