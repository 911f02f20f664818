/*
 * Defines the lines table that PropertiesTable lists as its child, holding one 20-character
 * WordCode per line. CreateUDOTable wraps that single field in a master data lines UDOTable and
 * takes the name, code and archive table from the base class. SetChildTables adds nothing.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using System.Collections.Generic;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ResourcesProperty
{
    [TableInstall]
    public partial class ResourcesPropertyWordsTable:UDOManager
    {
        public ResourcesPropertyWordsTable(IUIDIConnection connection): base(connection) {}

        protected override IUDOTable CreateUDOTable()
        {
            IUDOTable udoTable = new UDOTable(
                DefineChildFields(), TableName, TableDescription, BoUTBTableType.bott_MasterDataLines);
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.ArchiveTableName = ArchiveTableName;
            udoTable.CanLog = BoYesNoEnum.tYES;
            // Find is on for these lines, unlike the accounts lines table. Archive and close are
            // off here but on for the property header.
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;

            return udoTable;
        }

        protected override void SetChildTables()
        {
            
        }

        private List<IUDOField> DefineChildFields()
        {
            List<IUDOField> fields = new List<IUDOField>();

	        IUDOField field = new UDOTableField();
            field.SetName("WordCode");
	        field.SetDescription("Word Code");
	        field.SetType(BoFieldTypes.db_Alpha);
	        // This is 20 characters, the same width as RscPrpCode on the header.
	        field.SetEditSize(20);
            fields.Add(field);

            return fields;
        }
    }
}
