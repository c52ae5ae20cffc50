/*
 * Holds fixed user-facing texts as constants, plus one helper that builds a message from a
 * resource format string.
 */
namespace InstalledPrograms
{
    internal class Messages
    {
        internal const string ConfirmUninstallPrompt =
            "Are you sure you want to proceed with the uninstall?";

        internal const string ConfirmExitPrompt =
            "Are you sure you want to exit the application?";

        internal const string StartupErrorMessage = "An error occurred while starting the application.";
        internal const string StartingMessage = "Starting the application.";
        internal const string ExitingMessage = "Exiting the application.";
        internal const string TasksCompletedMessage = "All tasks have been completed.";

        /// <summary>
        /// Inserts value as argument 0 of the format string. RunUninstaller calls it with the
        /// product key when the uninstaller file is missing.
        /// </summary>
        internal static string FormatMessage(string value)
        {
            return string.Format(
                StringResources.GetString(2636), value);
        }

        internal const string NoProductsFoundMessage = "No KNet products were found.";
    }
}
