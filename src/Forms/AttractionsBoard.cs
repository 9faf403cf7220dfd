using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using EZBrain;
using EZCommon;
using EZdb;
using EZMisc;
using EZMiscForms;
using MidaLia.MyClasses;

namespace MidaLia
{
    /// <summary>
    /// The attractions board's screen: a day's orders with their persons and their tickets and sessions (CAttravtionsBoard_InMemoryList),
    /// as XmlXsl\AttractionsBoard.xsl shows them in a WebBrowser; the page calls back through window.external (ObjectForScripting).
    /// sHtml keeps the page last made.
    /// </summary>
    [ComVisible(true)]
    public class AttractionsBoard : Form
    {
        private CSettings _Settings;
        private CInfoToken _Token;
        private CMdb _mdb;
        private CAttravtionsBoard_InMemoryList _Board;
        private DateTimePicker dtpDate;
        private WebBrowser webBrowser1;
        public short iDeptId = -1;
        public eAttrBoard_CalcPersonsToOrderBy_t eCalcPersons = eAttrBoard_CalcPersonsToOrderBy_t.Count;
        public string sHtml = "";

        public AttractionsBoard(CSettings a_Settings, CInfoToken a_Token, CMdb a_mdb)
        {
            _Settings = a_Settings;
            _Token = a_Token;
            _mdb = a_mdb;
            Name = "AttractionsBoard";
            webBrowser1 = new WebBrowser();
            webBrowser1.Dock = DockStyle.Fill;
            webBrowser1.ObjectForScripting = this;
            dtpDate = new DateTimePicker();
            dtpDate.Dock = DockStyle.Top;
            dtpDate.Format = DateTimePickerFormat.Short;
            dtpDate.Value = dt.Now().Date;
            Controls.Add(webBrowser1);
            Controls.Add(dtpDate);
            _Board = new CAttravtionsBoard_InMemoryList(_Token, _mdb, dtpDate.Value);
            dtpDate.ValueChanged += delegate { RefreshDisplay(); };
            Load += delegate { RefreshDisplay(); };
            Activated += delegate
            {
                // marked by the main window when the board's data changed (a timing, a replication)
                if (_Token.MyPages.AttractionsBoard.bNeedRefreshDisply)
                {
                    _Token.MyPages.AttractionsBoard.bNeedRefreshDisply = false;
                    RefreshDisplay();
                }
            };
        }

        public DateTime dtDate
        {
            get { return dtpDate.Value.Date; }
            set { dtpDate.Value = value.Date; }
        }

        /// <summary>The day's orders (Order) and their tickets and sessions (Extra), as XML.</summary>
        private string sXml()
        {
            DataTable dtOrders = _Board.dvOneDay(_Token.bHeadOffice, _Token.iItemId, dtDate, iDeptId, "", "", eCalcPersons).ToTable("Order");
            foreach (DataRow dr in dtOrders.Rows)
            {
                if (dr["sFullName"].ToString() == "" && dr["iClientId"] != DBNull.Value)
                {
                    CClientLight Client = new CClientLight(_Token.iParentItemId, new CDBInterface(_mdb));
                    Client.iClientId = Convert.ToInt32(dr["iClientId"]);
                    dr["sFullName"] = Client.sFullName;
                }
            }
            DataSet ds = new DataSet("root");
            ds.Tables.Add(dtOrders);
            DataTable dtExtras = _Board.dvOneDay_ExtrasView(_Token.bHeadOffice, _Token.iItemId, dtDate, iDeptId, new Dictionary<short, short>()).ToTable("Extra");
            foreach (DataRow dr in dtExtras.Rows)
            {
                EZCommon.Cash_Interface.bxItemExtrasPriceList Extra = _Token.Cash.ItemExtrasPriceList.Get(Convert.ToInt16(dr["iItemId"]), Convert.ToInt32(dr["iExtraId"]));
                if (dr["sExtraName"].ToString() == "" && Extra != null)
                    dr["sExtraName"] = Extra.sDesc;
            }
            ds.Tables.Add(dtExtras);
            return ds.GetXml();
        }

        /// <summary>Asks the board for the day again and shows it.</summary>
        public void RefreshDisplay()
        {
            try
            {
                sHtml = XslFactory.Transform(sXml(), XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "AttractionsBoard.xsl"));
                webBrowser1.DocumentText = sHtml;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("AttractionsBoard.RefreshDisplay", ex);
            }
        }

        #region window.external: the page's clicks
        /// <summary>An order's line: its reservation form (Form1's general event).</summary>
        public void ShowOrder(int iItemId, int iOrderId, int iLineType)
        {
            _Token.GeneralEvent.RaiseEvent("btShowReservationForm", iItemId.ToString() + ";" + iOrderId.ToString() + ";" + iLineType.ToString());
        }

        public void ChangeDate(int iDays)
        {
            dtDate = dtDate.AddDays(iDays);
        }
        #endregion
    }
}
