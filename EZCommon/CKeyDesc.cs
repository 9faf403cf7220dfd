namespace EZCommon
{
    /// <summary>A key and its description (e.g. a branch of a property).</summary>
    public class CKeyDesc
    {
        public int iKey;
        public string sDesc = "";

        public CKeyDesc()
        {
        }

        public CKeyDesc(int a_iKey, string a_sDesc)
        {
            iKey = a_iKey;
            sDesc = a_sDesc;
        }
    }
}
