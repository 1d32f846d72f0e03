using System.Runtime.CompilerServices;

// the tests read the FavoritesAPI classes and the settings
[assembly: InternalsVisibleTo("Evderen.PExplorer.Tests")]
