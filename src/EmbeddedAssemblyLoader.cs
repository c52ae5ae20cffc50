using System;
using System.IO;
using System.Reflection;

namespace InstalledPrograms
{
    /// <summary>
    /// EmbeddedAssemblyLoader's description.
    /// </summary>
    internal class EmbeddedAssemblyLoader
    {
        /// <summary>
        /// Stays null if the static constructor's load fails, which makes ResourceResolve return
        /// null for every request.
        /// </summary>
        private static readonly Assembly embeddedAssemblies = null;

        /// <summary>
        /// Handlers are attached before Assembly.Load so that load can itself be served by
        /// AssemblyResolve from the manifest resource.
        /// </summary>
        static EmbeddedAssemblyLoader()
        {
            // This will handle looking for embedded resources.
            AppDomain.CurrentDomain.ResourceResolve += CurrentDomain_ResourceResolve;

            // This will handle resolving embedded dependencies.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

            // Get the current executing assembly.
            Assembly eea = Assembly.GetExecutingAssembly();

            // Get the name for which we are looking for.  This will be the assemblies name + '&'.
            string suffix = GetMagicSuffix(eea);

            // Load the embedded assemblies into embeddedAssemblies.
            embeddedAssemblies = Assembly.Load(suffix);
        }



        /// <summary>
        /// Installs this instance.
        /// </summary>
        internal static void Initialize()
        {
            // Empty method.  Calling it causes the static constructor of this class to be called.
        }



        /// <summary>
        /// Assembly resolver's description.
        /// </summary>
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Get the current executing assembly.
            Assembly eea = Assembly.GetExecutingAssembly();

            // Get the name for which we are looking for.  This will be the assemblies name + '&'.
            string suffix = GetMagicSuffix(eea);

            // Make sure we only search for the embedded assemblies.
            if(args.Name.StartsWith(suffix))
            {
                // Get the stream to the current manifest resource stream.
                Stream stream = eea.GetManifestResourceStream(suffix);

                // Convert the stream to a byte array.
                byte[] buffer = StreamHelper.CopyStream(97, stream);

                // Load the array as an assembly.
                return (Assembly.Load(buffer));
            }

            // Returning null lets the runtime continue its normal probing for assemblies not
            // matched by the suffix.
            return null;
        }



        /// <summary>
        /// Magics the suffix.
        /// </summary>
        private static string GetMagicSuffix(Assembly eea)
        {
            // Get the executing assemblies name.
            string name = eea.FullName;

            // Check for its version.  Are we loading the executable or a library.
            int i = name.IndexOf(',');
            if(i >= 0)
            {
                // Remove all but its name.
                name = name.Substring(0, i);
            }

            // Return it.
            return (String.Concat(name, '&'));
        }

        /// <summary>
        /// Resource resolve's description.
        /// </summary>
        private static Assembly CurrentDomain_ResourceResolve(object sender, ResolveEventArgs args)
        {
            // If we were unable to load the assemblies, we should not go further.
            if(null != embeddedAssemblies)
            {
                // Go through all the known resources.
                foreach(string rsc in embeddedAssemblies.GetManifestResourceNames())
                {
                    // Exact, case-sensitive match on the resource name.
                    if(rsc == args.Name)
                    {
                        // If we found a matching resource return the embedded assemblies.
                        return (embeddedAssemblies);
                    }
                }

                // If we find nothing return nothing.
                return (null);
            }

            // This means we were unable to locate the embedded assemblies.
            return (embeddedAssemblies);
        }
    }
}
