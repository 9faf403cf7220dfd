using System.Xml;
using EZCommon;
using EZdb;

namespace EZBrain
{
    /// <summary>The header of a property's forms: its name (in the form's language, ItemsLang, else Items) and its address and telephone (the params InvoiceSelfAddress, sTel1).</summary>
    public class CItemResFormHeader
    {
        private CDBInterface _DB;
        private string _sItemName = "";
        private string _sAddress = "";
        private string _sTel = "";

        public CItemResFormHeader(BCDBInterface a_DB)
        {
            _DB = (CDBInterface)a_DB;
        }

        public bool LoadFromDB(short iItemId, short iLang, short iCatId)
        {
            CMdb mdb = _DB.mdb;
            _sItemName = mdb.ExecuteScaler("SELECT sName FROM ItemsLang WHERE iItemId = " + iItemId.ToString() + " AND iLang = " + iLang.ToString());
            if (string.IsNullOrEmpty(_sItemName))
                _sItemName = mdb.ItemName(iItemId);
            _sAddress = mdb.GetParam(iItemId, "InvoiceSelfAddress") ?? "";
            _sTel = mdb.GetParam(iItemId, "sTel1") ?? "";
            return true;
        }

        /// <summary>The header as the forms' XML holds it: &lt;ResFormHeader&gt; with sItemName, sAddress, sTel.</summary>
        public string sXml()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement root = xmlDoc.CreateElement("ResFormHeader");
            xmlDoc.AppendChild(root);
            foreach (string[] a in new string[][] { new[] { "sItemName", _sItemName }, new[] { "sAddress", _sAddress }, new[] { "sTel", _sTel } })
            {
                XmlElement child = xmlDoc.CreateElement(a[0]);
                child.InnerText = a[1] ?? "";
                root.AppendChild(child);
            }
            return root.OuterXml;
        }
    }
}
