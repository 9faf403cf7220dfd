using System.Collections.Generic;
using System.Windows.Forms;

namespace EZCommon
{
    /// <summary>The program's open screens: those that registered (Add/Remove) and those that the application has open.</summary>
    public class FormsCollection
    {
        private List<Form> _lstForms = new List<Form>();

        public void Add(Form oForm)
        {
            if (!_lstForms.Contains(oForm))
                _lstForms.Add(oForm);
        }

        public void Remove(Form oForm)
        {
            _lstForms.Remove(oForm);
        }

        /// <summary>The open screen named a_sFormName; null where none is open.</summary>
        public Form IsFormOpen(string a_sFormName)
        {
            foreach (Form oForm in _lstForms)
            {
                if (!oForm.IsDisposed && oForm.Name == a_sFormName)
                    return oForm;
            }
            foreach (Form oForm in Application.OpenForms)
            {
                if (oForm.Name == a_sFormName)
                    return oForm;
            }
            return null;
        }
    }
}
