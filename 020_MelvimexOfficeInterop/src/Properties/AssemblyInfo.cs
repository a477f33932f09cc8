using System.Runtime.CompilerServices;

// The interop services are internal; the tests build them directly.
[assembly: InternalsVisibleTo("Melvimex.Tests")]
