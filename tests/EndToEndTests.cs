using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace InstalledPrograms.Tests
{
    /// <summary>
    /// Runs the built exe as its own process from a copy of its output folder, against the temp
    /// registry.
    /// </summary>
    public class EndToEndTests
    {
        private static string S(int id)
        {
            return StringResources.GetString(id);
        }

        /// <summary>
        /// Starts the exe and waits for it; it kills itself, so its exit code is no result.
        /// </summary>
        private static void RunProgram(string appDir)
        {
            string Exe = Path.Combine(appDir, "InstalledPrograms.exe");
            bool OnWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
            ProcessStartInfo Start = new ProcessStartInfo(OnWindows ? Exe : "mono", OnWindows ? "" : "\"" + Exe + "\"");
            Start.UseShellExecute = false;
            using (Process Program = Process.Start(Start))
            {
                Assert.True(Program.WaitForExit(60000), "the program did not end");
            }
        }

        /// <summary>
        /// The log entries written after the last header.
        /// </summary>
        private static string[] LastRunEntries(string appDir)
        {
            string[] Lines = File.ReadAllLines(Path.Combine(appDir, S(3335), S(3352)));
            int HeaderEnd = Array.LastIndexOf(Lines, S(2810));
            Assert.True(HeaderEnd > 0, "the log has no header");
            return Lines.Skip(HeaderEnd + 1).ToArray();
        }

        [Fact]
        public void StartsTheSetupWithTheRegisteredArgumentsOrLogsTheMissingFile()
        {
            // The command's path must hold neither the swapped file name nor the marker.
            string Work;
            do
            {
                Work = Path.Combine(Path.GetTempPath(), "installedprograms-e2e-" + Guid.NewGuid().ToString("N"));
            }
            while (Work.Contains(S(130)) || Work.Contains(S(2366)));

            string AppDir = Path.Combine(Work, "app");
            Directory.CreateDirectory(AppDir);
            string Output = (string)typeof(EndToEndTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .First(a => a.Key == "ProgramOutput").Value;
            foreach (string File1 in Directory.GetFiles(Output))
            {
                File.Copy(File1, Path.Combine(AppDir, Path.GetFileName(File1)));
            }

            string Setup = Path.Combine(Work, S(193) + S(2366));
            string ArgsFile = Path.Combine(Work, "args.txt");
            File.WriteAllText(Setup, "#!/bin/sh\necho \"$*\" > \"" + ArgsFile + ".tmp\" && mv \"" + ArgsFile + ".tmp\" \"" + ArgsFile + "\"\n");
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                Process.Start("chmod", "+x \"" + Setup + "\"").WaitForExit();
            }

            using (RegistryKey Entry = TestRegistry.LocalMachine.CreateSubKey(S(573) + "/e2e-product"))
            {
                Entry.SetValue(S(84), S(1068));
                Entry.SetValue(S(53), "\"" + Path.Combine(Work, S(130) + S(2366)) + "\" /uninstall /quiet");
                Entry.SetValue(S(875), S(927));
                Entry.Flush();
            }

            // (a) The setup is started with the registered arguments; the program ends right after.
            RunProgram(AppDir);
            for (int i = 0; i < 100 && !File.Exists(ArgsFile); i++)
            {
                Thread.Sleep(100);
            }

            Assert.Equal("/uninstall /quiet", File.ReadAllText(ArgsFile).Trim());
            Assert.Equal(new[] { S(3415) }, LastRunEntries(AppDir));

            // (b) Without the setup file nothing starts, and the error entry stands between the
            // starting and exiting entries.
            File.Delete(Setup);
            File.Delete(ArgsFile);
            RunProgram(AppDir);

            Assert.False(File.Exists(ArgsFile));
            Assert.Equal(new[] { S(3415), S(3415), S(3415) }, LastRunEntries(AppDir));
            Directory.Delete(Work, true);
        }
    }
}
