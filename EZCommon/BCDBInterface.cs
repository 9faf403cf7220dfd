namespace EZCommon
{
    /// <summary>Where a part of the program reads and writes its data: EZdb.CDBInterface (the local database, and the online service on a client station).</summary>
    public abstract class BCDBInterface
    {
    }
}
