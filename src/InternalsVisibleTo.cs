// The tests read the socket commands and NetworkTools, which are internal to the game's assembly.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
