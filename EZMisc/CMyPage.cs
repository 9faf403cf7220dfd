namespace EZMisc
{
    /// <summary>A page of the main window (CInfoToken.MyPages): set bNeedRefreshDisply where a change must show on it the next time it is shown.</summary>
    public class CMyPage
    {
        public bool bNeedRefreshDisply;
    }
}
