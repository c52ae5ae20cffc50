using System;

namespace InstalledPrograms
{
    /// <summary>
    /// InstalledProgram's description.
    /// </summary>
    internal class InstalledProgram
    {
        /// <summary>
        /// Value created for : InstalledProgram
        /// </summary>
        private string name;
        /// <summary>
        /// Value created for : InstalledProgram
        /// </summary>
        private string uninstallCommand;
        /// <summary>
        /// Value created for : InstalledProgram
        /// </summary>
        private string installationDate;
        /// <summary>
        /// Value created for : InstalledProgram
        /// </summary>
        private string version;
        /// <summary>
        /// Value created for : InstalledProgram
        /// </summary>
        private string productGuid;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstalledProgram" /> class.
        /// </summary>
        public InstalledProgram()
        {
        }

        /// <summary>
        /// Name's description.
        /// </summary>
        public string Name
        {
            // Every property is a plain field wrapper with no validation; any value, null
            // included, may be stored.
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// UninstallCommand's description.
        /// </summary>
        public string UninstallCommand
        {
            get { return this.uninstallCommand; }
            set { this.uninstallCommand = value; }
        }

        /// <summary>
        /// InstallationDate's description.
        /// </summary>
        public string InstallationDate
        {
            get { return this.installationDate; }
            set { this.installationDate = value; }
        }

        /// <summary>
        /// Version's description.
        /// </summary>
        public string Version
        {
            get { return this.version; }
            set { this.version = value; }
        }

        /// <summary>
        /// ProductGuid's description.
        /// </summary>
        public string ProductGuid
        {
            get { return this.productGuid; }
            set { this.productGuid = value; }
        }

    }
}
