namespace EZdb.MyClassess
{
    public class CDeptsExtrasTree_Node
    {
    }
}
