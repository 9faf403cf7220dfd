/*
 * Helper members of the CalendarRooms form: they lazily create its calendar view, resolve image
 * paths against the configured images directory, and store the window's size and position when a
 * resize ends.
 */
using System;
using System.Drawing;
using System.IO;
using System.Security.Permissions;
using System.Windows.Forms;
using EZdb;
using EZCommon;
namespace MidaLia
{
    // utility
    public partial class CalendarRooms
    {
        EzCell CellOccTitle(EzCell Cell)
        {
            switch (_ePeriodMode)
            {
                case ePeriod_t.Day:
                    break;
                case ePeriod_t.Week:
                    break;
                case ePeriod_t.Month:
                    break;
                case ePeriod_t.Year:
                    break;
                case ePeriod_t.Stay:
                    break;
            }
            return null;
        }
        /// <summary>
        /// Created on first get, so it is never null when read; assigning null makes the next get
        /// build a fresh ViewCal.
        /// </summary>
        ViewCal ViewCalendar
        {
            get
            {
                if (_View == null)
                {
                    _View = new ViewCal();
                }
                return _View;
            }
            set
            {
                _View = value;
            }
        }
        string ToImageSrc(string sFile)
        {
            // If sFile is an absolute path, Path.Combine returns it unchanged.
            return Path.Combine(this._Settings.Token.sImagesDir, sFile);
        }
private void CalendarRooms_ResizeEnd(object sender, EventArgs e)
        {
            // Saved as "width,height,left,top" under the key Name + "Size", so a form named X of
            // 800x600 at (10,20) stores "800,600,10,20" as "XSize".
            _mdb.SetParam(this.Name + "Size", this.Width.ToString() + "," + this.Height.ToString() + "," + this.Left.ToString() + "," + this.Top.ToString());
        }

    }

}
