// Replacement of the maker's framework (CylaLia.Core), written from its callers: the base of every
// user table the add-on declares. The subclass describes the table (fields, find columns, keys,
// user object, authorizations) and its child tables; the setup installs it.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using SAPbobsCOM;

namespace CylaLia.Core.DI.Setup.UDO.Model
{
    public abstract partial class UDOManager
    {
        protected UDOManager(IUIDIConnection connection)
        {
            Connection = connection;
        }

        /// <summary>On the connection the add-on handed to the framework.</summary>
        protected UDOManager() : this(ConnectionHolder.UIDIConnection) { }

        public IUIDIConnection Connection { get; private set; }

        /// <summary>The connection token the setup runs under.</summary>
        public string Token { get; set; } = string.Empty;

        /// <summary>Class names (of the same namespace) of the tables that are this object's children.</summary>
        public List<string> ChildTablesClasses { get; } = new List<string>();

        /// <summary>Another name of ChildTablesClasses, as some subclasses hand it to their table.</summary>
        protected List<string> childTables { get { return ChildTablesClasses; } }

        /// <summary>The company the setup runs on.</summary>
        protected Company company { get { return ConnectionHolder.GetCompany(Token); } }

        /// <summary>The name the subclass declares (also what a subclass's base.TableName reads).</summary>
        protected virtual string TableName
        {
            get
            {
                MethodInfo getter = GetType().GetProperty("TableName", BindingFlags.Instance | BindingFlags.NonPublic).GetGetMethod(true);
                return getter.DeclaringType == typeof(UDOManager) ? null : (string)getter.Invoke(this, null);
            }
        }
        protected virtual string TableDescription { get { return TableName; } }
        protected virtual string ObjectCode { get { return TableName; } }
        protected virtual string ArchiveTableName { get { return null; } }
        protected virtual BoUTBTableType BoUtbTableType { get { return BoUTBTableType.bott_NoObject; } }

        // The other names under which the subclasses read the same four values.
        protected virtual string UdoCode { get { return ObjectCode; } }
        protected virtual string UdoDescription { get { return TableDescription; } }
        protected virtual string ObjectDescription { get { return TableDescription; } }
        protected virtual string TableArchiveName { get { return ArchiveTableName; } }
        protected virtual string HEADER_TABLE_NAME { get { return TableName; } }
        protected virtual string HEADER_TABLE_DESCRIPTION { get { return TableDescription; } }
        protected virtual string ROW_TABLE_NAME { get { return TableName; } }
        protected virtual string ROW_TABLE_DESCRIPTION { get { return TableDescription; } }
        protected virtual string ROW_TABLE_DEFAULT_CODE { get { return ObjectCode; } }
        protected virtual string OBJECT_CODE { get { return ObjectCode; } }
        protected virtual string OBJECT_NAME { get { return TableName; } }
        protected virtual string ARCHIVE_TABLE_NAME { get { return ArchiveTableName; } }

        protected abstract IUDOTable CreateUDOTable();

        protected abstract void SetChildTables();

        protected virtual List<IUDOTableKey> CreateKeys()
        {
            return new List<IUDOTableKey>();
        }

        /// <summary>Runs after the table was created for the first time.</summary>
        public virtual void AfterInstall(double current_version, double Final_Version, object Obj) { }

        /// <summary>Runs after an existing table got the fields it lacked.</summary>
        public virtual void AfterUpdateTable(double current_version, double Final_Version, object Obj) { }

        /// <summary>Runs before the keys of an existing table are brought up to date; its result goes to AfterUpdateTableKeys.</summary>
        public virtual object BeforeUpdateTableKeys(double current_version, double Final_Version) { return null; }

        public virtual void AfterUpdateTableKeys(double current_version, double Final_Version, object Obj) { }

        /// <summary>Runs before the user object of an existing table is brought up to date; its result goes to AfterUpdateUDO.</summary>
        public virtual object BeforeUpdateUdo(double current_version, double Final_Version) { return null; }

        public virtual void AfterUpdateUDO(double current_version, double Final_Version, object Obj) { }

        internal IUDOTable BuildTable()
        {
            return CreateUDOTable();
        }

        internal void BuildChildTables()
        {
            ChildTablesClasses.Clear();
            SetChildTables();
        }
    }
}
