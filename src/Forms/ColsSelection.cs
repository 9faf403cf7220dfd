/*
 * Lets the user tick which of a report's known columns to show and stores the choice under the
 * report's ParamsLong key. The list shown comes from GetDefaultCols; the saved string only decides
 * which of those columns start ticked, and OK writes back the ticked ones in the same order. Each
 * list item is added in _lstAll's order, so item index i and _lstAll[i] stay paired.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EZdb;
using EZMisc;
using MidaLia.MyClasses;

namespace MidaLia.Forms
{
    /// <summary>
    /// Picks the columns of a report whose columns the user chooses (sParam: its ParamsLong key, e.g. "RptOrders_Edt").
    /// The report's columns are checked where ParamsLong holds them, else its default ones; OK keeps the checked ones there.
    /// </summary>
    public class ColsSelection : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        private string _sParam;
        private CheckedListBox lstCols;
        private Button btOK;
        private List<CRptCol> _lstAll = new List<CRptCol>();

        public ColsSelection(CInfoToken a_Token, CMdb a_mdb, string sParam)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            _sParam = sParam;
            InitializeComponent();
            // _lstAll fixes both the columns offered and their order; a saved column not in it is
            // not shown and is dropped at the next OK.
            _lstAll.AddRange(GetDefaultCols(sParam).lstColls.Values);
            CRptCols oSaved = new CRptCols();
            string sSaved = _mdb.GetParamLong(_Token.iItemId, sParam);
            // With nothing saved, every column starts ticked; otherwise only those whose sCol is
            // in the saved set.
            if (sSaved.Length > 0)
                oSaved.FromString(sSaved);
            foreach (CRptCol oCol in _lstAll)
                lstCols.Items.Add(_mdb.Translate(oCol.sDisplayName, _Token.eLang), sSaved.Length == 0 || oSaved.lstColls.ContainsKey(oCol.sCol));
        }

        private void InitializeComponent()
        {
            lstCols = new CheckedListBox();
            btOK = new Button();
            SuspendLayout();
            lstCols.Dock = DockStyle.Fill;
            lstCols.CheckOnClick = true;
            btOK.Dock = DockStyle.Bottom;
            btOK.Text = "OK";
            btOK.Click += new EventHandler(btOK_Click);
            Controls.Add(lstCols);
            Controls.Add(btOK);
            ClientSize = new System.Drawing.Size(300, 400);
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            CRptCols oCols = new CRptCols();
            // Walks by index, relying on the list box items having been added in _lstAll's order.
            for (int i = 0; i < _lstAll.Count; i++)
                if (lstCols.GetItemChecked(i))
                    oCols.lstColls.Add(_lstAll[i].sCol, _lstAll[i]);
            // Only the ticked columns are saved, keyed by sCol and in the default order, whatever
            // order they were saved in before.
            _mdb.SetParamLong(_Token.iItemId, _sParam, oCols.ToString());
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>The default columns of report sParam: those that its query and its XML know.</summary>
        public CRptCols GetDefaultCols(string sParam)
        {
            string[] asCols;
            // Each string is parsed by CRptCol.FromString, which sets sCol among other fields; a
            // report key not listed here gives no columns, so the dialog shows an empty list.
            switch (sParam)
            {
                case "DailyRpt_Edt":
                    asCols = new string[] { ";iPeopleOnSite;0;0;People on site", ";iDailyServicies;0;0;Daily services", ";iCheckInToday;0;0;Check-in today", ";iCheckout today;0;0;Check-out today",
                        ";iStay;0;0;On stay", ";iFreeRooms;0;0;Free rooms", ";iNoticesForToday;0;0;Notices", ";iRoomMaintenance;0;0;Room maintenance", ";iRemark;0;0;Remark" };
                    break;
                case "RptOrders_Edt":
                    asCols = new string[] { "O;iOrderId;40;0;Order", "C;sFullName;120;0;Client", "O;dtStart;60;0;Arrival", "O;iNights;30;0;Nights", "O;dtCheckOut;60;0;Departure",
                        "O;iRooms;30;0;Rooms", "O;iPersons;30;0;Persons", "O;cPrice;60;0;Price", "O;iStatus;40;1;Status" };
                    break;
                case "RptRoomingList_Edt":
                    asCols = new string[] { "O;iOrderId;40;0;Order", "C;sFullName;120;0;Client", "R;dtStart;60;0;Arrival", "R;iNights;30;0;Nights", "R;dtCheckOut;60;0;Departure",
                        "R;iSubItemId;80;1;Room type", "R;iRoomId;40;1;Room", "R;iBoardBase;30;1;Board", "R;sRemark;120;0;Remark" };
                    break;
                case "RptExtrasList_Edt":
                    asCols = new string[] { "T;iExtraId;120;1;Extra", "T;iDeptId;80;1;Department", "T;iQty;30;0;Qty", "T;iQty_Childs;30;0;Children", "T;cPrice;60;0;Price", "T;cCost;60;0;Cost" };
                    break;
                default:
                    asCols = new string[0];
                    break;
            }
            CRptCols oCols = new CRptCols();
            foreach (string s in asCols)
            {
                CRptCol oCol = new CRptCol();
                oCol.FromString(s);
                // Columns are keyed by sCol, so the column names within each report's list must
                // differ.
                oCols.lstColls.Add(oCol.sCol, oCol);
            }
            return oCols;
        }
    }
}
