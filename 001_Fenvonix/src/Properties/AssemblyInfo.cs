using System.Runtime.CompilerServices;

// The tests (tests/Fenvonix.Tests.csproj) call the program's internal classes (MathUtil, FnPrice, ...).
[assembly: InternalsVisibleTo("Fenvonix.Tests")]
