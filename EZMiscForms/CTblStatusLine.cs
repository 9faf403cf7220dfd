using EZdb;

namespace EZMiscForms
{
    /// <summary>A status that a table's rows can have (tblStatus), sent to the online service.</summary>
    public class CTblStatusLine
    {
        public CWebService Service;
        public string sTblName;
        public short iStatusId;
        public string sDesc = "";

        public CTblStatusLine(string a_sTblName)
        {
            sTblName = a_sTblName;
        }

        public int InsUpd(short iItemId)
        {
            return Service.InsUpdTblStatus(iItemId, sTblName, iStatusId, sDesc);
        }
    }
}
