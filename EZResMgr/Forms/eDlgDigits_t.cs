namespace EZResMgr.Forms
{
    /// <summary>What the calculator takes: whole numbers (Digits).</summary>
    public enum eDlgDigits_t
    {
        Digits = 0
    }
}
