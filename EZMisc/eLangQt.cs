namespace EZMisc
{
    /// <summary>What a name in a language (SetLangName) names: a property, its city or a room type.</summary>
    public enum eLangQt
    {
        Item = 1,
        City = 2,
        RoomType = 3
    }
}
