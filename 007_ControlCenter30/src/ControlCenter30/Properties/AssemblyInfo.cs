using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ControlCenter30.Tests")]
