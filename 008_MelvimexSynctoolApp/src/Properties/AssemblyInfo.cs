using System.Runtime.CompilerServices;

// The silent mode's tests reach its internal classes.
[assembly: InternalsVisibleTo("Melvimex.Tests")]
