using System;
using System.Data;
using System.Text;
using System.Xml;
using EZMisc;
using EZMiscForms;

namespace EZResMgr
{
    /// <summary>The orders report of a period (dtStart-dtEnd): the rows that the screen's filters leave, in its sort, as XML.</summary>
    public class CXmlRpt_RptOrders : BCXmlRptFactory
    {
        public DateTime dtStart;
        public DateTime dtEnd;

        public override string sXml(CInfoToken _Token, string sRptName_UseForSourceName, string a_sRptName, DataSet ds, DataSet dsData_Prev,
            ref DataView dvData, ref string sFilter, ref string sSort,
            Array abUseFilter, Array asFilterName, Array asFilterValue, Array abZeroExists, bool bDetailedRpt)
        {
            return sXmlOfRows(_Token, a_sRptName, ds, ref dvData, ref sFilter, ref sSort, abUseFilter, asFilterName, asFilterValue, abZeroExists,
                "<dtStart>" + dtStart.ToString("dd/MM/yyyy") + "</dtStart><dtEnd>" + dtEnd.ToString("dd/MM/yyyy") + "</dtEnd>");
        }

        /// <summary>
        /// Filters ds's first table by the filters in use (a value above 0 keeps the rows whose column has it, one less where
        /// the filter's list starts at zero) and sorts it; gives NewDataSet with the report's name, language, time, sHeaderXml,
        /// and a Table element a row.
        /// </summary>
        public static string sXmlOfRows(CInfoToken _Token, string a_sRptName, DataSet ds, ref DataView dvData, ref string sFilter, ref string sSort,
            Array abUseFilter, Array asFilterName, Array asFilterValue, Array abZeroExists, string sHeaderXml)
        {
            DataView dv = ds.Tables[0].DefaultView;
            sFilter = "";
            for (int i = 0; abUseFilter != null && i < abUseFilter.Length; i++)
            {
                if (!Convert.ToBoolean(abUseFilter.GetValue(i)))
                    continue;
                int nFilter;
                if (!int.TryParse(Convert.ToString(asFilterValue.GetValue(i)), out nFilter) || nFilter <= 0)
                    continue;
                string sName = Convert.ToString(asFilterName.GetValue(i));
                if (!ds.Tables[0].Columns.Contains(sName))
                    continue;
                if (sFilter.Length > 0)
                    sFilter += " and ";
                sFilter += sName + "=" + (Convert.ToBoolean(abZeroExists.GetValue(i)) ? nFilter - 1 : nFilter).ToString();
            }
            dv.RowFilter = sFilter;
            try { dv.Sort = sSort; }
            catch { dv.Sort = ""; }
            dvData = dv;

            StringBuilder sb = new StringBuilder("<NewDataSet>");
            sb.Append("<sRptName>" + System.Security.SecurityElement.Escape(a_sRptName) + "</sRptName>");
            sb.Append("<iLang>" + ((int)_Token.eLang).ToString() + "</iLang>");
            sb.Append("<sdtNow>" + DateTime.Now.ToString("dd/MM/yyyy HH:mm") + "</sdtNow>");
            sb.Append(sHeaderXml);
            foreach (DataRowView drv in dv)
            {
                sb.Append("<Table>");
                foreach (DataColumn col in ds.Tables[0].Columns)
                {
                    string sName = XmlConvert.EncodeLocalName(col.ColumnName);
                    sb.Append("<" + sName + ">" + System.Security.SecurityElement.Escape(Convert.ToString(drv[col.ColumnName])) + "</" + sName + ">");
                }
                sb.Append("</Table>");
            }
            sb.Append("</NewDataSet>");
            return sb.ToString();
        }
    }
}
