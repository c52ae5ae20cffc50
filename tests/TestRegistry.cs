using System;
using System.IO;
using Microsoft.Win32;

namespace InstalledPrograms.Tests
{
    /// <summary>
    /// Points Mono's machine registry at one fresh temp folder, once per run, before any test
    /// touches the registry.
    /// </summary>
    internal static class TestRegistry
    {
        static TestRegistry()
        {
            string Folder = Path.Combine(Path.GetTempPath(), "installedprograms-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Folder);
        }

        /// <summary>
        /// The local machine root, read only after the registry folder is set.
        /// </summary>
        internal static RegistryKey LocalMachine
        {
            get { return Registry.LocalMachine; }
        }
    }
}
