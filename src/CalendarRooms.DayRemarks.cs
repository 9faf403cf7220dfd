using System;
using System.Windows.Forms;

namespace MidaLia
{
    public partial class CalendarRooms
    {
        /// <summary>
        /// The remarks of each day of the period (tblRemarks, iRefType 5, iRefId the day as CMisc.ToInt32 gives it,
        /// as the activities and workers boards read them) as the title of its header cell.
        /// </summary>
        private void LoadDayRemarks(DateTime dtStart, DateTime dtEnd)
        {
            try
            {
                Int16 iItemId = _Token.bHeadOffice ? _Token.iParentItemId : _Token.iItemId;
                for (DateTime dt = dtStart.Date; dt <= dtEnd.Date; dt = dt.AddDays(1))
                {
                    string sSQL = "select sRemark from tblRemarks where iItemId = " + iItemId.ToString() + " and iRefType = 5 and iRefId = " + EZMisc.CMisc.ToInt32(dt).ToString();
                    string sRemark = _mdb.ExecuteScaler(sSQL);
                    if (string.IsNullOrEmpty(sRemark))
                        continue;
                    HtmlElement hel = webBrowser1.Document.GetElementById("HeaderDay;" + dt.ToShortDateString());
                    if (hel == null)
                        continue;
                    hel.SetAttribute("title", sRemark);
                    hel.Style += ";border-bottom:2px solid #E6007D";
                }
            }
            catch (Exception ex)
            {
                EZMisc.CLogger.LogErr("CalendarRooms.LoadDayRemarks", ex);
            }
        }
    }
}
