namespace EZResMgr
{
    /// <summary>One SMS message and the phone numbers that it goes to.</summary>
    public class CSmsPackage
    {
        public string[] aList = new string[0];
        public string sSMSMessage = "";
    }
}
