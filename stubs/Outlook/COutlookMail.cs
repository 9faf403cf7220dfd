// Stand-in for EZMiscForms.COutlookMail, which hands a mail to Microsoft Outlook on the user's desktop (its COM
// automation). There is no Outlook here: it sends nothing and answers false, so the caller counts the mail as not
// sent; a property that wants its mails sent leaves SendMailViaOutlook off and sends them through its SMTP server.
using EZMisc;

namespace EZMiscForms
{
    public class COutlookMail
    {
        /// <summary>Hands the mail to Outlook; false here (no Outlook to hand it to).</summary>
        public bool SendViaOutlook(string sFrom, string sCC, string sTo, string sSubject, string sBody, string sAttachPics, string sAttachFiles)
        {
            CLogger.LogErr("SendViaOutlook: no Outlook here, the mail to " + sTo + " is not sent");
            return false;
        }
    }
}
