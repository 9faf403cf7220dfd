using System;
using System.Collections.Generic;

namespace MidaLia
{
    public partial class CalendarRooms
    {
        /// <summary>
        /// What the rooms board shows now: its cells by row and day, and the choices they were made with
        /// (period, filter, categories, rows), so that a refresh repaints only the cells that changed.
        /// </summary>
        public class ViewCal
        {
            Dictionary<long, EzCell> _Cells = new Dictionary<long, EzCell>();
            public EZCommon.ePeriod_t? Period;
            public EZResMgr.MyClasses.CRoomsBoardFilter Filter;
            public bool? Categories;
            public int? Rows;
            public int RoomNameColWidth;

            static long Key(int iRow, int iDay) { return ((long)iRow << 32) | (uint)iDay; }

            public EzCell this[int iRow, int iDay]
            {
                get { EzCell Cell; _Cells.TryGetValue(Key(iRow, iDay), out Cell); return Cell; }
                set { _Cells[Key(iRow, iDay)] = value; }
            }

            public bool TryGetValue(int iRow, int iDay, out EzCell Cell)
            {
                return _Cells.TryGetValue(Key(iRow, iDay), out Cell) && Cell != null;
            }

            /// <summary>Forgets the cells: the next fill paints every one of them.</summary>
            public void Reset(int iRows, int iDays)
            {
                _Cells.Clear();
                Rows = iRows;
            }

            /// <summary>Lets go of the cells and their page elements (the board is closing).</summary>
            public void Collect()
            {
                foreach (EzCell Cell in _Cells.Values)
                    if (Cell != null)
                        Cell.Html = null;
                _Cells.Clear();
                GC.Collect();
            }
        }
    }
}
