namespace EZCommon
{
    /// <summary>The answer of an action: whether it was done, and else the number of its message (CMdb.Msg).</summary>
    public class GeneralResponse
    {
        public bool bStatus;
        public int iErr;

        public GeneralResponse()
        {
        }

        public GeneralResponse(bool a_bStatus, int a_iErr)
        {
            bStatus = a_bStatus;
            iErr = a_iErr;
        }
    }
}
