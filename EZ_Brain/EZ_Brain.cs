// The namespace EZ_Brain, which src/Program.cs imports (using EZ_Brain;). None of the types that the program uses is
// known to be in it, so it holds none; it is declared so that the import resolves.
namespace EZ_Brain
{
}
