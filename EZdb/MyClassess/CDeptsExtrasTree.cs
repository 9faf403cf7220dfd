namespace EZdb.MyClassess
{
    public class CDeptsExtrasTree
    {
    }
}
