namespace EZCommon
{
    /// <summary>A client's key: the property (item) that holds the client, and its number there.</summary>
    public class BCClient
    {
        public short iItemId;
        public int iClientId;
    }
}
