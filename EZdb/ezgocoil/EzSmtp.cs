namespace EZdb.ezgocoil
{
    /// <summary>A mail account of the maker's online service (EZMiscForms.CMailing.EzSmtp): the SMTP server that sends the program's mails through it.</summary>
    public class EzSmtp
    {
        public string SmtpHost = "";
        public string SmtpUser = "";
        public string SmtpPassword = "";
        public string SmtpFrom = "";
        public bool SmtpTrustedUser;
        public bool EnableSsl;
    }
}
