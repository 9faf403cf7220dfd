namespace MidaLia.MyClasses
{
    /// <summary>The key of a code's description in CMetaData: the property, the kind of code and the code.</summary>
    public class CMetaDataKey
    {
        public short iItemId;
        public eMetaData_EntityType_t eMetaData_EntityType;
        public int iKey;

        public CMetaDataKey()
        {
        }

        public CMetaDataKey(short a_iItemId, eMetaData_EntityType_t a_eMetaData_EntityType, int a_iKey)
        {
            iItemId = a_iItemId;
            eMetaData_EntityType = a_eMetaData_EntityType;
            iKey = a_iKey;
        }

        public override string ToString()
        {
            return iItemId.ToString() + "_" + eMetaData_EntityType.ToString() + "_" + iKey.ToString();
        }
    }
}
