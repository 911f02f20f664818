// Replacement of the maker's framework (CylaLia.Core), written from its callers: the database
// setup. It finds the add-on's install classes by their attributes ([AuthorizationInstall],
// [TableInstall], [Install], [ExecuteInstallAction]) and its formatted searches and report layouts
// by their base class, installs them into the company through the DI API's metadata objects, runs
// the upgrade actions and records the version reached. What exists already is left as it is, so a
// second run changes nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Exceptions;

namespace CylaLia.Core.DI.Setup.UDO
{
    public partial class Setup
    {
        private readonly string token;
        private readonly List<ICustomField> customFields;
        private readonly bool loadAssemblyFromFile;
        private readonly string assemblyFile;
        private readonly string[] namespaces;

        /// <summary>
        /// The setup of the install classes found in the loaded assemblies (or in assemblyFile),
        /// within the namespaces given (all when none is), and of the user fields given for the
        /// company's own tables.
        /// </summary>
        public Setup(string token, List<ICustomField> customFields, bool loadAssemblyFromFile = false,
            string assemblyFile = null, params string[] namespaces)
        {
            this.token = token ?? string.Empty;
            this.customFields = customFields ?? new List<ICustomField>();
            this.loadAssemblyFromFile = loadAssemblyFromFile;
            this.assemblyFile = assemblyFile;
            this.namespaces = namespaces ?? new string[0];
        }

        public Func<double> GetCurrentDbNumber { get; set; }

        public Func<double> GetRequiredDbNumber { get; set; }

        public bool CreateProgressBar { get; set; } = true;

        /// <summary>Skip the upgrade actions.</summary>
        public bool OmmitActions { get; set; }

        /// <summary>What the last Update did: the objects it added and the errors it met.</summary>
        public SetupLog Log { get; private set; } = new SetupLog();

        /// <summary>
        /// True when the database's version is below the required one, or, with checkTables, when
        /// one of the tables to install is not in the company.
        /// </summary>
        public bool IsUpdateRequired(bool checkTables)
        {
            if (CurrentVersion() < RequiredVersion())
                return true;
            if (!checkTables)
                return false;
            var installer = new Installer(token, Log);
            foreach (UDOManager manager in CreateManagers(FindTypes()))
            {
                IUDOTable table = manager.BuildTable();
                if (table != null && !string.IsNullOrEmpty(table.TableName) && !installer.TableExists(table.TableName))
                    return true;
            }
            return false;
        }

        /// <summary>Installs what is missing, runs the upgrade actions and records the version.</summary>
        public Result Update()
        {
            Log = new SetupLog();
            double current = CurrentVersion();
            double required = RequiredVersion();
            List<Type> types = FindTypes();
            var installer = new Installer(token, Log);

            foreach (Type type in types.Where(t => Has<AuthorizationInstallAttribute>(t) && typeof(AuthorizationInfo).IsAssignableFrom(t)))
                Step("authorizations " + type.Name, () => installer.InstallAuthorizations((AuthorizationInfo)Activator.CreateInstance(type, true)));

            installer.InstallTables(CreateManagers(types), current, required);

            foreach (ICustomField field in customFields)
                Step("user field " + field.TableName + "." + field.Name, () => installer.InstallField(field.TableName, field));

            List<Type> install = types.Where(Has<InstallAttribute>).ToList();
            foreach (Type type in install.Where(t => typeof(SimpleDictionary).IsAssignableFrom(t)))
                Step(type.Name, () => installer.InstallDictionary((SimpleDictionary)Activator.CreateInstance(type, true)));
            foreach (Type type in install.Where(t => typeof(QueryCategory).IsAssignableFrom(t)))
                Step(type.Name, () => installer.InstallQueryCategory(((QueryCategory)Activator.CreateInstance(type, true)).Name));
            foreach (Type type in install.Where(t => typeof(Query).IsAssignableFrom(t)))
                Step(type.Name, () => installer.InstallQuery((Query)Activator.CreateInstance(type, true)));
            foreach (Type type in types.Where(t => typeof(FormattedSearch).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(FormattedSearch)))
                Step(type.Name, () => installer.InstallFormattedSearch((FormattedSearch)Activator.CreateInstance(type, true)));
            foreach (Type type in install.Where(t => typeof(Alert).IsAssignableFrom(t)))
                Step(type.Name, () => installer.InstallAlert((Alert)Activator.CreateInstance(type, true)));
            foreach (Type type in types.Where(t => typeof(ReportLayoutInfo).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(ReportLayoutInfo)))
                Step(type.Name, () => installer.InstallReport((ReportLayoutInfo)Activator.CreateInstance(type, true)));

            if (!OmmitActions)
            {
                var actions = types
                    .Select(t => new { Type = t, Attribute = t.GetCustomAttribute<ExecuteInstallActionAttribute>(false) })
                    .Where(a => a.Attribute != null && typeof(SetupCustomAction).IsAssignableFrom(a.Type) && !a.Type.IsAbstract)
                    .Where(a => a.Attribute.Always || current < a.Attribute.Version && (current > 0 || a.Attribute.OnNewInstall))
                    .OrderBy(a => a.Attribute.Always ? double.MaxValue : a.Attribute.Version).ThenBy(a => a.Type.FullName);
                foreach (var a in actions)
                {
                    Step("action " + a.Type.Name, () =>
                    {
                        var action = (SetupCustomAction)Activator.CreateInstance(a.Type, true);
                        action.Token = token;
                        Result result = action.Run(null);
                        Log.ActionsRun.Add(a.Type.Name);
                        if (result != null)
                            foreach (Error error in result.Errors)
                                Log.Errors.Add(a.Type.Name + ": " + error);
                    });
                }
            }

            if (required > current)
                Step("database version", () => SetDbVersion(token, required));

            var outcome = new Result();
            foreach (string error in Log.Errors)
            {
                outcome.Add(new Error(error));
                Console.Error.WriteLine("Setup: " + error);
            }
            return outcome;
        }

        private void Step(string what, Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Log.Errors.Add(what + ": " + inner.Message);
            }
        }

        private double CurrentVersion()
        {
            try
            {
                return GetCurrentDbNumber == null ? 0 : GetCurrentDbNumber();
            }
            catch (Exception)
            {
                // No configuration table yet: a new database.
                return 0;
            }
        }

        private double RequiredVersion()
        {
            return GetRequiredDbNumber == null ? 0 : GetRequiredDbNumber();
        }

        private List<UDOManager> CreateManagers(List<Type> types)
        {
            var managers = new List<UDOManager>();
            var found = types
                .Select(t => new { Type = t, Attribute = t.GetCustomAttribute<TableInstallAttribute>(false) })
                .Where(a => a.Attribute != null && typeof(UDOManager).IsAssignableFrom(a.Type) && !a.Type.IsAbstract)
                .OrderBy(a => a.Attribute.Order).ThenBy(a => a.Type.FullName, StringComparer.Ordinal);
            foreach (var a in found)
            {
                var manager = (UDOManager)Activator.CreateInstance(a.Type,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                    new object[] { ConnectionHolder.UIDIConnection }, CultureInfo.InvariantCulture);
                manager.Token = token;
                managers.Add(manager);
            }
            return managers;
        }

        private List<Type> FindTypes()
        {
            IEnumerable<Assembly> assemblies;
            if (!string.IsNullOrEmpty(assemblyFile))
            {
                string name = Path.GetFileNameWithoutExtension(assemblyFile);
                Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyFile);
                if (assembly == null || loadAssemblyFromFile && File.Exists(path))
                    assembly = Assembly.LoadFrom(path);
                assemblies = new[] { assembly };
            }
            else
            {
                assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic);
            }
            var types = new List<Type>();
            foreach (Assembly assembly in assemblies)
            {
                Type[] all;
                try
                {
                    all = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    all = e.Types.Where(t => t != null).ToArray();
                }
                types.AddRange(all.Where(t => t.IsClass && InNamespaces(t) && CylaLia.Core.UI.Events.EventRegisterHelper.Loads(t)));
            }
            return types;
        }

        private bool InNamespaces(Type type)
        {
            if (namespaces.Length == 0)
                return true;
            string ns = type.Namespace ?? string.Empty;
            return namespaces.Any(n => ns == n || ns.StartsWith(n + ".", StringComparison.Ordinal));
        }

        private static bool Has<T>(Type type) where T : Attribute
        {
            return type.GetCustomAttribute<T>(false) != null;
        }
    }

    /// <summary>What an update did.</summary>
    public partial class SetupLog
    {
        public List<string> Added { get; } = new List<string>();
        public List<string> ActionsRun { get; } = new List<string>();
        public List<string> Errors { get; } = new List<string>();
    }
}
