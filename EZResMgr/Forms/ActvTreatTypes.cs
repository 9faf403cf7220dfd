/*
 * Sets up the shared grid form on ActvTreatTypes: key iTreatId, columns sDesc, sColor, iDeptId and
 * bActive, for the session's property, under the translated table name.
 */
using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr.Forms
{
    /// <summary>The treatments of the activities (ActvTreatTypes, by iTreatId).</summary>
    public class ActvTreatTypes : BCTblGridForm
    {
        public ActvTreatTypes(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iItemId, a_Token.Dictionary.Translate("ActvTreatTypes"), "ActvTreatTypes", "iTreatId", "sDesc,sColor,iDeptId,bActive", "sDesc")
        {
        }
    }
}
