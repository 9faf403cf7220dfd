using EZCommon;
using EZdb;

namespace EZResMgr
{
    /// <summary>Fills the parts of a reservation from the database.</summary>
    public static class CMakeRes
    {
        /// <summary>The details of client iClientId of iItemId into Client; false where there is no such client.</summary>
        public static bool FillClientDetails(BCDBInterface DBInterface, short iItemId, int iClientId, ref CClient Client)
        {
            if (Client == null)
                Client = new CClient(((CDBInterface)DBInterface).mdb);
            return Client.Fill(DBInterface, iItemId, iClientId);
        }
    }
}
