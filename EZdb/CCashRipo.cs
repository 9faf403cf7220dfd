using System.Collections;
using EZCommon;
using EZMisc;

namespace EZdb
{
    /// <summary>The cash register's repositories of the properties that the station serves (CItemCashRepo by iItemId), made when first asked for.</summary>
    public class CCashRipo
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        private Hashtable _lst = new Hashtable();

        public CCashRipo(CInfoToken a_Token, CMdb a_mdb, eLang_t eLang)
        {
            _Token = a_Token;
            _mdb = a_mdb;
        }

        public object this[short iItemId]
        {
            get
            {
                if (!_lst.ContainsKey(iItemId))
                {
                    CItem oItem = _Token.GetItem(iItemId);
                    _lst[iItemId] = new CItemCashRepo(_Token, _mdb, iItemId, oItem == null ? _Token.iParentItemId : oItem.iParentItemId);
                }
                return _lst[iItemId];
            }
        }
    }
}
