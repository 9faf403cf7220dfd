/*
 * Shows the property's agents (the Agents table, keyed by iAgentId) as a grid form built on
 * BCTblGridForm.
 */
using EZMiscForms;

namespace MidaLia
{
    /// <summary>The agents of the property (Agents).</summary>
    public class frmAgents : BCTblGridForm
    {
        /// <summary>
        /// Rows are taken for the token's iItemId. The title is frmAgents translated into the
        /// token's language.
        /// </summary>
        public frmAgents(CSettings a_Settings)
            : base(a_Settings.Token, a_Settings.mdb, a_Settings.Token.iItemId, a_Settings.mdb.Translate("frmAgents", a_Settings.Token.eLang), "Agents", "iAgentId", "sDesc,sName,iAgentType,cCommissionPercent,iPriceLevel", "sDesc")
        {
            Name = "frmAgents";
        }
    }
}
