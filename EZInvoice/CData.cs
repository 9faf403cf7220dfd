namespace EZInvoice
{
    public static class CData
    {
    }
}
