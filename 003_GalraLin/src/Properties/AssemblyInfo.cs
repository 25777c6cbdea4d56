// Lets the tests reach GalraLin's internal rules (token expiry, persisted account, configuration).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
