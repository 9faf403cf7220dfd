/*
 * Builds a reservation screen in code, either for a new stay (property, kind of room, optional
 * room, start day) or filled from the first active Reservations line of an order that exists. Save
 * either inserts an Orders row and then one Reservations row with the new order's id, or updates
 * the dates and persons of the existing order's lines and its Orders row. The client comes from
 * the search list or is inserted by the typed name. For an existing order, two buttons raise one
 * bus event per unprinted extra. Static helpers read the cards kept in OrderCreditCards and move
 * an order's own card there.
 */
using System;
using System.Data;
using System.Windows.Forms;
using EZCommon;
using EZdb;
using EZMisc;
using EZResMgr.MyClasses;

namespace EZResMgr
{
    /// <summary>The order screen: a reservation (its client, dates, nights and persons) for a kind of room and a room; and the credit cards kept with an order (OrderCreditCards) beside the one on the order itself (Orders.sCCard).</summary>
    public class frmOrder : Form
    {
        // the reservation itself: a new one for a kind of room (and a room) from a date, or an order that is there
        CInfoToken _Token;
        CMdb _mdb;
        public short iItemId;
        public int iSubItemId;
        public short iRoomId;
        /// <summary>
        /// Zero means a new order: Init and Save both branch on iOrderId &gt; 0, and Save sets it
        /// from the inserted Orders row.
        /// </summary>
        public int iOrderId;
        public eOrderLineType_t eLineType = eOrderLineType_t.Res;
        public bool bIsNotDialog;
        public EventArgs Args;
        TextBox txtClientName = new TextBox();
        DateTimePicker dtpStart = new DateTimePicker();
        NumericUpDown numNights = new NumericUpDown();
        NumericUpDown numAdults = new NumericUpDown();
        NumericUpDown numChilds = new NumericUpDown();
        /// <summary>
        /// Without raising Maximum from its default, larger prices could not be set; two decimals
        /// keep cents.
        /// </summary>
        NumericUpDown numPrice = new NumericUpDown { Maximum = decimal.MaxValue, DecimalPlaces = 2 };
        Button btFindClient = new Button();
        Button btSave = new Button();
        Button btBon = new Button();
        Button btTickets = new Button();

        public frmOrder()
        {
        }

        /// <summary>
        /// Room 0 is passed when no particular room is chosen.
        /// </summary>
        public frmOrder(short a_iItemId, int a_iSubItemId, DateTime dtStart, CInfoToken a_Token, CMdb a_mdb)
            : this(a_iItemId, a_iSubItemId, 0, dtStart, a_Token, a_mdb)
        {
        }

        public frmOrder(short a_iItemId, int a_iSubItemId, short a_iRoomId, DateTime dtStart, CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            iItemId = a_iItemId;
            iSubItemId = a_iSubItemId;
            iRoomId = a_iRoomId;
            // A new stay starts with 1 night and 2 adults; the time of day is dropped.
            Init(dtStart.Date, 1, 2);
        }

        public frmOrder(short a_iItemId, eOrderLineType_t a_eLineType, int a_iOrderId, CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            iItemId = a_iItemId;
            eLineType = a_eLineType;
            iOrderId = a_iOrderId;
            DateTime dtStart = DateTime.Now.Date;
            int iNights = 1, iAdults = 2;
            // Only active lines (iStatus = 1) count, and the lowest iResLineId is taken as the one
            // the screen shows.
            DataSet ds = _mdb.ds("SELECT R.iSubItemId, R.iRoomId, R.dtStart, R.dtEnd, R.iAdults, R.iChilds, C.sFullName FROM Reservations AS R LEFT JOIN Clients AS C ON C.iClientId = R.iClientId"
                + " WHERE R.iItemId = " + iItemId.ToString() + " AND R.iOrderId = " + iOrderId.ToString() + " AND R.iLineType = " + ((int)eLineType).ToString() + " AND R.iStatus = 1 ORDER BY R.iResLineId");
            // With no matching line the defaults from above stay: today, 1 night, 2 adults, and no
            // client name.
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                DataRow dr = ds.Tables[0].Rows[0];
                iSubItemId = Convert.ToInt32(dr["iSubItemId"]);
                iRoomId = Convert.ToInt16(dr["iRoomId"]);
                dtStart = Convert.ToDateTime(dr["dtStart"]);
                // The stored dtEnd is the last night, hence the + 1: start day d and dtEnd d+2
                // give 3 nights. Save reverses this with iNights - 1.
                iNights = Math.Max(1, (Convert.ToDateTime(dr["dtEnd"]) - dtStart).Days + 1);
                iAdults = Convert.ToInt32(dr["iAdults"]);
                numChilds.Value = Convert.ToInt32(dr["iChilds"]);
                txtClientName.Text = dr["sFullName"].ToString();
            }
            Init(dtStart, iNights, iAdults);
        }

        void Init(DateTime dtStart, int iNights, int iAdults)
        {
            Text = _mdb.Translate("Reservation", _Token.eLang) + (iOrderId > 0 ? " " + iOrderId.ToString() : "");
            dtpStart.Format = DateTimePickerFormat.Short;
            dtpStart.Value = dtStart;
            // Minimum and Maximum are set before Value, so a stored stay longer than the control's
            // default upper limit can still be loaded.
            numNights.Minimum = 1; numNights.Maximum = 365; numNights.Value = iNights;
            numAdults.Maximum = 99; numAdults.Value = iAdults;
            numChilds.Maximum = 99;
            btFindClient.Name = "btFindClient";
            btFindClient.Text = _mdb.Translate("Find", _Token.eLang) + " " + _mdb.Translate("Client", _Token.eLang);
            btFindClient.Click += new EventHandler(btFindClient_Click);
            btSave.Text = _mdb.Translate("Save", _Token.eLang);
            btSave.Click += new EventHandler(btSave_Click);
            FlowLayoutPanel pnl = new FlowLayoutPanel();
            pnl.Dock = DockStyle.Fill;
            pnl.FlowDirection = FlowDirection.TopDown;
            pnl.Controls.AddRange(new Control[] { txtClientName, btFindClient, dtpStart, numNights, numAdults, numChilds, numPrice, btSave });
            // The extras are looked up by order number, so the buttons only make sense once the
            // order exists.
            if (iOrderId > 0)
            {
                // the bons of the order's extras not printed yet, or their tickets (PrintBon, PrintTicket: iItemId;iAddsLineId;iOrderId;iLineType)
                btBon.Name = "btBon";
                btBon.Text = _mdb.Translate("Bon", _Token.eLang);
                btBon.Click += delegate { PrintExtras("PrintBon"); };
                btTickets.Name = "btTickets";
                btTickets.Text = _mdb.Translate("Tickets", _Token.eLang);
                btTickets.Click += delegate { PrintExtras("PrintTicket"); };
                pnl.Controls.AddRange(new Control[] { btBon, btTickets });
            }
            Controls.Add(pnl);
            AcceptButton = btSave;
        }

        void PrintExtras(string sDesc)
        {
            // Lines whose bBonPrinted is null count as not printed, the same as 0.
            DataSet ds = _mdb.ds("SELECT iLineId FROM Adds WHERE iItemId = " + iItemId + " AND iOrderId = " + iOrderId + " AND iLineType = " + (int)eLineType + " AND isnull(bBonPrinted, 0) = 0");
            for (int i = 0; ds != null && i < ds.Tables[0].Rows.Count; i++)
                _Token.GeneralEvent.RaiseEvent(sDesc, iItemId + ";" + ds.Tables[0].Rows[i]["iLineId"] + ";" + iOrderId + ";" + (int)eLineType);
        }

        public DateTime dtStart { get { return dtpStart.Value.Date; } set { dtpStart.Value = value.Date; } }
        public int iNights { get { return (int)numNights.Value; } set { numNights.Value = value; } }
        public string sClientName { get { return txtClientName.Text; } set { txtClientName.Text = value; } }
        public decimal cPrice { get { return numPrice.Value; } set { numPrice.Value = value; } }

        // the main window's openings: a new order of a property owner's room, for a client there is; the check-in of a line (iResLineId) of the order
        public short iPropertyOwner_ConnectedRoomId { get { return iRoomId; } set { iRoomId = value; } }
        public int iOpenArgs_ClientId
        {
            get { return _iOpenArgs_ClientId; }
            // Setting the client id also refreshes the shown name; a null lookup result leaves it
            // empty.
            set { _iOpenArgs_ClientId = value; sClientName = _mdb.ExecuteScaler("SELECT sFullName FROM Clients WHERE iClientId = " + value) ?? ""; }
        }
        int _iOpenArgs_ClientId;
        /// <summary>
        /// -1 means no check-in is asked for; btSave_Click only checks in when the value is above
        /// 0.
        /// </summary>
        public short iRoomCheckIn_ResLineId = -1;

        /// <summary>Checks the line iRoomCheckIn_ResLineId of the order in (Reservations.sCheckInTime, now, and its room status).</summary>
        public bool CheckIn()
        {
            // Only the one line that matches property, order, line type and iResLineId is changed;
            // the time is stored as hours and minutes.
            return _mdb.ExecuteSQL("UPDATE Reservations SET sCheckInTime = '" + dt.Now().ToString("HH:mm") + "', iRoomStatus = " + (int)eRoomReceptionStatus_t.CHECKIN + " WHERE iItemId = " + iItemId + " AND iOrderId = " + iOrderId +
                " AND iLineType = " + (int)eLineType + " AND iResLineId = " + iRoomCheckIn_ResLineId);
        }

        /// <summary>The client search of Actions > Find Client (frmList, ClientList_Like [0]) from the name typed: the client chosen is the order's (iOpenArgs_ClientId).</summary>
        private void btFindClient_Click(object sender, EventArgs e)
        {
            frmList f = new frmList(_Token, _mdb);
            f.Title = _mdb.Translate("ClientsList", _Token.eLang);
            // @iItemId is replaced as text, and only the part of the stored query before the first
            // '~' is used.
            f.sSQL = _mdb.SQLQuery("ClientList_Like").Replace("@iItemId", iItemId.ToString()).Split('~')[0];
            f.sFindWord = sClientName.Trim();
            if (f.ShowDialog() == DialogResult.OK)
                iOpenArgs_ClientId = Convert.ToInt32(f.sRetVal);
        }

        private void btSave_Click(object sender, EventArgs e)
        {
            if (Save())
            {
                // Check-in runs only after a successful save, so a new order already has its
                // iOrderId here.
                if (iRoomCheckIn_ResLineId > 0) CheckIn();
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Keeps the reservation: a new order (and its client, by name) with one line for the kind of room and room, from
        /// dtStart for iNights nights (Reservations.dtEnd is the last night) at cPrice; an order that is there gets its dates and persons.
        /// </summary>
        public bool Save()
        {
            try
            {
                // Start day d for 3 nights gives dtEnd d+2, matching the nights count used when
                // the order is loaded.
                DateTime dtEnd = dtStart.AddDays(iNights - 1);
                string sStart = dtStart.ToString("yyyy-MM-dd"), sEnd = dtEnd.ToString("yyyy-MM-dd");
                // The invariant culture keeps a dot as the decimal sign, so a price like 12.5
                // cannot turn into "12,5" and split the VALUES list.
                string sItem = iItemId.ToString(), sPrice = cPrice.ToString(System.Globalization.CultureInfo.InvariantCulture);
                // For an existing order every line of the order gets the new dates and persons.
                // Because of &&, Orders is left unchanged if that first update fails. Client and
                // price are not touched.
                if (iOrderId > 0)
                    return _mdb.ExecuteSQL("UPDATE Reservations SET dtStart = '" + sStart + "', dtEnd = '" + sEnd + "', iAdults = " + numAdults.Value.ToString() + ", iChilds = " + numChilds.Value.ToString()
                        + " WHERE iItemId = " + sItem + " AND iOrderId = " + iOrderId.ToString() + " AND iLineType = " + ((int)eLineType).ToString())
                        && _mdb.ExecuteSQL("UPDATE Orders SET dtStart = '" + sStart + "', dtEnd = '" + sEnd + "', iNights = " + iNights.ToString()
                        + " WHERE iItemId = " + sItem + " AND iOrderId = " + iOrderId.ToString() + " AND iLineType = " + ((int)eLineType).ToString());
                int iClientId = _iOpenArgs_ClientId;
                // A client is inserted only when none was chosen and a name was typed; otherwise
                // iClientId stays 0.
                if (iClientId == 0 && sClientName.Trim().Length > 0)
                {
                    _mdb.ExecuteNonQuery("INSERT INTO Clients (iItemId, sFullName, dtCreated) VALUES (" + sItem + ", @sName, getdate())",
                        new EzSqlParam(SqlDbType.NVarChar, sClientName.Trim(), "@sName"));
                    // The new client is found again as the highest id with that exact name in the
                    // property.
                    iClientId = _mdb.ExecuteIntScalar("SELECT max(iClientId) FROM Clients WHERE iItemId = " + sItem + " AND sFullName = N'" + sClientName.Trim().Replace("'", "''") + "'");
                }
                _mdb.bKeepConnOpen = true;
                if (!_mdb.ExecuteSQL("INSERT INTO Orders (iItemId, iLineType, iClientId, iStatus, dtCreated, dtUpdate, dtStart, dtEnd, iNights, cPrice) VALUES (" + sItem + ", "
                    + ((int)eLineType).ToString() + ", " + iClientId.ToString() + ", 1, getdate(), getdate(), '" + sStart + "', '" + sEnd + "', " + iNights.ToString() + ", " + sPrice + ")"))
                    return false;
                // In SQL Server, @@IDENTITY answers the last identity of the current session, so
                // this read must follow the Orders insert on the same connection. bKeepConnOpen is
                // set for that span and cleared in finally.
                iOrderId = _mdb.ExecuteIntScalar("SELECT @@IDENTITY");
                // The single line gets iResLineId 1 and iStatus 1, the status the loading
                // constructor filters on.
                return _mdb.ExecuteSQL("INSERT INTO Reservations (iItemId, iOrderId, iLineType, iSubItemId, iRoomId, dtStart, dtEnd, iStatus, iLineStatus, iAdults, iChilds, iClientId, iResLineId, cPrice, dtCreated, dtUpdate) VALUES ("
                    + sItem + ", " + iOrderId.ToString() + ", " + ((int)eLineType).ToString() + ", " + iSubItemId.ToString() + ", " + iRoomId.ToString() + ", '" + sStart + "', '" + sEnd + "', 1, 1, "
                    + numAdults.Value.ToString() + ", " + numChilds.Value.ToString() + ", " + iClientId.ToString() + ", 1, " + sPrice + ", getdate(), getdate())");
            }
            catch (Exception ex)
            {
                // On any exception the save reports false; finally still resets bKeepConnOpen.
                CLogger.LogErr("frmOrder.Save", ex);
                return false;
            }
            finally { _mdb.bKeepConnOpen = false; }
        }

        /// <summary>The kind under which the cards of an order of that kind of line are kept: the one of the line type's number (QueryCreditCards' iLineType).</summary>
        public static eJoinType_t LineToJoin(eOrderLineType_t eLineType)
        {
            // The mapping goes by number alone: line type value n becomes join type value n.
            return (eJoinType_t)(int)eLineType;
        }

        /// <summary>
        /// One CCard is built per OrderCreditCards row through FromString. The result is an empty
        /// list when there are no rows or no data set.
        /// </summary>
        public static CreditCards QueryCreditCards(CMdb _mdb, int iLicenseType, int iItemId, int iOrderId, int iLineType)
        {
            CreditCards lstCards = new CreditCards();
            DataSet ds = _mdb.ds("SELECT sCCard FROM OrderCreditCards WHERE iItemId = " + iItemId.ToString() + " AND iOrderId = " + iOrderId.ToString() + " AND iLineType = " + iLineType.ToString());
            for (int i = 0; ds != null && i < ds.Tables[0].Rows.Count; i++)
            {
                CCard oCard = new CCard();
                oCard.FromString(ds.Tables[0].Rows[i]["sCCard"].ToString());
                lstCards.Add(oCard);
            }
            return lstCards;
        }

        /// <summary>Moves the order's own card (Orders.sCCard) to the cards kept with the order.</summary>
        public static bool RelocateCreditCard(CInfoToken _Token, CMdb _mdb, CWebService WS, string sCCard, int iOrderId, short iItemId, eOrderLineType_t eLineType)
        {
            // One key, shared by the duplicate check, the insert and the final update, keeps all
            // three on the same order.
            string sKey = " WHERE iItemId = " + iItemId.ToString() + " AND iOrderId = " + iOrderId.ToString() + " AND iLineType = " + ((int)eLineType).ToString();
            EzSqlParam[] aParams = new EzSqlParam[] { new EzSqlParam(SqlDbType.NVarChar, sCCard, "@sCCard") };
            // A card already kept for the order is not inserted twice. If the insert fails, false
            // is returned before Orders.sCCard is cleared, so the card is not lost.
            if (_mdb.ExecuteIntScalar("SELECT count(*) FROM OrderCreditCards" + sKey + " AND sCCard = '" + sCCard.Replace("'", "''") + "'") == 0
                && !_mdb.ExecuteNonQuery("INSERT INTO OrderCreditCards (iItemId, iOrderId, iLineType, sCCard) VALUES (" + iItemId.ToString() + ", " + iOrderId.ToString() + ", " +
                    ((int)eLineType).ToString() + ", @sCCard)", aParams))
                return false;
            // This runs both after a fresh insert and when the card was already kept.
            return _mdb.ExecuteSQL("UPDATE Orders SET sCCard = ''" + sKey);
        }
    }
}
