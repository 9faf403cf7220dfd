using System;
using System.Data;
using EZdb;
using EZMisc;

namespace EZMiscForms
{
    /// <summary>A report that turns its rows (a DataSet, filtered and sorted as the screen asks) into the XML that its XSL sheet shows.</summary>
    public abstract class BCXmlRptFactory
    {
        protected CMdb _mdb;
        public eRptHeader_t eRptHeader = eRptHeader_t.eHeader_Full;
        public short iItemId;
        public short iInvoiceItemId;

        public CMdb mdb
        {
            get { return _mdb; }
            set { _mdb = value; }
        }

        public abstract string sXml(CInfoToken _Token, string sRptName_UseForSourceName, string a_sRptName, DataSet ds, DataSet dsData_Prev,
            ref DataView dvData, ref string sFilter, ref string sSort,
            Array abUseFilter, Array asFilterName, Array asFilterValue, Array abZeroExists, bool bDetailedRpt);
    }
}
