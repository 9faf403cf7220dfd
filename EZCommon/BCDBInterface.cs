namespace EZCommon
{
    /// <summary>Where the maker's entity classes read and write: EZdb.CDBInterface (the local database, and the online service when it is given).</summary>
    public abstract class BCDBInterface
    {
    }
}
