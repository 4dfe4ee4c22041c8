using System.Runtime.CompilerServices;

// The service program switches the library's debug checks (DebugHelper) and the tests reach the
// server's sessions, both internal to the library.
[assembly: InternalsVisibleTo("TalbeVia.ServerService")]
[assembly: InternalsVisibleTo("TalbeVia.Tests")]
