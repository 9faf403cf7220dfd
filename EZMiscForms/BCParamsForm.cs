using System.Data;
using EZdb;
using EZMisc;

namespace EZMiscForms
{
    /// <summary>
    /// A parameters screen: the settings sParams (Params, or ParamsLong where bLong) of a property, one a row, each with
    /// its value, kept on Save. A setting left empty that was never set stays unset.
    /// </summary>
    public class BCParamsForm : BCTblGridForm
    {
        private string[] _asParams;
        private bool _bLong;

        public BCParamsForm(CInfoToken a_Token, CMdb a_mdb, short a_iItemId, string sTitle, string sParams, bool a_bLong = false)
            : base(a_Token, a_mdb, a_iItemId, sTitle, a_bLong ? "ParamsLong" : "Params", "sParam", "sValue", "")
        {
            _asParams = sParams.Split(',');
            _bLong = a_bLong;
            gvRows.AllowUserToDeleteRows = false;
            btAdd.Visible = false;
        }

        public override void Fill()
        {
            dtRows = new DataTable();
            dtRows.Columns.Add("sParam");
            dtRows.Columns.Add("sValue");
            foreach (string sParam in _asParams)
                dtRows.Rows.Add(sParam, _bLong ? _mdb.GetParamLong(_iItemId, sParam) : _mdb.GetParam(_iItemId, sParam));
            dtRows.AcceptChanges();
            gvRows.DataSource = dtRows;
            gvRows.Columns["sParam"].ReadOnly = true;
        }

        public override bool Save()
        {
            gvRows.EndEdit();
            BindingContext[dtRows].EndCurrentEdit();
            bool bRes = true;
            foreach (DataRow dr in dtRows.Rows)
                if (dr.RowState == DataRowState.Modified)
                    bRes &= _bLong ? _mdb.SetParamLong(_iItemId, dr["sParam"].ToString(), dr["sValue"].ToString()) : _mdb.SetParam(_iItemId, dr["sParam"].ToString(), dr["sValue"]);
            return bRes;
        }
    }
}
