/*
 * An internal attribute whose constructor accepts one string and ignores it.
 */
using System;

namespace InstalledPrograms
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
