// The tests reach the program's internal classes (the boards, ...) directly.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MidaLia.Tests")]
