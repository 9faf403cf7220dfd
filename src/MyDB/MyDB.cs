// The namespace MidaLia.MyDB, which src/Program.cs imports (using MidaLia.MyDB;). None of the types that the program uses
// is known to be in it, so it holds none; it is declared so that the import resolves.
namespace MidaLia.MyDB
{
}
