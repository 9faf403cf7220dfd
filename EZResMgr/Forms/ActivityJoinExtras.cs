using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>The screen of the extras joined to the activities; the caller opens it and reads nothing back.</summary>
    public class ActivityJoinExtras : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;

        public ActivityJoinExtras(CInfoToken a_Token, CMdb a_mdb, int iActivityId, int iExtraId)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Text = _Token.Dictionary.Translate("frmActivityJoinExtras");
        }
    }
}
