namespace MidaLia.MyClasses
{
    /// <summary>The figures of the property owner's statement that a room may fix by hand (ParamsLong "FixedField_..." of the room).</summary>
    public enum eFixedField_t
    {
        Lina_amount = 0,
        PropOwner_Amount = 1,
        Galvarex_amount = 2,
        Management = 3
    }
}
