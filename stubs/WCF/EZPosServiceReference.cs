// Stand-in for the WCF service reference MidaLia.CWCF.EZPosServiceReference (the maker's online point-of-sale
// service), which can't be had here. The program's files only import its namespace; it holds the contract's name.
namespace MidaLia.CWCF.EZPosServiceReference
{
    public interface IEZPosService
    {
    }
}
