/*
 * Data carriers: a Guest holds one client's contact details and show flags, and a GuestList groups
 * guests with a language and a head-office flag.
 */
namespace MidaLia
{
    using System.Collections.Generic;

    public class Guest
    {
        public string sEmailAdd { get; set; }
        public string sFullName { get; set; }
        public int bShowMail { get; set; }
        public int iLang { get; set; }
        public int iClientId { get; set; }
        public short iItemId { get; set; }
        public int bShowSMS { get; set; }
        public string sTel { get; set; }
    }

    public class GuestList
    {
        public List<Guest> Guests { get; set; }
        public short iLang { get; set; }
        public bool bHeadOffice { get; set; }
    }
}
