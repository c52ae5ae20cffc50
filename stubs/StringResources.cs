// Stand-in for the program's hidden string table. The real strings stay hidden: GetString returns
// the id's own digits, so GetString(573) is "573". It holds no real text and decodes nothing.
using System.Globalization;

namespace InstalledPrograms
{
    /// <summary>
    /// Stand-in for the hidden string table: each id reads as its own digits.
    /// </summary>
    internal static class StringResources
    {
        /// <summary>
        /// Returns the id in the invariant culture, in place of the hidden string.
        /// </summary>
        internal static string GetString(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
