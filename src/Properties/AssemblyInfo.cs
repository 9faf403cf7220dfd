using System.Runtime.CompilerServices;

// the tests reach the program's own internal classes (e.g. the tax documents of MidaLia.MyClasses)
[assembly: InternalsVisibleTo("MidaLia.Tests")]
