/*
 * Discovers and holds plugins keyed by PluginName. ScanDirectory picks files matching *Plugin.dll
 * that no exclude pattern names and passes each path to ScanAssembly. ScanAssembly reuses an
 * assembly already loaded in the AppDomain under the same file name or loads it from disk, then
 * instantiates every exported type that implements Plugin and has a parameterless constructor.
 * Lookups filter the registered plugins by interface, and Dispose disposes each plugin that is
 * IDisposable.
 */
namespace Evderen.PExplorer.Core.Plugins
{
    using System;
	using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using Evderen.PExplorer.Core.BackendInterfaces;
    using Evderen.PExplorer.Core.Graph;
    using Evderen.PExplorer.Core.Util;

    public class PluginManager : IDisposable
	{
        /// <summary>
        /// Keyed by PluginName; the first plugin registered under a name is kept and later ones
        /// with that name are ignored.
        /// </summary>
        private readonly Dictionary<string, Plugin> plugins = new Dictionary<string, Plugin>();

        public void ScanAssembly(Assembly asm)
        {	    
            Type[] exportedTypes = asm.GetExportedTypes();
            foreach (Type type in exportedTypes)
            {
                if (ImplementsInterface(type, typeof(Plugin)))
                {
                    // Types without a public parameterless constructor are skipped silently, since
                    // CreateInstance could not build them.
                    if (type.GetConstructor(Type.EmptyTypes) != null)
                    {
                        try
                        {
                            Plugin instance = asm.CreateInstance(type.ToString()) as Plugin;
                            if (instance != null)
                            {
                                RegisterPlugin(instance);
                            }
                        }
                        catch (Exception e)
                        {
                            // A failure for one type is logged and the scan carries on with the
                            // remaining types.
                            Logging.Warning(e, "Failed to load plugin " + asm.GetName().Name);
                        }
                    }
                }
            }
		}

        public void ScanAssembly(string path)
        {
            try
            {
                Assembly[] asmList = AppDomain.CurrentDomain.GetAssemblies();
                string fileName = Path.GetFileNameWithoutExtension(path);
                // Matching by simple name, e.g. path plugins/FooPlugin.dll gives FooPlugin, avoids
                // loading a second copy of an assembly already in the domain.
                Assembly preloadedAssembly = Array.Find(asmList, x => x.GetName().Name == fileName);
                Assembly asm = preloadedAssembly ?? Assembly.LoadFrom(path);
                ScanAssembly(asm);
            }
            catch (BadImageFormatException bifex)
            {
                // Files that are not .NET assemblies only produce an info message; any other load
                // error is logged as an error.
                Logging.Info(bifex, "Non-compatible dll file found: " + path);
            }
            catch (Exception ex)
            {
                Logging.Error(ex, "Cannot load assembly: " + path);
            }
        }


        public void ScanDirectory(string path)
        {
            ScanDirectory(path, "");
	    }

        public void ScanDirectory(string path, string excludeFiles)
        {
            DirectoryInfo di = new DirectoryInfo(path);
            if (!di.Exists)
                return;
            // Patterns are semicolon-separated, e.g. "a*.dll;bPlugin.dll"; empty entries are
            // dropped, so an empty string excludes nothing.
            string[] patterns = excludeFiles.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
            List<FileInfo> files = new List<FileInfo>();
            foreach (string pattern in patterns)
            {
                files.AddRange(di.GetFiles(pattern));    
            }

            FileInfo[] pluginFiles = di.GetFiles("*Plugin.dll");
            foreach (FileInfo fi in pluginFiles)
            {
                FileInfo flocal = fi;
                // A plugin file is skipped when any excluded file has the same name.
                if (files.FindIndex(x => x.Name == flocal.Name) < 0)
                {
                    Logging.Info("Loading " + fi.Name);
                    ScanAssembly(fi.FullName);
                }
            }
        }

        private void RegisterPlugin(Plugin p)
        {
            if (!plugins.ContainsKey(p.PluginName))
                plugins[p.PluginName] = p;
        }

        public ICollection<string> GetPluginNames()
        {
            // Returns the dictionary's live key collection, which reflects later registrations.
            return plugins.Keys;
        }

        public Plugin GetPlugin(string name)
        {
            // Unknown names throw BackendNotFoundException rather than returning null.
            if (!plugins.ContainsKey(name))
                throw new BackendNotFoundException("Can't get required plugin: " + name);

            return plugins[name];
        }

        public ICollection<Plugin> GetPlugins()
        {
            return plugins.Values;
        }

		public ICollection<string> GetTypedPluginNames<TI>()
		{
            List<string> typedNames = new List<string>();
            foreach (string key in GetPluginNames())
            {
                if (plugins[key] is TI)
                {
                    typedNames.Add(key);
                }
            }
            return typedNames;
		}

        public TI GetTypedPlugin<TI>(string name)
        {
            Plugin p = GetPlugin(name);
            if(p is TI)
                return (TI) p;
            // Returns the type's default, null for reference types, when the plugin exists but
            // does not implement TI; an unknown name still throws from GetPlugin.
            return default(TI);
        }

        public ICollection<TI> GetTypedPlugins<TI>()
        {
            List<TI> typedNames = new List<TI>();
            foreach (Plugin p in GetPlugins())
            {
                if (p is TI)
                {
                    typedNames.Add((TI) p);
                }
            }
            return typedNames;
        }

        private static bool ImplementsInterface(Type t, Type i)
        {
            // Looks the interface up by its full name via Type.GetInterface.
            return t.GetInterface(i.ToString()) != null;
        }

        public void Dispose()
        {
            foreach (Plugin p in this.plugins.Values)
            {
                IDisposable disposable = p as IDisposable;
                if(disposable != null)
                {
                    // Each plugin is disposed in its own try block so one failure does not stop
                    // the others.
                    try
                    {
                        disposable.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Logging.Error(ex, "Error shutting plugin down");
                    }
                }
            }
        }
	}
}
