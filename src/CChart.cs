/*
 * Renders a twelve-column bar chart of one or two series into an in-memory bitmap with GDI+ and
 * saves it as a JPEG. The Height setter computes the layout and creates the bitmap, so it must run
 * before any drawing; the constructor does this. Drawing works in bottom-up coordinates with the
 * origin at the plot's lower-left, and Conv flips each point into bitmap rows. A DrawChart
 * overload fills the background, scales bars against a rounded-up maximum, then draws axes, labels
 * and legend, reusing shared scratch points and one StringFormat throughout.
 */
using System;
using System.Drawing;
using System.Collections;

namespace MidaLia
{
    class CChart
    {
        int _iWidth=300;
        int _iHeight=300;
        int _iMaxValue;
        int _iMonthWidth;
        int _iChartWidth;
        int _iChartHeight;
        int _iColWidth;
        int _iColHeight;
        int _iYLabelsWidth;
        int _iMarkLong = 4;
        int _iMargin_Left = 10;
        int _iMargin_Right = 10;
        int _iMargin_Top = 10;
        int _iMargin_Bottom = 10;
        int _iLegendClrWidth;
        int _iLegendTxtWidth;
        int _iLegendHeight;

        string _sHeadLine;

        Bitmap oBitmap;
        Graphics oGraphics;

        /// <summary>
        /// P0 holds the plot origin in bottom-up coordinates; P1, Ps and Pe are scratch points that
        /// each drawing method overwrites, so no value in them survives between calls.
        /// </summary>
        Point P0 = new Point();
        Point P1 = new Point();
        Point Ps = new Point();
        Point Pe = new Point();

        /// <summary>
        /// Shared by every text-drawing method, and each one sets Alignment and LineAlignment
        /// itself before drawing.
        /// </summary>
        StringFormat strFormat;
        Font _Font;

        Color clrLines = System.Drawing.Color.Black;
        Color clrBackGraund = System.Drawing.Color.LightBlue;
        Color clrBorder = System.Drawing.Color.Black;
        Color clrSeries1 = System.Drawing.Color.Green;
        Color clrSeries2 = System.Drawing.Color.Blue;
        Color clrAxis = System.Drawing.Color.Black;

        string sFont = "Arial";

        public CChart(int iWidth, int iHeight)
        {
            // Width must be stored before Height is assigned, because the Height setter derives
            // the whole layout from _iWidth.
            _iWidth = iWidth;
            this.Height = iHeight;

            strFormat = new StringFormat();
            _Font = new Font(sFont, 7, FontStyle.Regular);

            // Replaces the field-initializer colors; the series colors are parsed from HTML hex
            // strings.
            clrLines = clrBorder = clrAxis = System.Drawing.Color.Black; ;
            clrBackGraund = System.Drawing.Color.White;
            clrSeries1 = ColorTranslator.FromHtml("#FF7900");
            clrSeries2 = ColorTranslator.FromHtml("#668800");
        }

        /// <summary>
        /// Recomputes the layout from _iWidth and the new height and replaces the bitmap and its
        /// Graphics, so anything drawn earlier is lost. For 300x300 this gives margins of 45 left,
        /// 10 right and 50 top and bottom, a 245x200 plot, 20 px month slots and 6 px bars.
        /// </summary>
        public int Height { set { _iHeight = value;
        _iMargin_Left = 45;

        _iYLabelsWidth = _iMargin_Left - 4;
        _iMargin_Top=_iMargin_Bottom=_iHeight/6;

        _iMonthWidth = (_iWidth - _iMargin_Right - _iMargin_Left) / 12;
        _iChartWidth = _iWidth - _iMargin_Right - _iMargin_Left;
        _iChartHeight = _iHeight - _iMargin_Top - _iMargin_Bottom;
        _iColWidth = _iMonthWidth / 3;

        _iLegendClrWidth = 2 * _iColWidth;
        _iLegendTxtWidth = 3 * _iLegendClrWidth;
        _iLegendHeight = 10;

        P0.X = _iMargin_Left;
        P0.Y = _iMargin_Bottom;

        if (oBitmap!=null) oBitmap.Dispose();
        if (oGraphics!=null) oGraphics.Dispose();

        oBitmap = new Bitmap(_iWidth, _iHeight);
        oGraphics = Graphics.FromImage(oBitmap);
    } }

        /// <summary>
        /// Stores the width only; the layout and the bitmap size change the next time Height is
        /// assigned.
        /// </summary>
        public int Width { set { _iWidth = value; } }

        /// <summary>
        /// Draws only the frame and axes, labelling the y axis against a fixed maximum of 100 (25,
        /// 50, 75, 100).
        /// </summary>
        public void DrawChart(string sHeadLine, ArrayList sColsCaptions)
        {
            DrawBackground();
            DrawAxis(sHeadLine, sColsCaptions, 100);
        }

        public void DrawChart(string sHeadLine, ArrayList sColsCaptions, CSeries Series1)
        {
            DrawBackground();

            // RoundUp lifts the peak to the next leading digit, so 150 becomes 200 and a peak of 0
            // becomes 1, which keeps the division below from dividing by zero.
            _iMaxValue = MaxValue(Series1.dSeries);
            _iMaxValue = RoundUp(_iMaxValue);

            for (int i = 0; i < Series1.dSeries.Count; i++)
            {
                // Each month slot is split into thirds: the first stays empty and this series
                // fills the second.
                Ps.X = P0.X + _iMonthWidth * i + _iColWidth;
                // Scales the value to the plot height, so 50 against a maximum of 200 on a 200 px
                // plot gives 50 px; decimal keeps the product exact before rounding.
                _iColHeight = Convert.ToInt32((Convert.ToDecimal(Series1.dSeries[i]) * Convert.ToDecimal(_iChartHeight) / Convert.ToDecimal(_iMaxValue)));
                // Ps.Y is the bar's top in bottom-up coordinates; after Conv it becomes the
                // top-left corner, so the rectangle reaches down to the axis.
                Ps.Y = P0.Y + _iColHeight;

                oGraphics.FillRectangle(new SolidBrush(this.clrSeries1), Conv(Ps).X, Conv(Ps).Y, _iColWidth, _iColHeight);
            }

            DrawAxis(sHeadLine, sColsCaptions, _iMaxValue);

            DrawLegend(1, Series1.sCaption, clrSeries1);
        }

        public void DrawChart(string sHeadLine, ArrayList sColsCaptions, CSeries Series1, CSeries Series2) {
            // Each step is wrapped on its own, so a failure is logged and the later steps still
            // run; if the body fails early, _iMaxValue may keep an earlier value for the axis.
            try{ DrawBackground(); } 
                                catch (Exception exp)
                                { EZMisc.CLogger.LogErr("CChart.DrawChart.DrawBackground", exp); }

            try { 
                _iMaxValue = MaxValue(Series1.dSeries); 
            int iMax2 = MaxValue(Series2.dSeries); 
        // Both series share one scale, built from the larger of the two peaks.
        if (_iMaxValue < iMax2) _iMaxValue = iMax2;
        _iMaxValue = RoundUp(_iMaxValue); 

        DrawAxis(sHeadLine, sColsCaptions, _iMaxValue);

        for (int i = 0; i < Series1.dSeries.Count; i++)
        {
            Ps.X = P0.X + _iMonthWidth * i + _iColWidth;
            _iColHeight = Convert.ToInt32((Convert.ToDecimal(Series1.dSeries[i]) * Convert.ToDecimal(_iChartHeight) / Convert.ToDecimal(_iMaxValue)));
            Ps.Y = P0.Y + _iColHeight;

            oGraphics.FillRectangle(new SolidBrush(this.clrSeries1), Conv(Ps).X, Conv(Ps).Y, _iColWidth, _iColHeight);
        }

        for (int i = 0; i < Series2.dSeries.Count; i++)
        {
            // Second-series bars take the last third of each slot, beside the first series.
            Ps.X = P0.X + _iMonthWidth * i + _iColWidth * 2;
            _iColHeight = Convert.ToInt32((Convert.ToDecimal(Series2.dSeries[i]) * Convert.ToDecimal(_iChartHeight) / Convert.ToDecimal(_iMaxValue)));
            Ps.Y = P0.Y + _iColHeight;

            oGraphics.FillRectangle(new SolidBrush(this.clrSeries2), Conv(Ps).X, Conv(Ps).Y, _iColWidth, _iColHeight);
        }
    }
catch (Exception exp) { EZMisc.CLogger.LogErr("CChart.DrawChart.body", exp); }

        try
        {
            // Draws the axis again after the bars, so its lines and labels are painted over them.
            DrawAxis(sHeadLine, sColsCaptions, _iMaxValue);
        }
                    catch (Exception exp)
        { EZMisc.CLogger.LogErr("CChart.DrawChart.DrawAxis", exp); }

        try
        {
            DrawLegend(1, Series1.sCaption, clrSeries1);
            DrawLegend(2, Series2.sCaption, clrSeries2);
        }
        catch (Exception exp)
        { EZMisc.CLogger.LogErr("CChart.DrawChart.DrawLegend", exp); }
        }

        /// <summary>
        /// Fills the whole image with the border color, then insets the background by one pixel,
        /// leaving a one-pixel border.
        /// </summary>
        void DrawBackground()
        {
            oGraphics.FillRectangle(new SolidBrush(clrBorder), 0, 0, _iWidth, _iHeight);
            oGraphics.FillRectangle(new SolidBrush(clrBackGraund), 1, 1, _iWidth - 2, _iHeight - 2);
        }

        /// <summary>
        /// Also stores iMaxValue into _iMaxValue; sColsCaptions needs at least 12 items or the
        /// indexing throws.
        /// </summary>
        void DrawAxis(string sHeadLine, ArrayList sColsCaptions, int iMaxValue)
        {
            _sHeadLine = sHeadLine;
            DrawHeadLine();
                        
            P0.X = _iMargin_Left;
            P0.Y = _iMargin_Bottom;
            P1.X = _iMargin_Left + _iChartWidth;
            P1.Y = P0.Y;

            oGraphics.DrawLine(new Pen(clrAxis, 1), Conv(P0), Conv(P1));

            Ps.Y = P0.Y;
            // Ticks hang below the x axis at each of the 12 slot boundaries, starting one slot in
            // from the origin.
            Pe.Y = P0.Y - _iMarkLong;
            Ps.X = P0.X + _iMonthWidth;
            Pe.X = Ps.X;

            for (int i = 0; i < 12; i++)
            {
                oGraphics.DrawLine(new Pen(clrAxis, 1), Conv(Ps), Conv(Pe));

                Ps.X = Ps.X + _iMonthWidth;
                Pe.X = Ps.X;
            }

            strFormat.Alignment = StringAlignment.Center;
            strFormat.LineAlignment = StringAlignment.Center;
            // Point is a struct, so Pe becomes a copy of P0 and moving it leaves the origin
            // unchanged.
            Pe = P0;
            for (int i = 0; i < 12; i++)
            {
                // After Conv the rectangle's top lies on the axis, so each caption is centred in a
                // box one slot wide and half a slot high under its slot.
                oGraphics.DrawString(sColsCaptions[i].ToString(), _Font, new SolidBrush(Color.Black), new Rectangle(Conv(Pe).X, Conv(Pe).Y, _iMonthWidth, _iMonthWidth/2), strFormat);
                Pe.X = Pe.X + _iMonthWidth;
            }

            P1.X = P0.X;
            P1.Y = P0.Y+_iChartHeight;
            oGraphics.DrawLine(new Pen(clrAxis, 1), Conv(P0), Conv(P1));
            
            _iMaxValue=iMaxValue;

            Ps.X = P0.X - _iMarkLong;
            Ps.Y = P0.Y + _iChartHeight / 4;
            Pe.X = P0.X;
            Pe.Y = Ps.Y;

            for (int i = 0; i < 4; i++)
            {
                oGraphics.DrawLine(new Pen(clrAxis, 1), Conv(Ps), Conv(Pe));

                Ps.Y = Ps.Y + _iChartHeight / 4;
                Pe.Y = Ps.Y;
            }

            strFormat.Alignment = StringAlignment.Far;
            strFormat.LineAlignment = StringAlignment.Far;
            Ps.X = P0.X - _iYLabelsWidth-_iMarkLong;
            // The labels are quarters of the maximum in integer division, so 200 gives 50, 100,
            // 150 and 200; the +14 lifts each box so its bottom-aligned text ends near its tick.
            Ps.Y = P0.Y + _iChartHeight / 4+14;
            for (int i = 0; i < 4; i++)
            {
                oGraphics.DrawString(((i + 1) * _iMaxValue / 4).ToString(), _Font, new SolidBrush(Color.Black), new Rectangle(Conv(Ps).X, Conv(Ps).Y, _iYLabelsWidth, _iYLabelsWidth / 2), strFormat);
                Ps.Y = Ps.Y + _iChartHeight / 4;
            }
        }

        public void SaveToFile(string sFileName)
        {
            try
            {
                // Failures are logged and not rethrown, so the caller gets no sign that the file
                // was not written.
                oBitmap.Save(sFileName, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            catch (System.Exception exp)
            {
                EZMisc.CLogger.LogErr("SaveToFile", exp);
            }
        }

        /// <summary>
        /// Flips y from bottom-up to bitmap rows; P is a struct copy, so the caller's point is
        /// unchanged.
        /// </summary>
        Point Conv(Point P)
        {
            P.Y = _iHeight - P.Y;
            return P;
        }

        private void DrawHeadLine()
        {
            Font cFont=new Font(sFont, 12, FontStyle.Regular);
            strFormat.Alignment = StringAlignment.Center;
            strFormat.LineAlignment = StringAlignment.Center;
            // The headline is centred in a band as wide as the image and as tall as the top
            // margin.
            oGraphics.DrawString(_sHeadLine, cFont, new SolidBrush(clrAxis), new Rectangle(0, 0, _iWidth, _iMargin_Top), strFormat);
        }

        private int MaxValue(ArrayList Series)
        {
            int iMaxValue;
            // Reading Series[0] throws on an empty list. Values are compared as decimals, then
            // capped at 214000000 so the int conversion cannot overflow and RoundUp's result of
            // 300000000 still fits.
            Decimal dMax = Convert.ToDecimal(Series[0]);
            for (int i = 0; i < Series.Count; i++)
            {
                if (dMax < Convert.ToDecimal(Series[i])) dMax = Convert.ToDecimal(Series[i]);
            }

            if(dMax>214000000)dMax=214000000;
            iMaxValue=Convert.ToInt32(dMax);
            return iMaxValue;
        }

        int RoundUp(int iNum)
        {
            // Increments the leading digit and pads with zeros to the original length: 150 gives
            // 200, 200 gives 300, 987 gives 1000 and 7 gives 8.
            string sNum = iNum.ToString();
            string sRes = "";
            int iTmp = Convert.ToInt32(sNum.Substring(0, 1));
            iTmp++;
            sRes = iTmp.ToString();
            for (int i = 0; i < sNum.Length - 1; i++) sRes = sRes + "0";

            return Convert.ToInt32(sRes);
        }

        private void DrawLegend(int iLegendId, string sCaption, Color clr)
        {
            // Legends sit near the bottom edge and are placed from the right: at width 300, legend
            // 1's text starts at x 242 with its swatch at 278, and legend 2 sits 48 px further
            // left.
            Ps.Y = _iColWidth / 2 + _iLegendHeight;
            Ps.X = _iWidth - _iMargin_Right - iLegendId * _iLegendClrWidth - iLegendId * _iLegendTxtWidth;

            Font cFont = new Font(sFont, 10, FontStyle.Italic);
            strFormat.Alignment = StringAlignment.Far;
            strFormat.LineAlignment = StringAlignment.Center;
            oGraphics.DrawString(sCaption, cFont, new SolidBrush(clrAxis), new Rectangle(Conv(Ps).X, Conv(Ps).Y, _iLegendTxtWidth, _iLegendHeight), strFormat);
            
            // The color swatch follows its caption on the right.
            Ps.X = Ps.X + _iLegendTxtWidth;
            oGraphics.FillRectangle(new SolidBrush(clr), Conv(Ps).X, Conv(Ps).Y, _iLegendClrWidth, _iLegendHeight);
        }
    }
}
