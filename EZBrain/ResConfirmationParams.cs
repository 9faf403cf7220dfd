using System.Xml;
using EZCommon;
using EZdb;

namespace EZBrain
{
    /// <summary>The settings of a property's confirmations and forms: its logo (ParamsLong "sLogoPath") and where the logo stands (param "sLogoLocation").</summary>
    public class ResConfirmationParams
    {
        public string sLogoPath = "";
        public string sLogoLocation = "";

        public void Fill(BCDBInterface DB, short iItemId, short iItemBranchId)
        {
            CMdb mdb = ((CDBInterface)DB).mdb;
            string sPrefix = iItemBranchId > 0 ? "BR." + iItemBranchId.ToString() + "_" : "";
            sLogoPath = mdb.GetParamLong(iItemId, "sLogoPath" + sPrefix);
            sLogoLocation = mdb.GetParam(iItemId, "sLogoLocation" + sPrefix) ?? "";
        }

        /// <summary>Adds the logo (sLogoPath, sLogoLocation) to a report's XML, under xnParent.</summary>
        public void Xml(ref XmlDocument doc, ref XmlElement xnParent, short iLang, short iItemBranchId)
        {
            foreach (string[] a in new string[][] { new string[] { "sLogoPath", sLogoPath }, new string[] { "sLogoLocation", sLogoLocation } })
            {
                XmlElement el = doc.CreateElement(a[0]);
                el.AppendChild(doc.CreateTextNode(a[1] ?? ""));
                xnParent.AppendChild(el);
            }
        }
    }
}
