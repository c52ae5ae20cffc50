/*
 * Writes entries under S(573) in the shared temp registry through AddEntry, then checks what
 * RegistryProgramScanner lists, looks up or names. The entries are never removed, so every test
 * that touches the uninstall key uses its own name prefix and asserts only on its own entries.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace InstalledPrograms.Tests
{
    /// <summary>
    /// Reads entries that each test writes under the uninstall key of the temp registry.
    /// </summary>
    public class RegistryProgramScannerTests
    {
        private static string S(int id)
        {
            return StringResources.GetString(id);
        }

        /// <summary>
        /// Writes one entry under the uninstall key; a null value is left out.
        /// </summary>
        private static void AddEntry(string name, string displayName, string command, string publisher,
            int extraValueId = -1)
        {
            // The name becomes the subkey name, while the scanner keys its results by the display
            // name, which the duplicate test relies on.
            using (RegistryKey Entry = TestRegistry.LocalMachine.CreateSubKey(S(573) + "/" + name))
            {
                if (displayName != null) Entry.SetValue(S(84), displayName);
                if (command != null) Entry.SetValue(S(53), command);
                if (publisher != null) Entry.SetValue(S(875), publisher);
                // The default of -1 writes nothing; 786, 840 and 809 each add a value "1" that is
                // expected to hide an otherwise listed entry.
                if (extraValueId >= 0) Entry.SetValue(S(extraValueId), "1");
            }
        }

        [Fact]
        public void GetInstalledPrograms_ListsOnlyVisibleEntriesOfThePublisher()
        {
            // The quoted path holds S(130) so that the change to S(193) in the listed command can
            // be checked below.
            string Command = "\"/opt/app/" + S(130) + S(2366) + "\" /x";
            AddEntry("filter-ok", "filter-ok", Command, S(927));
            // Each of these entries lacks exactly one thing: a display name, a command, a matching
            // publisher (a trailing "x" is enough to fail) or any publisher, or it carries one of
            // the hiding values.
            AddEntry("filter-noname", null, Command, S(927));
            AddEntry("filter-nocommand", "filter-nocommand", null, S(927));
            AddEntry("filter-otherpublisher", "filter-otherpublisher", Command, S(927) + "x");
            AddEntry("filter-nopublisher", "filter-nopublisher", Command, null);
            AddEntry("filter-parent", "filter-parent", Command, S(927), 786);
            AddEntry("filter-release", "filter-release", Command, S(927), 840);
            AddEntry("filter-system", "filter-system", Command, S(927), 809);

            Dictionary<string, InstalledProgram> Programs = RegistryProgramScanner.GetInstalledPrograms();

            Assert.Contains("filter-ok", Programs.Keys);
            // Entries left by other tests may appear, so only names with the filter- prefix are
            // checked.
            foreach (string Key in Programs.Keys)
            {
                Assert.False(Key.StartsWith("filter-") && Key != "filter-ok", Key + " should be hidden");
            }

            // The swap touches only the file name inside the quotes, so "/opt/app/" and the
            // trailing /x are kept.
            Assert.Equal("\"/opt/app/" + S(193) + S(2366) + "\" /x", Programs["filter-ok"].UninstallCommand);
        }

        [Fact]
        public void GetInstalledPrograms_KeepsTheFirstEnumeratedOfTwoEntriesWithOneName()
        {
            AddEntry("dup-one", "dup", "\"/one\"", S(927));
            AddEntry("dup-two", "dup", "\"/two\"", S(927));

            string First;
            using (RegistryKey Uninstall = TestRegistry.LocalMachine.OpenSubKey(S(573)))
            {
                // The winner follows GetSubKeyNames order, so the expected command comes from that
                // same enumeration instead of assuming creation order.
                First = Uninstall.GetSubKeyNames().First(Name => Name == "dup-one" || Name == "dup-two");
            }

            Assert.Equal(First == "dup-one" ? "\"/one\"" : "\"/two\"",
                RegistryProgramScanner.GetInstalledPrograms()["dup"].UninstallCommand);
        }

        [Fact]
        public void IsProgramInstalled_TrueForAListedEntryFalseForAHiddenOne()
        {
            AddEntry("installed-shown", "installed-shown", "\"/a\"", S(927));
            AddEntry("installed-hidden", "installed-hidden", "\"/a\"", S(927), 809);

            // The lookup is by display name and must apply the same hiding as the listing, so the
            // 809 entry is reported as not installed.
            Assert.True(RegistryProgramScanner.IsProgramInstalled("installed-shown"));
            Assert.False(RegistryProgramScanner.IsProgramInstalled("installed-hidden"));
        }

        [Fact]
        public void ListUninstallKeyNames_ListsTheGroupsSubkeysOrNoneWithoutTheGroup()
        {
            // S(296) exists without its S(461) child, and the call must return an empty list
            // rather than fail.
            TestRegistry.LocalMachine.CreateSubKey(S(296)).Close();
            Assert.Empty(RegistryProgramScanner.ListUninstallKeyNames());

            TestRegistry.LocalMachine.CreateSubKey(S(296) + "/" + S(461) + "/alpha").Close();
            TestRegistry.LocalMachine.CreateSubKey(S(296) + "/" + S(461) + "/beta").Close();

            List<string> Names = RegistryProgramScanner.ListUninstallKeyNames();
            // Sorted because the order of the subkeys is not asserted.
            Names.Sort();
            Assert.Equal(new[] { "alpha", "beta" }, Names);
        }
    }
}
