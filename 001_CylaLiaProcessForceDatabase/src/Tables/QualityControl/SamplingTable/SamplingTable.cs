/*
 * Defines the sampling master data object for SAP Business One through the DI API. CreateUDOTable
 * takes the header fields, find columns and unique key from the three private Define methods and
 * wraps them, with the object's flags and one authorization entry, into a single UDOTable of type
 * bott_MasterData. SetChildTables adds nothing, so the object has no line tables. TableName,
 * TableDescription, ObjectCode and ArchiveTableName are read here but not set.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.SamplingTable
{
    [TableInstall]

    public partial class SamplingTable : UDOManager
    {
        public SamplingTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Logging, find and delete are enabled; archive, cancel, close, default form and year
        /// transfer are disabled.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // One authorization entry with full/read/none levels, filed under DORBEFEN_QCSET and
            // tied to this object's table name and code.
            var AuthDefinition = new List<DocumentAuthorizationInfo>
            {
                new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_QCSET", BoUPTOptions.bou_FullReadNone, 2, ObjectCode)
            };
            List<IUDOField> childFields = DefineHeaderFields();
            List<IUDOFindColumn> findColumns = DefineFindColumns();
            List<IUDOTableKey> keys = DefineKeys();

            var result = new UDOTable(childFields, findColumns, TableName, TableDescription, BoUTBTableType.bott_MasterData, keys)
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanClose = BoYesNoEnum.tNO,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanYearTransfer = BoYesNoEnum.tNO,
                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, AuthDefinition)
            }; 
            return result;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> DefineHeaderFields()
        {
            var result = new List<IUDOField>();

            // This user field is named Code but is separate from the table's built-in Code column.
            // It holds up to 50 characters, Name allows 100, and Remarks is memo text.
            IUDOField field = new UDOTableField();
            field.SetName("Code");
            field.SetDescription("Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            result.Add(field);
            
            field = new UDOTableField();
            field.SetName("Name");
            field.SetDescription("Name");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            result.Add(field);

            field = new UDOTableField();
            field.SetName("Remarks");
            field.SetDescription("Remarks");
            field.SetType(BoFieldTypes.db_Memo);
            result.Add(field);


            return result;
        }
        private List<IUDOFindColumn> DefineFindColumns()
        {
            var result = new List<IUDOFindColumn>();
            // The built-in Code column comes first, then the user fields with their U_ prefix;
            // Code and U_Code both show the caption Code.
            IUDOFindColumn field = new UDOFindColumn();
            field.SetColumnAlias("Code");
            field.SetColumnDescription("Code");
            result.Add(field);

            field = new UDOFindColumn();
            field.SetColumnAlias("U_Code");
            field.SetColumnDescription("Code");
            result.Add(field);

            field = new UDOFindColumn();
            field.SetColumnAlias("U_Name");
            field.SetColumnDescription("Name");
            result.Add(field);

            field = new UDOFindColumn();
            field.SetColumnAlias("U_Remarks");
            field.SetColumnDescription("Remarks");
            result.Add(field);
     
            return result;
        }

        private List<IUDOTableKey> DefineKeys()
        {
            var result = new List<IUDOTableKey>();
            // Unique index on the user field Code, so two sampling records cannot share that
            // value, whatever their built-in Code.
            result.Add(new UDOTableKey("Index", TableName, "Code") { Unique = BoYesNoEnum.tYES });
            return result;
        }
    }
}
