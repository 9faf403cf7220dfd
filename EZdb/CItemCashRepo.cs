using System.Collections;
using EZBrain;
using EZCommon;
using EZMisc;

namespace EZdb
{
    /// <summary>What the cash register of a property keeps at hand: its departments, its extras and its cleaning kinds.</summary>
    public class CItemCashRepo
    {
        public CDeptsList DeptsList;
        public CExtrasList ExtrasList;
        public ArrayList lstCleanings = new ArrayList();

        public CItemCashRepo(CInfoToken Token, CMdb mdb, short iItemId, short iParentItemId)
        {
            DeptsList = new CDeptsList(Token);
            DeptsList.LoadFromDB(iItemId, iParentItemId, mdb, Token.eLang);
            ExtrasList = new CExtrasList(new CDBInterface(mdb), iItemId, iParentItemId, Token.eLang);
        }
    }
}
