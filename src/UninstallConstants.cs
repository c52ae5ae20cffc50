/*
 * Collects compile-time strings used for registry lookups, log and executable file names, and
 * window titles.
 */
namespace InstalledPrograms
{
    internal class UninstallConstants
    {
        /// <summary>
        /// A subkey path with no hive; the doubled backslashes in the literal are escapes for
        /// single separators.
        /// </summary>
        internal const string UninstallRegistryPath =
            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";

        internal const string VendorRegistryPath = "SOFTWARE\\\\Integration Objects";
        internal const string InstallerProductsPath = "Installer\\Products";
        /// <summary>
        /// Registry value names; Windows matches value names without regard to case.
        /// </summary>
        internal const string ProductNameValue = "ProductName";
        internal const string ProductIconValue = "ProductIcon";
        internal const string DisplayIconValue = "DisplayIcon";
        internal const string DisplayNameValue = "DisplayName";
        internal const string BrokerProductName = "OPCNet Broker";
        /// <summary>
        /// A custom DateTime format that yields eight digits with no separators: a four-digit year,
        /// then a two-digit month, then a two-digit day.
        /// </summary>
        internal const string LogDateFormat = "yyyyMMdd";
        internal const string InstallLogFileName = "InstallLog.log";
        internal const string UninstallerLogFileName = "OPCDAExplorerUninstallerLog.log";
        internal const string LogFolderName = "LogFiles";
        internal const string UninstallerTitle = "OPC DA Explorer Uninstaller";
        internal const string UninstallerExecutableName = "OPC DA Explorer Uninstaller.exe";
        internal const string SetupExecutableName = "Setup.exe";

        internal const string ApplicationTitle =
            "Northwind Labs' OPC Data Access Explorer";
    }
}
