namespace EZBrain
{
    /// <summary>Where CStat2 reads its lines from; here always the local database.</summary>
    public enum eFillSource_t
    {
        eDB = 0,
        Server = 1,
        eFillSource_Web = 2,
        Repositories = 3,
        ZeroProperties = 4
    }
}
