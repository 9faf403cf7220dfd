namespace MidaLia
{
    /// <summary>What CLocalMdb.iCheckSendMailSms answers for a kind of greeting: 1, plus 1 where its mail is on, plus 10 where its SMS is on.</summary>
    public enum eCheckSendEmailSMS_t
    {
        Off = 0,
        MailOnly = 2,
        OK = 11,
        Test = 12
    }
}
