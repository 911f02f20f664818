// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The form initializers are built when the forms register: callers set an initializer's static
// settings (the data selector's query, title, captions...) before their first dispatch, and those
// settings live in collections that the initializer's constructor creates.
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;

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
