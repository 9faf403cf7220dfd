using EZMiscForms;

namespace MidaLia
{
    /// <summary>The price lists of the room types of the property (ItemPrice), as CSIPriceLine reads them and the replication sends them.</summary>
    public class ItemPriceLists : BCTblGridForm
    {
        public ItemPriceLists(CSettings a_Settings)
            : base(a_Settings.Token, a_Settings.mdb, a_Settings.Token.iItemId, a_Settings.mdb.Translate("ItemPrice", a_Settings.Token.eLang), "ItemPrice", "iLineId", "iSubItemId,iPriceLevel,dtStart,dtEnd,cMidWeek,cWeekEnd,bActive", "iSubItemId,cMidWeek")
        {
            Name = "ItemPriceLists";
        }
    }
}
