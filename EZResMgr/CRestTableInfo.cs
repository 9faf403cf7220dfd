namespace EZResMgr
{
    /// <summary>The state of a restaurant table as its text (RestaurantTblsStatus.sValue) holds it.</summary>
    public class CRestTableInfo
    {
        private string _sValue = "";

        public void FromString(string sValue)
        {
            _sValue = sValue ?? "";
        }

        public override string ToString()
        {
            return _sValue;
        }
    }
}
