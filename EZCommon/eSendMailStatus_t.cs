namespace EZCommon
{
    /// <summary>What became of a mail that the program sent (MailsLog.iStatus); the other names are those that parts of the program give to the same values.</summary>
    public enum eSendMailStatus_t
    {
        SENT = 0, Success = 0, eSendMailStatus_Success = 0,
        Faild = 1, eSendMailStatus_Fail_RetryLater = 1,
        FaildNoEmail = 2,
        eSendMailStatus_DateLimit = 3
    }
}
