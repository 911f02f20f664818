// Replacement of the maker's framework (CylaLia.Core), written from its callers: the definition of
// a user table and of the user object (UDO) registered on it.
using System.Collections.Generic;
using SAPbobsCOM;

namespace CylaLia.Core.DI.Setup.UDO.Model
{
    public partial interface IUDOTable
    {
        string TableName { get; }
        string TableDescription { get; }
        BoUTBTableType TableType { get; }
        List<IUDOField> UDOFields { get; }
        List<IUDOFindColumn> UDOFindColumns { get; set; }
        List<IUDOTableKey> Keys { get; }
        string RegisteredUDOName { get; set; }
        string RegisteredUDOCode { get; set; }
        string ArchiveTableName { get; set; }
        BoYesNoEnum CanLog { get; set; }
        BoYesNoEnum CanFind { get; set; }
        BoYesNoEnum CanArchive { get; set; }
        BoYesNoEnum CanCancel { get; set; }
        BoYesNoEnum CanDelete { get; set; }
        BoYesNoEnum CanClose { get; set; }
        BoYesNoEnum CanCreateDefaultForm { get; set; }
        BoYesNoEnum CanYearTransfer { get; set; }
        BoYesNoEnum ManageSeries { get; set; }
        AuthorizationUDO Authorizations { get; set; }
        ReportTypeUDO ReportType { get; set; }
    }

    public partial class UDOTable : IUDOTable
    {
        public UDOTable(List<IUDOField> fields, string tableName, string tableDescription, BoUTBTableType tableType)
            : this(fields, null, tableName, tableDescription, tableType, null) { }

        public UDOTable(List<IUDOField> fields, string tableName, string tableDescription, BoUTBTableType tableType, List<IUDOTableKey> keys)
            : this(fields, null, tableName, tableDescription, tableType, keys) { }

        /// <summary>With the child table classes of its manager, which the setup reads from the manager itself.</summary>
        public UDOTable(List<IUDOField> fields, string tableName, string tableDescription, BoUTBTableType tableType, List<string> childTables, List<IUDOTableKey> keys)
            : this(fields, null, tableName, tableDescription, tableType, keys) { }

        public UDOTable(List<IUDOField> fields, List<IUDOFindColumn> findColumns, string tableName, string tableDescription, BoUTBTableType tableType)
            : this(fields, findColumns, tableName, tableDescription, tableType, null) { }

        public UDOTable(List<IUDOField> fields, List<IUDOFindColumn> findColumnsList, string name, string description,
            BoUTBTableType tableType, List<IUDOTableKey> keys)
        {
            UDOFields = fields ?? new List<IUDOField>();
            UDOFindColumns = findColumnsList ?? new List<IUDOFindColumn>();
            TableName = name;
            TableDescription = description;
            TableType = tableType;
            Keys = keys ?? new List<IUDOTableKey>();
        }

        public string TableName { get; private set; }
        public string TableDescription { get; private set; }
        public BoUTBTableType TableType { get; private set; }
        public List<IUDOField> UDOFields { get; private set; }
        public List<IUDOFindColumn> UDOFindColumns { get; set; }
        public List<IUDOTableKey> Keys { get; private set; }
        public string RegisteredUDOName { get; set; }
        public string RegisteredUDOCode { get; set; }
        public string ArchiveTableName { get; set; }
        public BoYesNoEnum CanLog { get; set; } = BoYesNoEnum.tNO;
        public BoYesNoEnum CanFind { get; set; } = BoYesNoEnum.tNO;
        public BoYesNoEnum CanArchive { get; set; } = BoYesNoEnum.tNO;
        public BoYesNoEnum CanCancel { get; set; } = BoYesNoEnum.tNO;
        public BoYesNoEnum CanDelete { get; set; } = BoYesNoEnum.tNO;
        public BoYesNoEnum CanClose { get; set; } = BoYesNoEnum.tNO;
        public BoYesNoEnum CanCreateDefaultForm { get; set; } = BoYesNoEnum.tNO;
        public BoYesNoEnum CanYearTransfer { get; set; } = BoYesNoEnum.tNO;
        public BoYesNoEnum ManageSeries { get; set; } = BoYesNoEnum.tNO;
        public AuthorizationUDO Authorizations { get; set; }
        public ReportTypeUDO ReportType { get; set; }
    }

    /// <summary>A report type of a user object with its layouts.</summary>
    public partial class ReportTypeUDO
    {
        public ReportTypeUDO(string typeName, string addOnName, string objectCode, List<DocumentLayoutInfo> layouts)
        {
            TypeName = typeName;
            AddOnName = addOnName;
            ObjectCode = objectCode;
            Layouts = layouts ?? new List<DocumentLayoutInfo>();
        }

        public string TypeName { get; private set; }
        public string AddOnName { get; private set; }
        public string ObjectCode { get; private set; }
        public List<DocumentLayoutInfo> Layouts { get; private set; }
    }
}
