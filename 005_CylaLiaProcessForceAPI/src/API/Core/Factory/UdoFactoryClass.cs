/*
 * Maps ObjectTypes and ActionType values to the concrete classes of this assembly that carry
 * UDOObjectAttribute or UDOActionAttribute, and creates them through Activator with the caller's
 * token. Both maps are built by one assembly scan on first access and reused afterwards; every
 * creation path goes through them, so a class without the attribute is never created here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CylaLia.ProcessForce.API.Core.Factory
{
    /// <summary>
    /// Creates the API's objects: a UDO object by its ObjectTypes value (the class carrying
    /// UDOObjectAttribute for it) or by the interface it implements, an action by its ActionType
    /// (the class carrying UDOActionAttribute for it). Objects are created for the connection of
    /// the token.
    /// </summary>
    public static partial class UdoFactoryClass
    {
        /// <summary>
        /// Null until the Documents or Actions property first fills it.
        /// </summary>
        private static Dictionary<ObjectTypes, Type> documents;
        private static Dictionary<ActionType, Type> actions;

        /// <summary>
        /// The registered class needs a public constructor taking one string, because the token is
        /// its only argument; a null token becomes an empty string.
        /// </summary>
        public static dynamic CreateDocument(string token, ObjectTypes objectType)
        {
            Type type;
            if (!Documents.TryGetValue(objectType, out type))
            {
                throw new ArgumentException(string.Format("The API has no object for {0}.", objectType), "objectType");
            }
            return Activator.CreateInstance(type, token ?? string.Empty);
        }

        public static dynamic CreateDocument(ObjectTypes objectType)
        {
            return CreateDocument(string.Empty, objectType);
        }

        public static T CreateDocument<T>(string token = "") where T : class
        {
            // Distinct drops repeats, since one class may be registered under several object
            // types; when several classes implement T, the first one in the map's enumeration is
            // returned.
            Type type = Documents.Values.Distinct().FirstOrDefault(p => typeof(T).IsAssignableFrom(p));
            if (type == null)
            {
                throw new ArgumentException(string.Format("The API has no object implementing {0}.", typeof(T).Name));
            }
            return (T)Activator.CreateInstance(type, token ?? string.Empty);
        }

        /// <summary>
        /// Same lookup as CreateDocument, but over the action map.
        /// </summary>
        public static dynamic CreateAction(string token, ActionType actionType)
        {
            Type type;
            if (!Actions.TryGetValue(actionType, out type))
            {
                throw new ArgumentException(string.Format("The API has no action {0}.", actionType), "actionType");
            }
            return Activator.CreateInstance(type, token ?? string.Empty);
        }

        private static Dictionary<ObjectTypes, Type> Documents
        {
            get
            {
                if (documents == null)
                {
                    var map = new Dictionary<ObjectTypes, Type>();
                    foreach (Type type in ApiTypes())
                    {
                        var attribute = type.GetCustomAttribute<UDOObjectAttribute>();
                        if (attribute != null)
                        {
                            foreach (ObjectTypes objectType in attribute.ObjectTypes)
                            {
                                // Indexer assignment instead of Add: a class found later in the
                                // scan that claims the same object type replaces the earlier one
                                // without an error.
                                map[objectType] = type;
                            }
                        }
                    }
                    documents = map;
                }
                return documents;
            }
        }

        private static Dictionary<ActionType, Type> Actions
        {
            get
            {
                if (actions == null)
                {
                    var map = new Dictionary<ActionType, Type>();
                    foreach (Type type in ApiTypes())
                    {
                        var attribute = type.GetCustomAttribute<UDOActionAttribute>();
                        if (attribute != null)
                        {
                            foreach (ActionType actionType in attribute.ActionTypes)
                            {
                                // As for objects, a later class claiming an action type replaces
                                // an earlier one.
                                map[actionType] = type;
                            }
                        }
                    }
                    actions = map;
                }
                return actions;
            }
        }

        private static IEnumerable<Type> ApiTypes()
        {
            // Abstract classes such as ExtendedUDO cannot be instantiated, so they are kept out of
            // both maps.
            return typeof(UdoFactoryClass).Assembly.GetTypes().Where(p => p.IsClass && !p.IsAbstract);
        }
    }
}

namespace CylaLia.ProcessForce.API.Core.Factory
{
    public static partial class UdoFactoryClass
    {
        /// <summary>The object of the type, as the callers name it (documentType), for the connection of the token.</summary>
        public static dynamic CreateDocument(ObjectTypes documentType, string token = "")
        {
            // Only reorders the arguments; the default empty token gives the same result as the
            // token-less overload.
            return CreateDocument(token, documentType);
        }
    }
}

namespace CylaLia.ProcessForce.API.Core.Factory
{
    public static partial class UdoFactoryClass
    {
        /// <summary>The object type whose API object is registered under the UDO code; null when none is.</summary>
        internal static ObjectTypes? ObjectTypeOfUdo(string udoCode)
        {
            // Ordering by key makes the answer repeatable: if two object types give the same UDO
            // code, the lower one wins. Each candidate is constructed with an empty token just to
            // read its UDOCode.
            foreach (var entry in Documents.OrderBy(p => p.Key))
            {
                // The as cast yields null for classes that are not UDOBean, and those are skipped.
                var bean = CreateDocument(string.Empty, entry.Key) as UDOBean;
                if (bean != null && bean.UDOCode == udoCode)
                {
                    return entry.Key;
                }
            }
            return null;
        }
    }
}
