using System.Runtime.CompilerServices;

// the tests point the settings at a folder of their own
[assembly: InternalsVisibleTo("Evderen.PExplorer.Tests")]
