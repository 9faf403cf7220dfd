namespace EZResMgr
{
    /// <summary>A value and how many times it was met.</summary>
    public class TValueAndCount
    {
        public int iValue;
        public int iCount;
    }
}
