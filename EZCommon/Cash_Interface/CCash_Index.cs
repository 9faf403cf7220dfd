using System.Collections.Generic;

namespace EZCommon.Cash_Interface
{
    /// <summary>The rows of the cache that share a key (e.g. the activities of an extra line).</summary>
    public class CCash_Index<T>
    {
        public List<T> LinePoiters = new List<T>();
    }
}
