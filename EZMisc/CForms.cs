using System.Collections.Generic;
using System.Windows.Forms;

namespace EZMisc
{
    /// <summary>The screens that the program keeps open (CInfoToken.Forms), found again by their Name.</summary>
    public class CForms
    {
        private List<Form> _lstForms = new List<Form>();

        public void Add(Form frm)
        {
            if (!_lstForms.Contains(frm))
                _lstForms.Add(frm);
        }

        public void Remove(Form frm)
        {
            _lstForms.Remove(frm);
        }

        /// <summary>The open screen of that Name (of this list, else of the application's); null where none is open.</summary>
        public Form IsFormOpen(string sName)
        {
            _lstForms.RemoveAll(f => f.IsDisposed);
            Form frm = _lstForms.Find(f => f.Name == sName);
            if (frm != null) return frm;
            foreach (Form f in Application.OpenForms)
                if (f.Name == sName) return f;
            return null;
        }
    }
}
