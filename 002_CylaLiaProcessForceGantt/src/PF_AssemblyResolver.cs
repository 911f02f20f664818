/*
 * Sets logging names and a translation source on a shared core library, and supplies assemblies
 * the runtime fails to bind by loading them from the folder in DllPath. DllPath must be set before
 * CurrentDomain_AssemblyResolve runs, since Path.Combine throws on null. Each assembly loaded
 * there is cached by simple name, so later requests for that name return the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.Gantt
{
    class PF_AssemblyResolver
    {
        static Dictionary<string, System.Reflection.Assembly> _loadedAssembleys = new Dictionary<string, System.Reflection.Assembly>();
        public static string DllPath;

        internal static void InitTranslations()
        {
            CylaLia.Core.CoreConfiguration.ExceptaionHandler.LogName = "CylaLia";
            CylaLia.Core.CoreConfiguration.ExceptaionHandler.SourceName = "CylaLia ProcessForce";
            CylaLia.Core.Translations.TranslationStreamDelegate tranStreamDelegate = API.UI.Translations.GetTranslationResources.TranslationStreamDelegate;

            // Only fills an empty slot, so a delegate assigned earlier is kept.
            if (CylaLia.Core.CoreConfiguration.Translations.TranslationPathInvoker == null)
                CylaLia.Core.CoreConfiguration.Translations.TranslationPathInvoker = tranStreamDelegate;
        }

        internal static System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            //This handler is called only when the common language runtime tries to bind to the assembly and fails.

            int separatorIndex = args.Name.IndexOf(',');
            string assemblyName = ((separatorIndex > 1) ? args.Name.Substring(0, separatorIndex) : args.Name);

            //Remove nested resources erorrs
            if (assemblyName.Contains(".resources"))
                return null;

            if (_loadedAssembleys.ContainsKey(assemblyName))
                return _loadedAssembleys[assemblyName];

            // Looks only for the simple name plus ".dll" directly in DllPath; returning null
            // leaves the binding failed.
            string dllFullPath = System.IO.Path.Combine(DllPath, assemblyName + ".dll");
            if (!System.IO.File.Exists(dllFullPath))
                return null;

            var loadedassembly = System.Reflection.Assembly.LoadFile(dllFullPath);
            if (loadedassembly != null)
                _loadedAssembleys.Add(assemblyName, loadedassembly);
            return loadedassembly;

        }

    }
}
