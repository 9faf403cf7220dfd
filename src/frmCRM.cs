/*
 * Builds the CRM window in code. A top panel holds a search box and buttons to find clients and to
 * send or cancel greeting mails and SMS. Below it, a split container shows the clients browser on
 * the left and the greetings browser on the right. Both browsers load the same small page and use
 * this form as their scripting object, so their pages call Greetings_Click, ClientList_Click and
 * ddl_Change, and the class must be COM-visible for that. CClientList and CGreetings build the
 * HTML, and the form routes clicks and search text to them. Greetings load when their page
 * finishes loading and again on each activation unless bFalseAlarm is set.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EZCommon;
using EZdb;
using EZMisc;

namespace MidaLia
{
    /// <summary>
    /// The CRM screen: the clients list (CClientList), searched by part of a name, phone, ID or e-mail, and the greetings panel
    /// (CGreetings) with the clients of each greeting, whose mails and SMS it sends. Its pages call back through window.external.
    /// </summary>
    [ComVisible(true)]
    public class frmCRM : Form
    {
        private CSettings _Settings;
        private CMdb _mdb;
        private CGreetings _Greetings;
        private CClientList _ClientList;

        /// <summary>Set by the main window while it activates the screen itself, so that the activation doesn't reload it.</summary>
        public bool bFalseAlarm;

        private SplitContainer splitContainer1 = new SplitContainer();
        private WebBrowser webClients = new WebBrowser();
        private WebBrowser webGreetings = new WebBrowser();
        private TextBox txtFind = new TextBox();
        private Button btFind = new Button();
        private Button btSendMails = new Button();
        private Button btSendSMS = new Button();
        private Button btCancelMails = new Button();
        private Panel pnlTop = new Panel();

        /// <summary>
        /// The page both browsers start with: an empty Content div and a script whose AddOption
        /// appends an option to the select element with the given id. That element has to exist in
        /// the page before AddOption is called.
        /// </summary>
        private const string sPage = "<html><body><div id=\"Content\"></div><script type=\"text/javascript\">" +
            "function AddOption(sId, sText, sValue) { var o = document.createElement('option'); o.text = sText; o.value = sValue; document.getElementById(sId).options.add(o); }" +
            "</script></body></html>";

        public frmCRM(CSettings a_Settings)
        {
            _Settings = a_Settings;
            _mdb = _Settings.mdb;
            Name = "frmCRM";
            // Every caption goes through mdb.Translate in the signed-in token's language.
            Text = _mdb.Translate("CRM", _Settings.Token.eLang);
            ClientSize = new Size(900, 600);

            txtFind.SetBounds(5, 5, 200, 24);
            btFind.SetBounds(210, 4, 90, 26);
            btFind.Text = _mdb.Translate("Find", _Settings.Token.eLang);
            // Clicking Find and pressing Enter in the box run the same search on the text as
            // typed.
            btFind.Click += delegate { FindClients(txtFind.Text); };
            txtFind.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) FindClients(txtFind.Text); };
            btSendMails.SetBounds(320, 4, 120, 26);
            btSendMails.Text = _mdb.Translate("SendMails", _Settings.Token.eLang);
            btSendMails.Click += delegate { SendMails(); };
            btSendSMS.SetBounds(445, 4, 120, 26);
            btSendSMS.Text = _mdb.Translate("SendSMS", _Settings.Token.eLang);
            btSendSMS.Click += delegate { SendSMS(); };
            btCancelMails.SetBounds(570, 4, 120, 26);
            btCancelMails.Text = _mdb.Translate("Cancel", _Settings.Token.eLang);
            // These handlers read the _Greetings field at click time, so after RefreshLists(true)
            // swaps in a new CGreetings they reach the new instance.
            btCancelMails.Click += delegate { _Greetings.CancelSendMails(); };
            pnlTop.Dock = DockStyle.Top;
            pnlTop.Height = 34;
            pnlTop.Controls.AddRange(new Control[] { txtFind, btFind, btSendMails, btSendSMS, btCancelMails });

            splitContainer1.Dock = DockStyle.Fill;
            webClients.Dock = DockStyle.Fill;
            webGreetings.Dock = DockStyle.Fill;
            // With ObjectForScripting set, window.external in both pages is this form, which is
            // why its public methods are callable from the script.
            webClients.ObjectForScripting = this;
            webGreetings.ObjectForScripting = this;
            splitContainer1.Panel1.Controls.Add(webClients);
            splitContainer1.Panel2.Controls.Add(webGreetings);
            Controls.Add(splitContainer1);
            // The top panel is added after the fill-docked split container. WinForms docks the
            // last control in the collection first, so the panel takes its 34 pixels at the top
            // and the split fills what remains.
            Controls.Add(pnlTop);

            // DocumentText loads asynchronously, and Document is not ready until
            // DocumentCompleted. That is why the greetings load from that event, and why
            // ShowCustomers and ddl_Change check Document for null.
            webClients.DocumentText = sPage;
            webGreetings.DocumentText = sPage;
            _ClientList = new CClientList(webClients, _Settings);
            _Greetings = new CGreetings(webGreetings, _mdb, _Settings);
            // Every completed load of the greetings page reloads the greetings without a reset.
            webGreetings.DocumentCompleted += delegate { RefreshLists(false); };
            // Each time the window is activated the greetings load again, except while bFalseAlarm
            // is true.
            Activated += delegate { if (!bFalseAlarm) RefreshLists(false); };
        }

        /// <summary>Shows the greetings panel again: built anew where bReset.</summary>
        public void RefreshLists(bool bReset)
        {
            // With bReset, a new CGreetings replaces the current one (as after ddl_Change picks
            // another property), and Load then gets the same flag.
            if (bReset)
                _Greetings = new CGreetings(webGreetings, _mdb, _Settings);
            _Greetings.Load(bReset);
        }

        /// <summary>The clients of that greeting have changed (a mail was sent): they are read again.</summary>
        public void RefreshGreetings(eMailType_t eMailType)
        {
            // Each mail type maps to the rebuild method of its greeting, whose HTML replaces the
            // clients shown. A type not listed here changes nothing.
            switch (eMailType)
            {
                case eMailType_t.Welcome: ShowCustomers(_Greetings.ReWelcomeHtml()); break;
                case eMailType_t.ByeBye: ShowCustomers(_Greetings.ReByebyeHtml()); break;
                case eMailType_t.Birthday: ShowCustomers(_Greetings.ReBdayHtml()); break;
                case eMailType_t.Anniversary: ShowCustomers(_Greetings.ReAnniHtml()); break;
                case eMailType_t.Spa: ShowCustomers(_Greetings.ReSpaHtml()); break;
                case eMailType_t.RoshHashana: ShowCustomers(_Greetings.ReRoshHtml()); break;
                case eMailType_t.Passover: ShowCustomers(_Greetings.RePassHtml()); break;
                case eMailType_t.FreeText: ShowCustomers(_Greetings.ReFTextHtml()); break;
            }
        }

        /// <summary>The clients whose name, phone, ID or e-mail holds sLikeExpr.</summary>
        public string FindClients(string sLikeExpr)
        {
            // An error is logged and the method returns an empty string, so the page calling it
            // gets no HTML instead of an exception.
            try
            {
                return _ClientList.Load(sLikeExpr);
            }
            catch (Exception ex)
            {
                CLogger.LogErr("frmCRM.FindClients", ex);
            }
            return "";
        }

        /// <summary>Queues today's greeting mails; the scheduler sends them one by one (CMailing.SendOneMail).</summary>
        public void SendMails()
        {
            _Greetings.SendMails();
        }

        /// <summary>Sends today's greeting SMS; how many were sent (-1: no call back number, -2: not enough SMS credit).</summary>
        public int SendSMS()
        {
            // Always sends the All_But_Activity kind with false as the second argument. The count
            // or negative code comes straight from CGreetings.SendSMS.
            return _Greetings.SendSMS(CLocalMdb.eSendSmsEMailType_t.All_But_Activity, false);
        }

        private void ShowCustomers(string sHtml)
        {
            try
            {
                // Nothing changes if the rebuild gave null, the page has not finished loading, or
                // the page has no divCustomers element.
                if (sHtml != null && webGreetings.Document != null)
                {
                    HtmlElement elm = webGreetings.Document.GetElementById("divCustomers");
                    if (elm != null)
                        elm.InnerHtml = sHtml;
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("frmCRM.ShowCustomers", ex);
            }
        }

        #region window.external
        /// <summary>A greeting's button: shows its clients.</summary>
        public void Greetings_Click(string sId)
        {
            // The ids come from the greetings page and are compared exactly, case included ("SPA",
            // "RoshHashna"). An id that matches none does nothing.
            switch (sId)
            {
                case "Welcome": ShowCustomers(_Greetings.ReWelcomeHtml()); break;
                case "ByeBye": ShowCustomers(_Greetings.ReByebyeHtml()); break;
                case "Birthday": ShowCustomers(_Greetings.ReBdayHtml()); break;
                case "SPA": ShowCustomers(_Greetings.ReSpaHtml()); break;
                case "Anniversary": ShowCustomers(_Greetings.ReAnniHtml()); break;
                case "RoshHashna": ShowCustomers(_Greetings.ReRoshHtml()); break;
                case "Passover": ShowCustomers(_Greetings.RePassHtml()); break;
                case "FreeText": ShowCustomers(_Greetings.ReFTextHtml()); break;
            }
        }

        /// <summary>A client of the list ("iItemId;iClientId"): marked, and its card opened.</summary>
        public void ClientList_Click(string sId)
        {
            // sId is "item;client": "3;1502" gives item 3 and client 1502. Null, fewer than two
            // parts, or a part that does not parse returns at once. Parts after the second are
            // ignored.
            string[] a = (sId ?? "").Split(';');
            short iItemId;
            int iClientId;
            if (a.Length < 2 || !short.TryParse(a[0], out iItemId) || !int.TryParse(a[1], out iClientId))
                return;
            try
            {
                // The client clicked before is passed along with the new one. The previous ids are
                // updated only after MarkClient succeeds, so if it throws, the old pair is kept.
                _ClientList.MarkClient(iItemId, iClientId, _iPrevClientId, _iPrevItemId);
                _iPrevItemId = iItemId;
                _iPrevClientId = iClientId;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("frmCRM.ClientList_Click", ex);
            }
        }
        /// <summary>
        /// The client marked last. Both ids are 0 until the first click.
        /// </summary>
        private short _iPrevItemId;
        private int _iPrevClientId;

        /// <summary>The head office's list of properties: the greetings of the chosen one.</summary>
        public void ddl_Change(string sId)
        {
            // Only the ddlItems list is handled, and nothing happens before the page has loaded.
            if (sId != "ddlItems" || webGreetings.Document == null)
                return;
            short iItemId;
            // The list's value is read from the page. A value that is not a short number changes
            // nothing.
            if (short.TryParse(webGreetings.Document.GetElementById(sId).GetAttribute("value"), out iItemId))
            {
                // The chosen property is saved as the iDefaultItemId param before the greetings
                // are rebuilt with a reset.
                _mdb.SetParam("iDefaultItemId", iItemId);
                RefreshLists(true);
            }
        }
        #endregion
    }
}
