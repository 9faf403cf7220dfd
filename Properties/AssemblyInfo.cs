// The tests reach the program's internal classes (the boards, the tax documents, ...) directly.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MidaLia.Tests")]
