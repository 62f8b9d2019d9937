using System;
using System.IO;
using System.Reflection;
using QuavoNia.Core.FlowControl;

namespace QuavoNia.Core.AssemblyTools
{
    /// <summary>
    /// Functions for loading assemblies, types, etc
    /// </summary>
    public static class AssemblyLoaderFunctions
    {
        /// <summary>
        /// Get a type object given it's name
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public static Type GetTypeForTypeName(this string typeName)
        {
            return Type.GetType(typeName);
        }

        /// <summary>
        /// Given a type, return the assembly it is contained in
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Assembly GetAssemblyForType(this Type type)
        {
            return Assembly.GetAssembly(type);
        }

        /// <summary>
        /// Load assembly from a filename
        /// </summary>
        /// <param name="assemblyFileName"></param>
        /// <returns></returns>
        public static Assembly LoadAssembly(this string assemblyFileName)
        {
            // The file name is checked first so an empty name or a missing file fails with a clear
            // message instead of an exception from the file reader.
            CheckAssemblyFileNameValid(assemblyFileName);
            
            return LoadAssemblyFromFile(assemblyFileName);
        }

        private static void CheckAssemblyFileNameValid(this string assemblyFileName)
        {
            if (string.IsNullOrWhiteSpace(assemblyFileName))
            {
                throw new Exception("Assembly file name was empty/not supplied.");
            }

            if (!File.Exists(assemblyFileName))
            {
                throw new Exception($"Assembly file {assemblyFileName} does not exist.");
            }
        }

        private static Assembly LoadAssemblyFromFile(this string assemblyFileName)
        {
            // The file is read into memory and loaded from bytes, so the assembly is not loaded
            // from its path and has no location on disk.
            var bytes = File.ReadAllBytes(assemblyFileName);
            return Assembly.Load(bytes);
        }

        /// <summary>
        /// Get assembly version of an assembly file
        /// </summary>
        /// <param name="assemblyFileName"></param>
        /// <returns></returns>
        public static string GetAssemblyVersion(this string assemblyFileName)
        {
            // This reports the file version resource, which can differ from the assembly version
            // returned by the version functions.
            var assemblyInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(assemblyFileName);
            return assemblyInfo.FileVersion;
        }
    }
}
