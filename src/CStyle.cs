/*
 * Applies one fixed look to a DataGridView. Column headers get bold white text on a fixed HTML
 * colour, with single black cell borders. Cells use 10-point text in the default cell font's
 * family, on 32-pixel rows with alternating light gray and white backgrounds. The row height
 * applies to rows created from the template after this call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MidaLia
{
    public static class CStyle
    {
        public static void SetStyle(DataGridView dgv)
        {
            dgv.ColumnHeadersDefaultCellStyle.Font = new Font(Control.DefaultFont, FontStyle.Bold);
            dgv.GridColor = Color.Black;
            dgv.BorderStyle = BorderStyle.FixedSingle;
            dgv.CellBorderStyle = DataGridViewCellBorderStyle.Single;
            dgv.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Raised;

            Color headerColor = ColorTranslator.FromHtml("#1574B9");
            dgv.ColumnHeadersDefaultCellStyle.BackColor = headerColor;
            dgv.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;

            dgv.DefaultCellStyle.Font = new Font(dgv.DefaultCellStyle.Font.FontFamily, 10f);
            dgv.RowTemplate.Height = 32;
            dgv.RowsDefaultCellStyle.BackColor = Color.LightGray;
            dgv.AlternatingRowsDefaultCellStyle.BackColor = Color.White;
        }
    }
}
