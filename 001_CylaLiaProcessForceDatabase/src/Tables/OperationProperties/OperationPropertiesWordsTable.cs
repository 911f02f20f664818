/*
 * Defines a user-defined object table, of the master-data lines type, that stores one alphanumeric
 * WordCode per row. CreateUDOTable takes the column list built by DefineChildFields and sets the
 * capability flags on the resulting UDOTable. SetChildTables adds no child tables.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.Models;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.OperationProperties
{
    [TableInstall]
    public partial class OperationPropertiesWordsTable : UDOManager
    {
        public OperationPropertiesWordsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // The field list is built first because the UDOTable constructor takes it. Logging,
            // find and delete are enabled; archive, cancel, close, default form and year transfer
            // are disabled.
            IUDOTable udoTable = new UDOTable
                (DefineChildFields(), TableName, TableDescription, BoUTBTableType.bott_MasterDataLines)
            {
                RegisteredUDOName = this.TableName,
                RegisteredUDOCode = this.ObjectCode,
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanClose = BoYesNoEnum.tNO,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanYearTransfer = BoYesNoEnum.tNO,
            };

            return udoTable;
        }

        protected override void SetChildTables()
        {
            
        }

        private List<IUDOField> DefineChildFields()
        {
            List<IUDOField> fields = new List<IUDOField>();


            IUDOField wordCodeField = new UDOTableField();
            // The column is named from OperationPropertyWord.WordCode through nameof, so it
            // follows any rename of that property.
            wordCodeField.SetName(nameof(OperationPropertyWord.WordCode));
            wordCodeField.SetDescription("Word Code");
            wordCodeField.SetType(BoFieldTypes.db_Alpha);
            // Word codes are limited to 20 characters.
            wordCodeField.SetEditSize(20);
            fields.Add(wordCodeField);



            return fields;
        }

    }
}
