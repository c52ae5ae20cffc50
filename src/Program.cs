/*
 * Looks up the uninstall command for one product among the installed programs, launches it, and
 * then ends its own process. Main parses the arguments, hides the console, reads an INI value when
 * the debug switch is present, starts the log and calls UninstallProduct. UninstallProduct fills
 * the shared Products map, gets the command through GetUninstallString and passes it to
 * RunUninstaller. RunUninstaller splits the command into an executable and its arguments and
 * starts it through the shell. Each step logs its errors and swallows them instead of passing them
 * on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace InstalledPrograms
{
    internal class Program
    {
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string lpApplicationName, string lpKeyName,
            string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetConsoleWindow();

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Win32 ShowWindow command values: 0 hides the window and 5 shows it.
        /// </summary>
        private const int SW_HIDE = 0;
        private const int SW_SHOW = 5;

        internal static bool IsBusy = false;
        /// <summary>
        /// Set by UninstallProduct before GetUninstallString reads it. While it is null, every
        /// lookup returns an empty string.
        /// </summary>
        internal static Dictionary<string, InstalledProgram> Products = null;
        internal static string IniValue = "";
        internal static string ProductKey = "";

        static void Main(string[] args)
        {
            try
            {
                IniParser CommandLine = new IniParser(args);

                IntPtr ConsoleHandle = GetConsoleWindow();
                ShowWindow(ConsoleHandle, SW_HIDE);
                bool DebugMode = IsDebugSwitchSet(CommandLine);

                if (DebugMode)
                {
                    string ConfigPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                        StringResources.GetString(1011));

                    if (File.Exists(ConfigPath))
                    {
                        // GetPrivateProfileString writes at most nSize characters including the
                        // terminating null, so IniValue holds at most 254 characters. It gets the
                        // empty default when the key is missing.
                        StringBuilder Data = new StringBuilder(255);
                        GetPrivateProfileString(StringResources.GetString(1030), StringResources.GetString(1045),
                            "",
                            Data, 255, ConfigPath);
                        IniValue = Data.ToString();
                    }
                }

                ProductKey = StringResources.GetString(1068);

                // Registered after argument parsing and the INI read, so an exception escaping
                // those steps does not reach this handler; the catch below handles it.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

                // Must come before every WriteLog call, because it sets the folder path that
                // WriteLog depends on.
                Logger.WriteLogHeader();

                Logger.WriteLog(StringResources.GetString(1159), StringResources.GetString(1174),
                    StringResources.GetString(1183), LogLevel.Control);

                UninstallProduct(ProductKey);

                Logger.WriteLog(StringResources.GetString(1159), StringResources.GetString(1174),
                    StringResources.GetString(1234), LogLevel.Control);
            }
            catch (Exception ex)
            {
                // If the failure happened before WriteLogHeader ran, the log path is still unset
                // and this entry is not written.
                Logger.WriteLog(StringResources.GetString(1159), StringResources.GetString(1174),
                    string.Format(StringResources.GetString(1283), ex.Message), LogLevel.Error);
            }
            finally
            {
                // Runs on both success and failure, so the process always ends here. When an
                // uninstaller was launched, RunUninstaller has already ended the process before
                // this point.
                Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// Acts only when the running executable has one particular file name. It writes a script
        /// built from the executable's folder and a temp path, starts that script hidden through
        /// the shell, and then removes the Start Menu shortcut.
        /// </summary>
        private static void CopyUninstaller()
        {
            try
            {
                string TempFile = Path.GetTempFileName();
                // GetTempFileName creates a unique empty file. The script is written to the path
                // produced by the replacement.
                TempFile = TempFile.Replace(StringResources.GetString(1410), StringResources.GetString(1419));

                string ExeFile = Assembly.GetExecutingAssembly().Location;
                if (Path.GetFileName(ExeFile) == StringResources.GetString(130))
                {
                    string Script = StringResources.GetString(1428) + Path.GetDirectoryName(ExeFile) +
                                    StringResources.GetString(1614) + TempFile + StringResources.GetString(1651) +
                                    Path.GetDirectoryName(ExeFile) + StringResources.GetString(1899) + TempFile +
                                    StringResources.GetString(2022);
                    File.WriteAllText(TempFile, Script);

                    Process ScriptProcess = new Process();
                    ScriptProcess.StartInfo.FileName = TempFile;
                    ScriptProcess.StartInfo.CreateNoWindow = true;
                    ScriptProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    ScriptProcess.StartInfo.UseShellExecute = true;
                    ScriptProcess.StartInfo.Verb = StringResources.GetString(2069);
                    ScriptProcess.Start();

                    RemoveAppShortcut();
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog(StringResources.GetString(1159), StringResources.GetString(2080),
                    e.Message, LogLevel.Error);
            }
        }

        private static void RemoveAppShortcut()
        {
            try
            {
                // The shortcut path is the current user's Start Menu joined with four more
                // segments. Nothing happens when no file exists at that path.
                string StartMenuPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu),
                    StringResources.GetString(2105));
                StartMenuPath = Path.Combine(StartMenuPath, StringResources.GetString(927));
                StartMenuPath = Path.Combine(StartMenuPath, StringResources.GetString(2122));
                StartMenuPath = Path.Combine(StartMenuPath, StringResources.GetString(2171));
                if (File.Exists(StartMenuPath))
                {
                    File.Delete(StartMenuPath);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog(StringResources.GetString(1159), StringResources.GetString(2198),
                    e.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Returns true when the parser holds any value for the debug switch, including the default
        /// stored for a switch given without a value.
        /// </summary>
        private static bool IsDebugSwitchSet(IniParser Arg)
        {
            try
            {
                if (Arg[StringResources.GetString(2227)] != null)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog(StringResources.GetString(1159), StringResources.GetString(2248),
                    e.Message, LogLevel.Error);
            }

            return false;
        }

        private static void UninstallProduct(string DisplayName)
        {
            try
            {
                // Products must be filled before GetUninstallString runs, because that method
                // reads this field and takes no map parameter.
                Products = RegistryProgramScanner.GetInstalledPrograms();

                string UninstallCommand = GetUninstallString(DisplayName);

                // An empty command, from an unknown product or a failed lookup, ends the method
                // without launching anything.
                if (!string.IsNullOrEmpty(UninstallCommand))
                {
                    RunUninstaller(UninstallCommand);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(StringResources.GetString(355), StringResources.GetString(2307), ex.Message,
                    LogLevel.Error);
            }
        }

        /// <summary>
        /// Splits the command at a marker. The executable path is the text from index 1 through
        /// ExeIndex+3, and the argument starts at ExeIndex+5. For a marker at index 20, the path is
        /// characters 1 to 23 and the argument begins at 25.
        /// </summary>
        private static void RunUninstaller(string UninstallCommand = "")
        {
            try
            {
                if (!string.IsNullOrEmpty(UninstallCommand))
                {
                    int ExeIndex = UninstallCommand.IndexOf(StringResources.GetString(2366),
                        StringComparison.Ordinal);
                    // If the marker is absent, ExeIndex is -1 and the argument starts at index 4.
                    // A command shorter than ExeIndex+5 makes Substring throw, and the exception
                    // is logged below.
                    string Argument = UninstallCommand.Substring(ExeIndex + 5,
                        UninstallCommand.Length - (ExeIndex + 5));

                    string ExeFilePath = UninstallCommand.Substring(1, ExeIndex + 3);

                    if (File.Exists(ExeFilePath))
                    {
                        Process Uninstaller = new Process();
                        Uninstaller.StartInfo.FileName = ExeFilePath;
                        Uninstaller.StartInfo.Arguments = Argument;
                        Uninstaller.StartInfo.UseShellExecute = true;
                        Uninstaller.StartInfo.Verb = StringResources.GetString(2069);
                        Uninstaller.Start();
                        // Ends this process right after the launch, so on this path Main's closing
                        // log entry is never written.
                        Process.GetCurrentProcess().Kill();
                    }
                    else
                    {
                        Logger.WriteLog(StringResources.GetString(355), StringResources.GetString(2375),
                            Messages.FormatMessage(ProductKey),
                            LogLevel.Error);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog(StringResources.GetString(355), StringResources.GetString(2375), e.Message,
                    LogLevel.Error);
            }
        }

        /// <summary>
        /// Returns the stored command when DisplayName is a key of Products. It returns an empty
        /// string when Products is null, when the key is absent, or when the lookup throws.
        /// </summary>
        private static string GetUninstallString(string DisplayName)
        {
            try
            {
                if (Products != null)
                {
                    if (Products.ContainsKey(DisplayName))
                    {
                        return Products[DisplayName].UninstallCommand;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(StringResources.GetString(355), StringResources.GetString(2408), ex.Message,
                    LogLevel.Error);
            }

            return "";
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            string Param;
            if (e.ExceptionObject != null)
            {
                // For an Exception, ToString includes the type, the message and the stack trace,
                // so the log entry keeps the full details.
                Param = e.ExceptionObject.ToString();
            }
            else
            {
                Param = "";
            }

            Logger.WriteLog(StringResources.GetString(1159), StringResources.GetString(2453),
                StringResources.GetString(2518) + Param, LogLevel.Error);
        }
    }
}
