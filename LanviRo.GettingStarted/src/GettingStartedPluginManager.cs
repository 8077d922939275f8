using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Solbenex.Components.Common;

namespace LanviRo.GettingStarted
{
    /// <summary>
    /// Finds the getting-started page for a GUID: the GettingStartedControl marked with a
    /// GettingStartedPlugIn attribute of that GUID, in this assembly, the other loaded assemblies or
    /// the getting-started plugin assemblies (*GettingStarted*.dll) beside the program.
    /// </summary>
    public static class GettingStartedPluginManager
    {
        private const string PluginAssemblyPattern = "*GettingStarted*.dll";

        /// <summary>
        /// A new page for the GUID, or null when no plugin has one or it cannot be created.
        /// </summary>
        public static GettingStartedControl LoadGettingStartedPlugin(string guid)
        {
            Type pluginType = FindPluginType(guid);
            if (pluginType == null)
                return null;
            try
            {
                return (GettingStartedControl)Activator.CreateInstance(pluginType);
            }
            catch (TargetInvocationException ex)
            {
                ErrorLog.Default.WriteError(ex.InnerException ?? ex, "Failed to create getting started plugin " + pluginType.FullName);
                return null;
            }
        }

        private static Type FindPluginType(string guid)
        {
            foreach (Assembly assembly in CandidateAssemblies())
            {
                foreach (Type type in GetTypes(assembly))
                {
                    if (!typeof(GettingStartedControl).IsAssignableFrom(type) || type.IsAbstract)
                        continue;
                    foreach (GettingStartedPlugInAttribute attribute in type.GetCustomAttributes(typeof(GettingStartedPlugInAttribute), false))
                    {
                        if (string.Equals(attribute.Guid, guid, StringComparison.OrdinalIgnoreCase))
                            return type;
                    }
                }
            }
            return null;
        }

        private static IEnumerable<Assembly> CandidateAssemblies()
        {
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            yield return typeof(GettingStartedControl).Assembly;
            seen.Add(typeof(GettingStartedControl).Assembly.FullName);

            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (seen.Add(assembly.FullName) && References(assembly, typeof(GettingStartedControl).Assembly))
                    yield return assembly;
            }

            string directory = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string file in Directory.GetFiles(directory, PluginAssemblyPattern))
            {
                Assembly assembly = TryLoad(file);
                if (assembly != null && seen.Add(assembly.FullName))
                    yield return assembly;
            }
        }

        private static bool References(Assembly assembly, Assembly target)
        {
            foreach (AssemblyName name in assembly.GetReferencedAssemblies())
            {
                if (name.Name == target.GetName().Name)
                    return true;
            }
            return false;
        }

        private static Assembly TryLoad(string file)
        {
            try
            {
                return Assembly.LoadFrom(file);
            }
            catch (BadImageFormatException)
            {
                return null;
            }
            catch (FileLoadException)
            {
                return null;
            }
        }

        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                var loaded = new List<Type>();
                foreach (Type type in ex.Types)
                {
                    if (type != null)
                        loaded.Add(type);
                }
                return loaded;
            }
        }
    }
}
