/*
 * Builds a locker dialog in code. The locker list is filled from the given ranges, and the action
 * list from four translated words whose indexes become the Action codes. OK checks the choice,
 * stores it in the public fields, raises PrintLocker and closes the dialog with OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>
    /// Picks a locker of the property's ranges and what to do with it; OK gives Locker and Action
    /// (0 card with a fee, 1 card with no locker, 2 activate the locker, 3 deactivate it), and its slip is printed (the main window's PrintLocker: iItemId;Action;Locker).
    /// </summary>
    public class frmLockers : Form
    {
        /// <summary>
        /// Holds 0 when no locker was chosen; otherwise it holds a number from one of the ranges.
        /// </summary>
        public int Locker;
        /// <summary>
        /// Stays -1 when the dialog closes any way other than an accepted OK.
        /// </summary>
        public int Action = -1;

        private ComboBox cmbLocker = new ComboBox();
        private ComboBox cmbAction = new ComboBox();
        private Button btOK = new Button();

        public frmLockers(CMdb _mdb, CInfoToken _Token, short iItemId, List<Tuple<string, string>> ltpRanges, Func<int, bool> fnLockerMaintenance, Func<string, bool> fnCardNoMaintenance)
        {
            ClientSize = new Size(260, 100);
            cmbLocker.Name = "cmbLocker";
            cmbLocker.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbLocker.SetBounds(5, 5, 250, 24);
            // Each range adds every number from its first end to its second, inclusive, so
            // ("100","103") adds 100 to 103. A range with an end that is not a whole number, or
            // whose first end is above its second, adds nothing.
            foreach (Tuple<string, string> tpRange in ltpRanges)
            {
                int iFrom, iTo;
                if (int.TryParse(tpRange.Item1, out iFrom) && int.TryParse(tpRange.Item2, out iTo))
                    for (int i = iFrom; i <= iTo; i++)
                        cmbLocker.Items.Add(i);
            }
            cmbAction.Name = "cmbAction";
            cmbAction.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbAction.SetBounds(5, 35, 250, 24);
            foreach (string s in new string[] { "Fee", "NoLocker", "Activate", "Deactivate" })
                cmbAction.Items.Add(_Token.Dictionary.Translate(s));
            btOK.Name = "btOK";
            btOK.Text = _Token.Dictionary.Translate("OK");
            btOK.SetBounds(5, 65, 100, 28);
            btOK.Click += delegate
            {
                // An action is required, and a locker must be chosen for every action except index
                // 1.
                if (cmbAction.SelectedIndex < 0 || (cmbLocker.SelectedIndex < 0 && cmbAction.SelectedIndex != 1))
                    return;
                Locker = cmbLocker.SelectedIndex < 0 ? 0 : (int)cmbLocker.SelectedItem;
                Action = cmbAction.SelectedIndex;
                // With item 3, action 2 and locker 105, the event text is "3;2;105".
                _Token.GeneralEvent.RaiseEvent("PrintLocker", iItemId + ";" + Action + ";" + Locker);
                DialogResult = DialogResult.OK;
            };
            Controls.AddRange(new Control[] { cmbLocker, cmbAction, btOK });
        }
    }
}
