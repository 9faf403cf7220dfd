namespace MidaLia
{
    partial class CalendarRooms
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.webBrowser2 = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowser1: the header (period, filters, days)
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Top;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.ScrollBarsEnabled = false;
            this.webBrowser1.Size = new System.Drawing.Size(1000, 96);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.WebBrowserShortcutsEnabled = false;
            this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
            // 
            // webBrowser2: the rooms and their nights
            // 
            this.webBrowser2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser2.Location = new System.Drawing.Point(0, 96);
            this.webBrowser2.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser2.Name = "webBrowser2";
            this.webBrowser2.Size = new System.Drawing.Size(1000, 554);
            this.webBrowser2.TabIndex = 1;
            this.webBrowser2.WebBrowserShortcutsEnabled = false;
            this.webBrowser2.IsWebBrowserContextMenuEnabled = false;
            // 
            // CalendarRooms
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 650);
            this.Controls.Add(this.webBrowser2);
            this.Controls.Add(this.webBrowser1);
            this.Name = "CalendarRooms";
            this.Text = "CalendarRooms";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CalendarRooms_FormClosing);
            this.Load += new System.EventHandler(this.CalendarRooms_Load);
            this.ResizeEnd += new System.EventHandler(this.CalendarRooms_ResizeEnd);
            this.Resize += new System.EventHandler(this.CalendarRooms_Resize);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
