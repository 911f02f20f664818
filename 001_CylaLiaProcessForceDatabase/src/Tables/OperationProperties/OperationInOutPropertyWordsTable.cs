/*
 * Defines a user-defined object table with one alphanumeric WordCode column, set up as a
 * master-data lines table. CreateUDOTable gets the field list from DefineChildFields and wraps it
 * in a UDOTable with fixed capability flags. SetChildTables adds nothing, so the table has no
 * children of its own.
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
    public partial class OperationInOutPropertyWordsTable:UDOManager
    {
        public OperationInOutPropertyWordsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // The UDO is registered under the table's own name. Logging, find and delete are on,
            // while archive, cancel, close, default form and year transfer are off.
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
            // nameof keeps the column name equal to the model property, so renaming WordCode on
            // OperationInOutPropertyWord also renames this column.
            wordCodeField.SetName(nameof(OperationInOutPropertyWord.WordCode));
            wordCodeField.SetDescription("Word Code");
            wordCodeField.SetType(BoFieldTypes.db_Alpha);
            // The column holds at most 20 characters of text.
            wordCodeField.SetEditSize(20);
            fields.Add(wordCodeField);

            

            return fields;
        }
    }
}
