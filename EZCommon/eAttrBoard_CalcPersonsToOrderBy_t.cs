namespace EZCommon
{
    /// <summary>How the attractions board counts the persons of an order: by its largest extra line (Max), or by the largest sum of a department (Count).</summary>
    public enum eAttrBoard_CalcPersonsToOrderBy_t
    {
        Max = 0,
        Count = 1
    }
}
