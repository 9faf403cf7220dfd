// Stand-in for the WCF service reference MidaLia.RptGeneratorSvc (the maker's online report generator), which
// can't be had here. The program's files only import its namespace; it holds the contract's name and nothing else.
namespace MidaLia.RptGeneratorSvc
{
    public interface IRptGeneratorSvc
    {
    }
}
