using System;
using System.Data;

namespace EZdb
{
    /// <summary>A named parameter of a query that CMdb runs (ExecuteNonQuery, Fill).</summary>
    public class EzSqlParam
    {
        public SqlDbType eType;
        public object oValue;
        public string sName;

        public EzSqlParam(SqlDbType a_eType, object a_oValue, string a_sName)
        {
            eType = a_eType;
            oValue = a_oValue;
            sName = a_sName;
        }
    }
}
