using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using EZCommon;
using EZdb;
using EZMisc;
using EZMiscForms;

namespace MidaLia.Forms
{
    /// <summary>
    /// The airport board's screen: the pool activities (CActvAirPortBoard) as XmlXsl\ActvAirPortBoard.xsl shows them in a WebBrowser;
    /// the page calls back through window.external (ObjectForScripting).
    /// </summary>
    [ComVisible(true)]
    public class ActvAirPortBoard : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        private CActvAirPortBoard _Board = new CActvAirPortBoard();
        private WebBrowser webBrowser1;
        public int iWalkInCustomer;
        public int iActvInterval = 15;

        public ActvAirPortBoard(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Name = "ActvAirPortBoard";
            Text = _mdb.Translate("ActvAirPortBoard", _Token.eLang);
            webBrowser1 = new WebBrowser();
            webBrowser1.Dock = DockStyle.Fill;
            webBrowser1.ObjectForScripting = this;
            Controls.Add(webBrowser1);
            _Board.Init(_Token, _mdb, 0);
            Load += delegate { RefreshDisplay(); };
        }

        public void RefreshDisplay()
        {
            try
            {
                webBrowser1.DocumentText = sHtml();
            }
            catch (Exception ex)
            {
                CLogger.LogErr("ActvAirPortBoard.RefreshDisplay", ex);
            }
        }

        /// <summary>The board now, as HTML.</summary>
        public string sHtml()
        {
            _Board.Fill(iWalkInCustomer, DateTime.Now, iActvInterval, true);
            return XslFactory.Transform(_Board.GetXml(eDisplayMode_t.Normal, eActvBoard_List_Mode_t.BOTH), XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "ActvAirPortBoard.xsl"));
        }

        #region window.external: the page's clicks
        /// <summary>A resource is back: it leaves the in-use list and the late ones.</summary>
        public void ReturnResource(int iActivityId, int iResourceId)
        {
            CAP_Activity Activity = _Board.GetActivity(Convert.ToInt16(iActivityId));
            CAP_Resource Resource = Activity == null ? null : Activity.GetResource(iResourceId);
            if (Resource == null)
                return;
            Resource.eManualStatus = EZResMgr.MyClasses.ePoolResourceStatus_t.NOT_ASSIGNED;
            Resource.iAddsLineId = 0;
            Resource.iAddsLineIdIndex = 0;
            if (!_Board.SavePoolStatus())
                CLogger.LogErr("ActvAirPortBoard.ReturnResource " + iActivityId.ToString() + " " + iResourceId.ToString());
            RefreshDisplay();
        }

        public void ClearAll()
        {
            _Board.ClearAll(DateTime.Now, iActvInterval);
            RefreshDisplay();
        }
        #endregion
    }
}
