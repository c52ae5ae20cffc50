/*
 * Appends lines to a single log file in a folder next to the running assembly. WriteLogHeader must
 * run first: it sets the shared path field, creates the folder if it is missing, and writes a
 * banner that includes the build time read from the executable's PE header. WriteLog then appends
 * one formatted line per call and opens and closes the file each time. Every failure is swallowed,
 * so logging never throws to its callers.
 */
using System;
using System.IO;
using System.Reflection;

namespace InstalledPrograms
{
    internal static class Logger
    {
        /// <summary>
        /// Directory of the executing assembly. It is null until WriteLogHeader runs; while it is
        /// null, Path.Combine in WriteLog throws and the entry is silently dropped.
        /// </summary>
        private static string path;

        internal static void WriteLogHeader()
        {
            try
            {
                string InitMessage = StringResources.GetString(2810) + Environment.NewLine + StringResources.GetString(2942) +
                                     Environment.NewLine + StringResources.GetString(3076) + GetBuildTimestamp()
                                         .ToString(StringResources.GetString(3145)) + StringResources.GetString(3162) +
                                     Environment.NewLine + StringResources.GetString(3199) + Environment.NewLine +
                                     StringResources.GetString(2810);

                path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (!Directory.Exists(Path.Combine(path, StringResources.GetString(3335))))
                {
                    Directory.CreateDirectory(Path.Combine(path, StringResources.GetString(3335)));
                }

                if (Directory.Exists(Path.Combine(path, StringResources.GetString(3335))))
                {
                    string Path1 = Path.Combine(path, StringResources.GetString(3335));
                    Path1 = Path.Combine(Path1, StringResources.GetString(3352));
                    // Opened in append mode, so each run adds to the existing file. The empty line
                    // written first separates one run's banner from the previous run.
                    using (StreamWriter Write = new StreamWriter(Path1, true))
                    {
                        Write.WriteLine("");

                        Write.WriteLine(InitMessage);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        internal static void WriteLog(string ClassName, string FuncName, string LogDescription, LogLevel Lvl)
        {
            try
            {
                if (Directory.Exists(Path.Combine(path, StringResources.GetString(3335))))
                {
                    string Path1 = Path.Combine(path, StringResources.GetString(3335));
                    Path1 = Path.Combine(Path1, StringResources.GetString(3352));

                    using (StreamWriter Write = new StreamWriter(Path1, true))
                    {
                        // The format string receives, as arguments 0 to 4 in order: local time,
                        // level name, class, function and description.
                        Write.WriteLine(StringResources.GetString(3415),
                            DateTime.Now.ToString(), Lvl.ToString(), ClassName, FuncName, LogDescription);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the linker timestamp from the calling assembly's PE file header and converts it to
        /// local time. On any error it falls back to the current time.
        /// </summary>
        public static DateTime GetBuildTimestamp()
        {
            try
            {
                const int PEHeaderOffset = 60;
                const int LinkerTimestampOffset = 8;

                string FilePath = Assembly.GetCallingAssembly().Location;
                byte[] buffer = new byte[2048];

                using (Stream Stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
                {
                    // Only the first 2048 bytes are read. If the PE header offset plus 12 exceeds
                    // that, BitConverter throws and the fallback value is returned.
                    Stream.Read(buffer, 0, 2048);
                }

                // Offset 60 holds the file offset of the PE signature. The timestamp lies 8 bytes
                // past it, after the 4-byte signature, the 2-byte machine field and the 2-byte
                // section count. For a header at 128, the timestamp is read at 136.
                int i = BitConverter.ToInt32(buffer, PEHeaderOffset);

                int SecondsSince1970 = BitConverter.ToInt32(buffer, i + LinkerTimestampOffset);
                DateTime Dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // The stamp counts seconds since the Unix epoch in UTC, so it is added to a UTC
                // base before the conversion to local time.
                Dt = Dt.AddSeconds(SecondsSince1970);
                Dt = Dt.ToLocalTime();

                return Dt;
            }
            catch
            {
                return DateTime.Now;
            }
        }
    }
}
