using System;
using System.IO;
using System.Reflection;

namespace Welsavex.Shared.AssemblyResolver
{
    /// <summary>
    /// Finds assemblies that the runtime could not resolve in a folder given by the caller.
    /// </summary>
    public class Resolver
    {
        /// <summary>
        /// Loads the asked assembly from folder, or returns null when the folder does not hold it.
        /// </summary>
        public Assembly ResolveAssemblyFromFolder(ResolveEventArgs args, string folder)
        {
            if (string.IsNullOrEmpty(folder))
                return null;
            string path = Path.Combine(folder, new AssemblyName(args.Name).Name + ".dll");
            return File.Exists(path) ? Assembly.LoadFrom(path) : null;
        }
    }
}
