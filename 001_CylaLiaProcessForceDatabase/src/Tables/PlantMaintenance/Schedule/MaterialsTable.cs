using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Schedule
{
    [TableInstall(2)]
    public partial class MaterialsTable : UDOManager
    {
        public MaterialsTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> tableFields = CreateFieldsForTable();
            List<IUDOTableKey> tableKeys = CreateKeysCollection();
            IUDOTable UDOTable = new UDOTable(tableFields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, tableKeys);
            UDOTable.RegisteredUDOName = TableName;
            UDOTable.RegisteredUDOCode = ObjectCode;
            UDOTable.CanLog = BoYesNoEnum.tYES;
            UDOTable.CanFind = BoYesNoEnum.tNO;
            UDOTable.CanArchive = BoYesNoEnum.tNO;
            UDOTable.CanCancel = BoYesNoEnum.tNO;
            UDOTable.CanDelete = BoYesNoEnum.tYES;
            UDOTable.CanClose = BoYesNoEnum.tNO;
            UDOTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            UDOTable.CanYearTransfer = BoYesNoEnum.tNO;
            UDOTable.ArchiveTableName = "DORBEFEN_APMS9";
            return UDOTable;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            var field = new UDOTableField();
            field.SetName("ItemCode");
            field.SetDescription("Item Code");
            field.SetType(BoFieldTypes.db_Alpha);
                        field.SetEditSize(50);
            fields.Add(field);
            

            field = new UDOTableField();
            field.SetName("RevisionCode");
            field.SetDescription("Revision Code");
            field.SetType(BoFieldTypes.db_Alpha);
                        field.SetEditSize(50);
            fields.Add(field);
            

            field = new UDOTableField();
            field.SetName("ItemName");
            field.SetDescription("Item Name");
            field.SetType(BoFieldTypes.db_Alpha);
                        field.SetEditSize(250);
            fields.Add(field);
            

            field = new UDOTableField();
            field.SetName("Quantity");
            field.SetDescription("Quantity");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(field);
            

            field = new UDOTableField();
            field.SetName("UoM");
            field.SetDescription("Unit of Measure");
            field.SetType(BoFieldTypes.db_Alpha);
                        field.SetEditSize(50);
            fields.Add(field);
            

            field = new UDOTableField();
            field.SetName("WhsCode");
            field.SetDescription("Warehouse Code");
            field.SetType(BoFieldTypes.db_Alpha);
                        field.SetEditSize(20);
            fields.Add(field);
            

            field = new UDOTableField();
            field.SetName("IssueType");
            field.SetDescription("Issue Type");
            field.SetType(BoFieldTypes.db_Alpha);
                        field.SetEditSize(15);
            fields.Add(field);
            

            return fields;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }
    }
}
