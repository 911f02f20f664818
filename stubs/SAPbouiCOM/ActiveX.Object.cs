// Stand-in for the client's UI API (SAPbouiCOM): the ActiveX item's control. The client creates
// the registered COM class of the item's ClassID; here the class whose [ProgId] equals the ClassID
// is looked up in the loaded assemblies, then in the assemblies of the program's folder.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace SAPbouiCOM
{
    public partial class ActiveX
    {
        private string classID;
        private dynamic control;

        public string ClassID
        {
            get { return classID; }
            set
            {
                if (classID != value)
                {
                    classID = value;
                    control = null;
                }
            }
        }

        /// <summary>The control of the ClassID, created the first time it is asked for.</summary>
        public dynamic Object
        {
            get
            {
                if (control == null && !string.IsNullOrEmpty(classID))
                {
                    control = CreateControl(classID);
                }
                return control;
            }
            set { control = value; }
        }

        private static object CreateControl(string progId)
        {
            // A COM class that is registered in Windows but not defined by a .NET type in these
            // assemblies is not found here, though the client would create it; Activator builds
            // the .NET object directly, not through COM.
            Type type = FindProgId(AppDomain.CurrentDomain.GetAssemblies(), progId);
            if (type == null)
            {
                var loaded = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).Select(a => a.Location).ToList();
                var candidates = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll")
                    .Where(f => !loaded.Contains(f, StringComparer.OrdinalIgnoreCase))
                    .Select(TryLoad)
                    .Where(a => a != null);
                type = FindProgId(candidates, progId);
            }
            if (type == null)
            {
                throw new COMException("Class not registered: " + progId);
            }
            try
            {
                return Activator.CreateInstance(type);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
        }

        private static Type FindProgId(System.Collections.Generic.IEnumerable<Assembly> assemblies, string progId)
        {
            foreach (var assembly in assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types)
                {
                    var attribute = type.GetCustomAttributes(typeof(ProgIdAttribute), false).OfType<ProgIdAttribute>().FirstOrDefault();
                    if (attribute != null && attribute.Value == progId)
                    {
                        return type;
                    }
                }
            }
            return null;
        }

        private static Assembly TryLoad(string path)
        {
            try
            {
                return Assembly.LoadFrom(path);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
