namespace EZCommon
{
    /// <summary>A table of the cache: where bTrustCash, the rows once read are kept and answered again; else each call reads the database.</summary>
    public abstract class BCCash_Table
    {
        public bool bTrustCash;

        /// <summary>Forgets the rows kept of the property iItemId.</summary>
        public abstract void Clear(short iItemId);
    }
}
