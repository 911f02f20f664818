// Replacement of the maker's framework (CylaLia.Core), written from its callers: the definition of
// a user field (of a user table or of a system table) and of a find column.

using System.Collections;
using System.Collections.Generic;
using SAPbobsCOM;

namespace CylaLia.Core.DI.Setup.UDO.Model
{
    public partial interface IUDOField
    {
        string Name { get; set; }
        string Description { get; set; }
        BoFieldTypes Type { get; set; }
        BoFldSubTypes SubType { get; set; }
        int EditSize { get; set; }
        string DefaultValue { get; set; }
        Dictionary<string, string> ValidValuesMD { get; set; }
        string LinkedTable { get; set; }
        bool PrimaryKey { get; set; }

        IUDOField SetName(string name);
        IUDOField SetDescription(string description);
        IUDOField SetType(BoFieldTypes type);
        IUDOField SetSubType(BoFldSubTypes subType);
        IUDOField SetEditSize(int size);
        IUDOField SetDefaultValue(string value);
        IUDOField SetPrimaryKey(bool primaryKey);
    }

    public partial class UDOTableField : IUDOField
    {
        public string Name { get; set; }

        /// <summary>Another name of Name, as some callers set it.</summary>
        public string UDFName { get { return Name; } set { Name = value; } }

        public string Description { get; set; }

        public BoFieldTypes Type { get; set; }

        /// <summary>Another name of Type, as some callers set it.</summary>
        public BoFieldTypes FieldType { get { return Type; } set { Type = value; } }

        public BoFldSubTypes SubType { get; set; } = BoFldSubTypes.st_None;

        public int EditSize { get; set; }

        /// <summary>Another name of EditSize, as some callers set it.</summary>
        public int Size { get { return EditSize; } set { EditSize = value; } }

        public string DefaultValue { get; set; }

        public Dictionary<string, string> ValidValuesMD { get; set; } = new Dictionary<string, string>();

        /// <summary>Valid values given as a table of value to description (null: none).</summary>
        public Hashtable ValuesHashtable
        {
            get { return new Hashtable(ValidValuesMD); }
            set
            {
                ValidValuesMD = new Dictionary<string, string>();
                if (value != null)
                    foreach (DictionaryEntry e in value)
                        ValidValuesMD[e.Key.ToString()] = e.Value?.ToString();
            }
        }

        public string LinkedTable { get; set; }

        public bool PrimaryKey { get; set; }

        // The other names under which some callers set the same values in an object initializer.
        public string name { get { return Name; } set { Name = value; } }
        public string description { get { return Description; } set { Description = value; } }
        public BoFieldTypes type { get { return Type; } set { Type = value; } }
        public BoFldSubTypes subtype { get { return SubType; } set { SubType = value; } }
        public int editsize { get { return EditSize; } set { EditSize = value; } }
        public string defaultValue { get { return DefaultValue; } set { DefaultValue = value; } }
        public Dictionary<string, string> valuesValidValues { get { return ValidValuesMD; } }

        public IUDOField SetName(string name) { Name = name; return this; }
        public IUDOField SetDescription(string description) { Description = description; return this; }
        public IUDOField SetType(BoFieldTypes type) { Type = type; return this; }
        public IUDOField SetSubType(BoFldSubTypes subType) { SubType = subType; return this; }
        public IUDOField SetEditSize(int size) { EditSize = size; return this; }
        public IUDOField SetDefaultValue(string value) { DefaultValue = value; return this; }
        public IUDOField SetPrimaryKey(bool primaryKey) { PrimaryKey = primaryKey; return this; }
    }

    /// <summary>A user field added to a table of the company (a system table or another's table).</summary>
    public partial interface ICustomField : IUDOField
    {
        string TableName { get; set; }
        IUDOField SetTableName(string tableName);
    }

    public partial class TableCustomField : UDOTableField, ICustomField
    {
        public string TableName { get; set; }

        public IUDOField SetTableName(string tableName) { TableName = tableName; return this; }
    }

    public partial interface IUDOFindColumn
    {
        string ColumnAlias { get; set; }
        string ColumnDescription { get; set; }
        IUDOFindColumn SetColumnAlias(string alias);
        IUDOFindColumn SetColumnDescription(string description);
    }

    public partial class UDOFindColumn : IUDOFindColumn
    {
        public UDOFindColumn() { }

        public UDOFindColumn(string alias, string description)
        {
            ColumnAlias = alias;
            ColumnDescription = description;
        }

        public string ColumnAlias { get; set; }
        public string ColumnDescription { get; set; }
        public IUDOFindColumn SetColumnAlias(string alias) { ColumnAlias = alias; return this; }
        public IUDOFindColumn SetColumnDescription(string description) { ColumnDescription = description; return this; }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers: a field's name
// (without the U_ prefix) and description as the pick selectors read them.
namespace CylaLia.Core.DI.Setup.UDO.Model
{
    public partial interface ICustomField
    {
        string GetName();
        string GetDescription();
    }

    public partial class TableCustomField
    {
        public string GetName() { return Name; }
        public string GetDescription() { return Description; }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// a user field's type, sub type and size, as the pick order's batch selector reads a system table's
// user fields (GetType hides object.GetType on the interface, as its callers switch on it).
namespace CylaLia.Core.DI.Setup.UDO.Model
{
    public partial interface ICustomField
    {
        new BoFieldTypes GetType();
        BoFldSubTypes GetSubType();
        int GetEditSize();
    }

    public partial class TableCustomField
    {
        public new BoFieldTypes GetType() { return Type; }
        public BoFldSubTypes GetSubType() { return SubType; }
        public int GetEditSize() { return EditSize; }
    }
}
