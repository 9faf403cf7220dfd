using System;
using System.Windows.Forms;
using EZCommon;
using EZMisc;
using MidaLia;

namespace EZResMgr
{
    /// <summary>The report sent by mail to the screen's addresses, through the program's mail sender (CMailing: compiled with the main window).</summary>
    public partial class frmSimpleHtml
    {
        /// <summary>Where the report has an address (sEmailAdd), the button that sends it there.</summary>
        partial void AddSendMail()
        {
            if (sEmailAdd == null || sEmailAdd.Length == 0 || Controls.Find("btSendMail", false).Length > 0)
                return;
            Button btSendMail = new Button();
            btSendMail.Name = "btSendMail";
            btSendMail.Text = _Token.Dictionary.Translate("SendMail");
            btSendMail.Dock = DockStyle.Top;
            btSendMail.Click += delegate { SendMail(); };
            Controls.Add(btSendMail);
        }

        /// <summary>Mails the report (sHtml) to sEmailAdd with a copy to sCC; the main window logs the copy's addresses (LogMailSend: CMailing
        /// logs sEmailAdd itself) and tells the user how it went (SendMailRetVal).</summary>
        public void SendMail()
        {
            eSendMailStatus_t eStatus = eSendMailStatus_t.Faild;
            try
            {
                eStatus = new CMailing(new CSettings { Token = _Token, mdb = _mdb }).SendMail(sEmailAdd, _Token.eLang, sTitle, sHtml, "", "", eMailType_t.FreeText, sCC);
            }
            catch (Exception ex)
            {
                CLogger.LogErr("frmSimpleHtml.SendMail", ex);
            }
            _Token.GeneralEvent.RaiseEvent("LogMailSend", ";" + sCC.Replace(";", "~") + ";" + (int)eMailType_t.FreeText + ";" + _Token.iItemId + ";0;" + (int)eStatus + ";" + true);
            _Token.GeneralEvent.RaiseEvent("SendMailRetVal", ((int)eStatus).ToString());
        }
    }
}
