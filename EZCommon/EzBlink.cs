/*
 * Blinks an HTML element by toggling an outline on its saved style every 300 ms; after six ticks,
 * three on and three off, the original style is back and the timer stops and disposes itself.
 */
using System;
using System.Windows.Forms;

namespace EZCommon
{
    /// <summary>Makes a board's cell blink a few times (its outline on and off), to show that it changed.</summary>
    public class EzBlink
    {
        HtmlElement _Html;
        string _sStyle;
        Timer _Timer = new Timer();
        int _iTicks;

        public EzBlink(HtmlElement a_Html)
        {
            _Html = a_Html;
            // A null element never starts the timer.
            if (_Html == null)
                return;
            _sStyle = _Html.Style ?? "";
            _Timer.Interval = 300;
            _Timer.Tick += new EventHandler(Timer_Tick);
            _Timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            _iTicks++;
            // Any failure setting the style ends the blink at once.
            try
            {
                _Html.Style = _iTicks % 2 == 1 ? _sStyle + ";outline:2px solid #E6007D" : _sStyle;
            }
            catch { _iTicks = 6; }
            if (_iTicks >= 6)
            {
                _Timer.Stop();
                _Timer.Dispose();
            }
        }
    }
}
