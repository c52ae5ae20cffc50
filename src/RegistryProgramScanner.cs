/*
 * Reads program entries from registry keys under the local machine hive, with every key path and
 * value name taken from StringResources. GetInstalledPrograms and IsProgramInstalled both open the
 * key at resource 573 and walk its immediate subkeys, keeping only those that pass
 * IsRegisteredProgramInRK. ListUninstallKeyNames instead opens the key at resource 296 and returns
 * the subkey names of one named group below it. Each internal entry point logs any exception
 * through Logger and returns an empty collection or false rather than throwing, and no state is
 * kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace InstalledPrograms
{
    /// <summary>
    /// RegistryProgramScanner's description.
    /// </summary>
    internal static class RegistryProgramScanner
    {
        /// <summary>
        /// Iterate registry information.
        /// </summary>
        /// <param name="registryKey">The registry key.</param>
        /// <param name="programs">The programs read so far, keyed by display name.</param>
        private static void ReadRegistryInformationInLCM(RegistryKey registryKey, Dictionary<string, InstalledProgram> programs)
        {
            // Fills the caller's dictionary in place. An exception anywhere in the loop ends the
            // scan early, but entries already added stay, and a null registryKey ends up in the
            // catch the same way.
            try
            {
                foreach (string skn in registryKey.GetSubKeyNames())
                {
                    // OpenSubKey yields null for a subkey that no longer exists. A using block
                    // accepts null, and IsRegisteredProgramInRK then fails inside its own try and
                    // reports false, so such a subkey is skipped.
                    using (RegistryKey child = registryKey.OpenSubKey(skn))
                    {
                        if (IsRegisteredProgramInRK(child))
                        {
                            // Each value is cast to string, so a value stored with a non-string
                            // registry type throws here and, through the outer catch, stops the
                            // scan.
                            string installationDate = (string)child.GetValue(StringResources.GetString(1));
                            string version = (string)child.GetValue(StringResources.GetString(24));
                            string uninstallCommand = (string)child.GetValue(StringResources.GetString(53));
                            string displayName = (string)child.GetValue(StringResources.GetString(84));
                            string productGUID = (string)child.GetValue(StringResources.GetString(107));

                            // The filter guarantees displayName is non-empty, so it is a valid
                            // key. When two subkeys share a display name, the first one enumerated
                            // wins and later ones are dropped.
                            if (!programs.ContainsKey(displayName))
                            {
                                // uninstallCommand is non-empty by the same filter, so the Replace
                                // call below never meets a null.
                                programs.Add(
                                    key: displayName,
                                    value: new InstalledProgram()
                                    {
                                        Name = displayName,
                                        UninstallCommand = uninstallCommand.Replace(StringResources.GetString(130), StringResources.GetString(193)),
                                        InstallationDate = installationDate,
                                        Version = version,
                                        ProductGuid = productGUID
                                    });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(StringResources.GetString(212), StringResources.GetString(239), ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Gets the application names.
        /// </summary>
        internal static List<string> ListUninstallKeyNames()
        {
            // Created outside the try so the caller always receives a list, empty if the key is
            // missing or reading fails.
            List<string> applicationNames = new List<string>();

            try
            {
                // OpenSubKey returns null when the key is absent; GetApplicationGroupNames handles
                // that case.
                using (RegistryKey lKm = Registry.LocalMachine.OpenSubKey(StringResources.GetString(296)))
                {
                    // The group lookup returns a new list, so this just copies its names into the
                    // result.
                    applicationNames.AddRange(GetApplicationGroupNames(lKm));
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(StringResources.GetString(355), StringResources.GetString(394), ex.Message, LogLevel.Error);
            }

            return applicationNames;
        }

        /// <summary>
        /// Gets the subkey names of the application group under root.
        /// </summary>
        private static List<string> GetApplicationGroupNames(RegistryKey root)
        {
            try
            {
                // Null means the parent key was absent, so the answer is an empty list rather than
                // an error.
                if (root is null) return new List<string>();
                if (IsApplicationGroup(StringResources.GetString(461), root))
                {
                    // If the subkey disappears between the check and this open, group is null and
                    // GetRelatedApplicationNames throws, which the catch turns into an empty list.
                    using (RegistryKey group = root.OpenSubKey(StringResources.GetString(461)))
                    {
                        return GetRelatedApplicationNames(group);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(StringResources.GetString(212), StringResources.GetString(239), ex.Message, LogLevel.Error);
            }

            return new List<string>();
        }

        /// <summary>
        /// Looks only at root's immediate subkey names, comparing each to subKey with default
        /// string equality.
        /// </summary>
        private static bool IsApplicationGroup(string subKey, RegistryKey root)
        {
            if (root.GetSubKeyNames().Contains(subKey))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Copies the subkey names in the order the registry returns them. A key with no subkeys
        /// gives an empty list.
        /// </summary>
        private static List<string> GetRelatedApplicationNames(RegistryKey registryKey)
        {
            List<string> result = new List<string>();

            foreach (var item in registryKey.GetSubKeyNames())
            {
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Stops at the first accepted subkey whose display name equals displayName exactly. A null
        /// registryKey or any read failure is logged and reported as false.
        /// </summary>
        private static bool HasProgramWithDisplayName(RegistryKey registryKey, string displayName)
        {
            try
            {
                foreach (string skn in registryKey.GetSubKeyNames())
                {
                    using (RegistryKey child = registryKey.OpenSubKey(skn))
                    {
                        if (IsRegisteredProgramInRK(child))
                        {
                            string displayNameBuffer = (string)child.GetValue(StringResources.GetString(84));

                            if (displayNameBuffer == displayName)
                                return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(StringResources.GetString(212), StringResources.GetString(516), ex.Message, LogLevel.Error);
            }

            return false;
        }

        /// <summary>
        /// Determines whether a filtered program with the display name is installed.
        /// </summary>
        /// <param name="displayName">The display name.</param>
        /// <returns></returns>
        internal static bool IsProgramInstalled(string displayName)
        {
            try
            {
                // When the key is missing, lKm is null, and HasProgramWithDisplayName turns that
                // into false through its own catch.
                using (RegistryKey lKm = Registry.LocalMachine.OpenSubKey(StringResources.GetString(573)))
                {
                    if (HasProgramWithDisplayName(lKm, displayName))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(StringResources.GetString(212), StringResources.GetString(676), ex.Message, LogLevel.Error);
            }
            return false;
        }

        /// <summary>
        /// Gets the filtered installed programs, keyed by display name.
        /// </summary>
        /// <returns></returns>
        internal static Dictionary<string, InstalledProgram> GetInstalledPrograms()
        {
            // Created before the try so that a failure still returns a usable, possibly partial,
            // dictionary.
            Dictionary<string, InstalledProgram> programs = new Dictionary<string, InstalledProgram>();
            try
            {
                // This is the same key that IsProgramInstalled opens, so both apply the same
                // filter to the same set of subkeys.
                using (RegistryKey lKm = Registry.LocalMachine.OpenSubKey(StringResources.GetString(573)))
                {
                    ReadRegistryInformationInLCM(lKm, programs);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(StringResources.GetString(212), StringResources.GetString(721), ex.Message, LogLevel.Error);
            }
            return programs;
        }

        /// <summary>
        /// Determines whether [is file structure form i RK] [the specified registry key].
        /// </summary>
        /// <param name="registryKey">The registry key.</param>
        /// <returns></returns>
        private static bool IsRegisteredProgramInFss(RegistryKey registryKey)
        {
            try
            {
                string displayName = (string)registryKey.GetValue(StringResources.GetString(84));
                string uninstallCommand = (string)registryKey.GetValue(StringResources.GetString(53));
                string parentKeyName = (string)registryKey.GetValue(StringResources.GetString(786));

                object sci = registryKey.GetValue(StringResources.GetString(809));

                string releaseType = (string)registryKey.GetValue(StringResources.GetString(840));
                string publisher = (string)registryKey.GetValue(StringResources.GetString(875));

                if (!string.IsNullOrEmpty(displayName)) // Not null.
                {
                    if (!string.IsNullOrEmpty(uninstallCommand)) // Not null.
                    {
                        if (string.IsNullOrEmpty(parentKeyName)) // Value cannot exist.
                        {
                            if (string.IsNullOrEmpty(releaseType)) // Value cannot exist.
                            {
                                return sci == null; // Value must not exist.
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(StringResources.GetString(212), StringResources.GetString(894), ex.Message, LogLevel.Error);
            }

            return false;
        }

        /// <summary>
        /// Determines whether [is registration program form i RK] [the specified registry key].
        /// </summary>
        /// <param name="registryKey">The registry key.</param>
        /// <returns></returns>
        private static bool IsRegisteredProgramInRK(RegistryKey registryKey)
        {
            try
            {
                // All six values are read before any test. A non-string value under one of the
                // cast names throws, and the key is then rejected through the catch.
                string displayName = (string)registryKey.GetValue(StringResources.GetString(84));
                string uninstallCommand = (string)registryKey.GetValue(StringResources.GetString(53));
                string parentKeyName = (string)registryKey.GetValue(StringResources.GetString(786));
                object sci = registryKey.GetValue(StringResources.GetString(809));
                string releaseType = (string)registryKey.GetValue(StringResources.GetString(840));
                string publisher = (string)registryKey.GetValue(StringResources.GetString(875));

                if (!string.IsNullOrEmpty(displayName)) // Not null.
                {
                    // A key passes this step only if its uninstall command is non-empty, its
                    // parent key name and release type are empty or absent, and the resource 809
                    // value is absent. sci is tested against null because it is read without a
                    // cast.
                    if (!string.IsNullOrEmpty(uninstallCommand) && string.IsNullOrEmpty(parentKeyName) && string.IsNullOrEmpty(releaseType) && sci == null)
                    {
                        // The last test needs the publisher to equal one fixed resource string
                        // exactly. For example, a key with a display name and an uninstall command
                        // but no publisher value returns false.
                        return publisher == StringResources.GetString(927);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(StringResources.GetString(212), StringResources.GetString(966), ex.Message, LogLevel.Error);
            }

            // Reached for every key that fails a test before the publisher check, and after any
            // logged exception.
            return false;
        }
    }
}
