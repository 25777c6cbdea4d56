// Lets the tests reach the facade's own test support (TestEnv, the simulation broker) and the broker choice.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
