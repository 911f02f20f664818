// Replacement of the maker's framework (CylaLia.Core), written from its callers: the attributes by
// which the setup finds what to install (tables, other objects, authorizations, upgrade actions).
using System;

namespace CylaLia.Core.DI.Setup.Attributes
{
    /// <summary>Places a table after the ones installed by number.</summary>
    public enum TableInstallOrder
    {
        AFTER_MANUAL = 1000,
        AfterAMTR = 1001,
    }

    /// <summary>A user table (UDOManager) to install; lower levels are installed first.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public partial class TableInstallAttribute : Attribute
    {
        public TableInstallAttribute(int installLevel = 0, int tableInstallorder = 0)
        {
            Order = Math.Max(installLevel, tableInstallorder);
        }

        public TableInstallAttribute(TableInstallOrder tableInstallorder)
        {
            Order = (int)tableInstallorder;
        }

        public int Order { get; private set; }
    }

    /// <summary>An object to install: query category, query, alert, simple dictionary.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public partial class InstallAttribute : Attribute
    {
    }

    /// <summary>The add-on's permission tree.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public partial class AuthorizationInstallAttribute : Attribute
    {
    }

    /// <summary>
    /// An upgrade action. With a version it runs when the database is upgraded from below that
    /// version; without one (or with true) it runs on every update.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public partial class ExecuteInstallActionAttribute : Attribute
    {
        public ExecuteInstallActionAttribute()
        {
            Always = true;
        }

        public ExecuteInstallActionAttribute(bool always)
        {
            Always = always;
        }

        public ExecuteInstallActionAttribute(double version)
        {
            Version = version;
            OnNewInstall = true;
        }

        /// <summary>With onNewInstall false the action is skipped on a new database (no version yet).</summary>
        public ExecuteInstallActionAttribute(double version, bool onNewInstall)
        {
            Version = version;
            OnNewInstall = onNewInstall;
        }

        public bool OnNewInstall { get; private set; }

        public bool Always { get; private set; }

        public double Version { get; private set; }
    }
}
