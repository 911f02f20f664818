// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Hands out the form initializer ([LoadForm]) that a menu entry opens, and checks the licences
// that the entry needs. One initializer a form type serves every opening on the client it was
// built for (a caller may set an initializer's static settings, which its constructor resets,
// before it dispatches).

using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.Licencing;
using static CylaLia.Core.UI.UIInitializator;

namespace CylaLia.Core.UI.Forms
{
    public static partial class FormDispatcher
    {
        private static readonly Dictionary<Type, Tuple<SAPbouiCOM.Application, AbstractFormInitializer>> initializers =
            new Dictionary<Type, Tuple<SAPbouiCOM.Application, AbstractFormInitializer>>();

        /// <summary>The initializer of the form that the menu entry (or form type) opens, built when the forms register (or, where that failed, on its first opening on the client);
        /// null when no form is registered for it (the global menu handler then leaves the entry alone).</summary>
        public static AbstractFormInitializer Dispatch(string menuUID)
        {
            Type type = ItemEventRegister.FindInitializer(menuUID);
            if (type == null)
            {
                return null;
            }
            lock (initializers)
            {
                Tuple<SAPbouiCOM.Application, AbstractFormInitializer> built;
                if (!initializers.TryGetValue(type, out built) || built.Item1 != ConnectionHolder.Application)
                {
                    built = Tuple.Create(ConnectionHolder.Application, (AbstractFormInitializer)Create(type));
                    initializers[type] = built;
                }
                return built.Item2;
            }
        }

        /// <summary>Throws NoLicenceException unless the licence server grants the licences of the menu entry's form.</summary>
        public static void ValidateLicence(string menuUID)
        {
            LicenceManager.CheckLicence(ItemEventRegister.FindLicences(menuUID));
        }

        /// <summary>The initializers of the forms of a UDO (object type).</summary>
        public static List<IFormInitializer> GetFormInitializers(string objectType)
        {
            return ItemEventRegister.FindInitializersOfObject(objectType)
                .Select(t => (IFormInitializer)Create(t)).ToList();
        }

        /// <summary>An initializer built with the client's application, or with no argument where it takes none.</summary>
        private static object Create(Type type)
        {
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            if (type.GetConstructor(flags, null, new[] { typeof(SAPbouiCOM.Application) }, null) == null)
                return Activator.CreateInstance(type, true);
            return Activator.CreateInstance(type, flags, null, new object[] { ConnectionHolder.Application }, null);
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The form initializers are built when the forms register: callers set an initializer's static
// settings (the data selector's query, title, captions...) before their first dispatch, and those
// settings live in collections that the initializer's constructor creates.
namespace CylaLia.Core.UI.Forms
{
    public static partial class FormDispatcher
    {
        /// <summary>Builds the initializers of the types on the client (once per client, as Dispatch does).</summary>
        internal static void Build(IEnumerable<Type> types)
        {
            if (ConnectionHolder.Application == null) return;
            lock (initializers)
            {
                foreach (Type type in types)
                {
                    Tuple<SAPbouiCOM.Application, AbstractFormInitializer> built;
                    if (initializers.TryGetValue(type, out built) && built.Item1 == ConnectionHolder.Application) continue;
                    try
                    {
                        initializers[type] = Tuple.Create(ConnectionHolder.Application, (AbstractFormInitializer)Create(type));
                    }
                    catch (Exception)
                    {
                        // Left to its first dispatch, which reports the failure to its caller.
                    }
                }
            }
        }
    }
}
