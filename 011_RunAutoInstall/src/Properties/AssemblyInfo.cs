using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("RunAutoInstall.Tests")]
