/*
 * Shows a number box and an OK button; clicking OK copies the box's value into iResult and closes
 * the dialog with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EZResMgr.Forms
{
    /// <summary>Takes a number; OK gives it in iResult.</summary>
    public class DlgCalculator : Form
    {
        public int iResult;

        private NumericUpDown numValue = new NumericUpDown();
        private Button btOK = new Button();

        public DlgCalculator(eDlgDigits_t eDigits)
        {
            ClientSize = new Size(200, 70);
            numValue.Name = "numValue";
            numValue.SetBounds(5, 5, 190, 24);
            numValue.Maximum = 999999;
            btOK.Name = "btOK";
            btOK.Text = "OK";
            btOK.SetBounds(5, 35, 100, 28);
            // The box runs from 0 (Minimum is left at its default) to 999999, so the cast to int
            // never overflows; closing without OK leaves iResult at 0.
            btOK.Click += delegate { iResult = (int)numValue.Value; DialogResult = DialogResult.OK; };
            Controls.Add(numValue);
            Controls.Add(btOK);
            Load += delegate { Text = Name; };
        }
    }
}
