using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Schedule
{
    [TableInstall(2)]
    public partial class ChecklistsTable : UDOManager
    {
        public ChecklistsTable(IUIDIConnection connection)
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
            UDOTable.ArchiveTableName = "DORBEFEN_APMS3";
            return UDOTable;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            var field = new UDOTableField();
            field.SetName("TaskLineNum");
            field.SetDescription("Task Line No.");
            field.SetType(BoFieldTypes.db_Numeric);
                        field.SetEditSize(11);
            fields.Add(field);
            

            field = new UDOTableField();
            field.SetName("Sequence");
            field.SetDescription("Sequence");
            field.SetType(BoFieldTypes.db_Numeric);
                        fields.Add(field);
            

            field = new UDOTableField();
            field.SetName("CheckCode");
            field.SetDescription("Checkpoint Code");
            field.SetType(BoFieldTypes.db_Alpha);
                        field.SetEditSize(100);
            fields.Add(field);
            

            field = new UDOTableField();
            field.SetName("CheckScope");
            field.SetDescription("Check Scope");
            field.SetType(BoFieldTypes.db_Alpha);
                        field.SetEditSize(250);
            fields.Add(field);
            

            field = new UDOTableField();
							field.SetName("Type");
							field.SetDescription("Type");
field.SetType(BoFieldTypes.db_Alpha);
				field.ValidValuesMD.Add("CI","Checklist Item");
				field.ValidValuesMD.Add("QS","Question");
				field.ValidValuesMD.Add("QN","Quantitative");
				field.ValidValuesMD.Add("QL","Qualitative");
				field.ValidValuesMD.Add("IN","Inspection");
				field.ValidValuesMD.Add("MR","Meter Reading");
								field.SetEditSize(2);
												field.DefaultValue = "CI";
								fields.Add(field);

            

            field = new UDOTableField();
							field.SetName("RequiredEntry");
							field.SetDescription("Required Entry");
field.SetType(BoFieldTypes.db_Alpha);
				field.ValidValuesMD.Add("Y","Yes");
				field.ValidValuesMD.Add("N","No");
								field.SetEditSize(1);
												field.DefaultValue = "N";
								fields.Add(field);

            

            field = new UDOTableField();
							field.SetName("Done");
							field.SetDescription("Done");
field.SetType(BoFieldTypes.db_Alpha);
				field.ValidValuesMD.Add("Y","Yes");
				field.ValidValuesMD.Add("N","No");
								field.SetEditSize(1);
												field.DefaultValue = "N";
								fields.Add(field);

            

            field = new UDOTableField();
            field.SetName("MeterType");
            field.SetDescription("Meter Type");
            field.SetType(BoFieldTypes.db_Alpha);
                        field.SetEditSize(100);
            fields.Add(field);
            

            field = new UDOTableField();
            field.SetName("Findings");
            field.SetDescription("Findings");
            field.SetType(BoFieldTypes.db_Alpha);
                        field.SetEditSize(100);
            fields.Add(field);
            

            field = new UDOTableField();
            field.SetName("MICode");
            field.SetDescription("Maintainable Item Code");
            field.SetType(BoFieldTypes.db_Alpha);
                        field.SetEditSize(100);
            fields.Add(field);
            

            field = new UDOTableField();
							field.SetName("FollowUp");
							field.SetDescription("Follow-up");
field.SetType(BoFieldTypes.db_Alpha);
				field.ValidValuesMD.Add("Y","Yes");
				field.ValidValuesMD.Add("N","No");
								field.SetEditSize(1);
												field.DefaultValue = "N";
								fields.Add(field);

            

            field = new UDOTableField();
            field.SetName("MemoFollowUp");
            field.SetDescription("Memo Follow Up");
            field.SetType(BoFieldTypes.db_Memo);
            fields.Add(field);
            

            field = new UDOTableField();
							field.SetName("SourceFollowUp");
							field.SetDescription("Source of Follow-up");
field.SetType(BoFieldTypes.db_Alpha);
							field.SetEditSize(1);
												field.DefaultValue = "H";
								fields.Add(field);

            

            field = new UDOTableField();
            field.SetName("Remarks");
            field.SetDescription("Remarks");
            field.SetType(BoFieldTypes.db_Memo);
            fields.Add(field);
            

            return fields;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }
    }
}
