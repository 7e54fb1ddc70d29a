using System.Runtime.CompilerServices;

// The tests (tests/Fenvonix.Tests.csproj) call the point client's sign (PhpBridgeDialog.GetUserSign).
[assembly: InternalsVisibleTo("Fenvonix.Tests")]
