namespace MidaLia.MyClasses
{
    /// <summary>The kinds of code whose descriptions CMetaData looks up for the report columns.</summary>
    public enum eMetaData_EntityType_t
    {
        Client = 0,
        Agent,
        Company,
        Advertiser,
        Clerk,
        Dept,
        Extra,
        SubItem,
        Room,
        RoomStatus,
        Status,
        BoardBase,
        OrderLineType,
        SalesSegment,
        SelfCust_0,
        SelfCust_1,
        SelfCust_2
    }
}
