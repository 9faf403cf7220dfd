/*
 * Builds a tree with one node per department and, beneath each, that department's extras, keyed by
 * their ids as strings. Lists passed to the constructor are used as they are; missing ones are
 * read from the database when the form loads, so eFormMode must be set before the form is shown.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using EZBrain;
using EZCommon;
using EZdb;
using EZMisc;

namespace MidaLia.Forms
{
    /// <summary>
    /// The items tree: the departments of the property with their extras under them (eFormMode ExtrasAndDepts), read from
    /// the lists given, or from the database where none is given. arrItems holds the items chosen (-1: none yet).
    /// </summary>
    public class Dlg_SelectItem : Form
    {
        public eItemsTreeMode_t eFormMode = eItemsTreeMode_t.Items;

        private CInfoToken _Token;
        private CMdb _mdb;
        private ArrayList _arrItems;
        private CDeptsList _lstDepts;
        private CExtrasList _lstExtras;
        private TreeView tvItems = new TreeView();

        public Dlg_SelectItem(CInfoToken a_Token, CMdb a_mdb, ArrayList a_arrItems, CDeptsList a_lstDepts, CExtrasList a_lstExtras)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            _arrItems = a_arrItems;
            _lstDepts = a_lstDepts;
            _lstExtras = a_lstExtras;
            Text = _Token.Dictionary.Translate("Items");
            ClientSize = new Size(350, 450);
            tvItems.Name = "tvItems";
            tvItems.Dock = DockStyle.Fill;
            Controls.Add(tvItems);
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            if (_lstDepts == null)
            {
                _lstDepts = new CDeptsList(_Token);
                _lstDepts.LoadFromDB(_Token.iItemId, _Token.iParentItemId, _mdb, _Token.eLang);
            }
            // Extras are read only in ExtrasAndDepts mode; in other modes the tree gets extras
            // only if a list was passed in.
            if (_lstExtras == null && eFormMode == eItemsTreeMode_t.ExtrasAndDepts)
            {
                _lstExtras = new CExtrasList(new CDBInterface(_mdb));
                _lstExtras.LoadFromDB(_Token.iItemId, _Token.eLang);
            }
            // Clearing first lets a second load rebuild the tree rather than add to it.
            tvItems.Nodes.Clear();
            foreach (CDept oDept in _lstDepts.lstDepts)
            {
                TreeNode nDept = tvItems.Nodes.Add(oDept.iDeptId.ToString(), oDept.sDesc);
                if (_lstExtras == null)
                    continue;
                // Each department scans the whole extras list and takes those with its iDeptId; an
                // extra whose department is not in the list appears nowhere.
                foreach (CExtra oExtra in _lstExtras.lstExtras)
                {
                    if (oExtra.iDeptId == oDept.iDeptId)
                        nDept.Nodes.Add(oExtra.iExtraId.ToString(), oExtra.sDesc);
                }
            }
        }
    }
}
