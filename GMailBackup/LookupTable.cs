/*
 * Holds one shared static string-to-integer map, which stays null until other code assigns it.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal class LookupTable {
    #region Methods

    internal static Dictionary<string, int> Entries;
    #endregion
}
