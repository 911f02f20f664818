/*
 * Defines the columns, unique index and UDO registration for a master-data-lines table whose rows
 * link a resource to one operation of a bill-of-materials routing, with archiving turned on.
 * CreateUDOTable is where it all comes together: it gets the column definitions from
 * CreateFieldsForTable and one unique index from CreateKeysCollection. It then wraps both,
 * together with TableName, TableDescription, ObjectCode and childTables, none of which are set in
 * this class body, into a single UDOTable. The index refers to columns by name only, so its
 * strings must match the SetName values in the field list exactly. SetChildTables adds nothing, so
 * this class contributes no child tables.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using BoFieldTypes = SAPbobsCOM.BoFieldTypes;
using BoFldSubTypes = SAPbobsCOM.BoFldSubTypes;
using BoUTBTableType = SAPbobsCOM.BoUTBTableType;
using BoYesNoEnum = SAPbobsCOM.BoYesNoEnum;

namespace CylaLia.ProcessForce.Database.Tables.BillOfMaterials
{
    [TableInstall]
    public partial class BillOfManufacturingRoutingOperationResourcesTable : UDOManager
    {
        /// <summary>
        /// Only passes the connection to UDOManager; no state of this class is set up here.
        /// </summary>
        public BillOfManufacturingRoutingOperationResourcesTable(IUIDIConnection con) : base(con)
        {
        }

        /// <summary>
        /// Left empty, so this class adds nothing to childTables before CreateUDOTable passes that
        /// collection on.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Builds the column list in the order the fields are added. Each field gets a name, a
        /// description and a BoFieldTypes type. Alphanumeric and numeric fields also get an edit
        /// size, float fields get the st_Quantity subtype instead of a size, and the memo field
        /// gets neither. The seven columns named in CreateKeysCollection must remain in this list
        /// under the same names, or the index would refer to columns that do not exist.
        /// </summary>
        protected List<IUDOField> CreateFieldsForTable()
        {
            var ListOfFields = new List<IUDOField>();

            // BomCode is the widest key column at 50 characters; the other alphanumeric key
            // columns (RevCode, RtgCode, RscCode, OprCode) allow 20.
            IUDOField MainTable_Field_BomCode_Object= new UDOTableField();
		    MainTable_Field_BomCode_Object.SetName("BomCode");
            MainTable_Field_BomCode_Object.SetDescription("BOM Code");
            MainTable_Field_BomCode_Object.SetType(BoFieldTypes.db_Alpha);
            MainTable_Field_BomCode_Object.SetEditSize(50);


			ListOfFields.Add(MainTable_Field_BomCode_Object);



            IUDOField MainTable_Field_RevCode_Object= new UDOTableField();
		    MainTable_Field_RevCode_Object.SetName("RevCode");
            MainTable_Field_RevCode_Object.SetDescription("Revision Code");
            MainTable_Field_RevCode_Object.SetType(BoFieldTypes.db_Alpha);
            MainTable_Field_RevCode_Object.SetEditSize(20);


			ListOfFields.Add(MainTable_Field_RevCode_Object);



            IUDOField MainTable_Field_RtgCode_Object= new UDOTableField();
		    MainTable_Field_RtgCode_Object.SetName("RtgCode");
            MainTable_Field_RtgCode_Object.SetDescription("Routing Code");
            MainTable_Field_RtgCode_Object.SetType(BoFieldTypes.db_Alpha);
            MainTable_Field_RtgCode_Object.SetEditSize(20);


			ListOfFields.Add(MainTable_Field_RtgCode_Object);

			

            IUDOField MainTable_Field_RscCode_Object= new UDOTableField();
		    MainTable_Field_RscCode_Object.SetName("RscCode");
            MainTable_Field_RscCode_Object.SetDescription("Resource Code");
            MainTable_Field_RscCode_Object.SetType(BoFieldTypes.db_Alpha);
            MainTable_Field_RscCode_Object.SetEditSize(20);


			ListOfFields.Add(MainTable_Field_RscCode_Object);

			

            // Unlike the neighbouring code columns, RtgOprCode is db_Numeric with size 10; it is
            // the fourth column of the unique index.
            IUDOField MainTable_Field_RtgOprCode_Object= new UDOTableField();
		    MainTable_Field_RtgOprCode_Object.SetName("RtgOprCode");
            MainTable_Field_RtgOprCode_Object.SetDescription("Routing-Operation Code");
            MainTable_Field_RtgOprCode_Object.SetType(BoFieldTypes.db_Numeric);
            MainTable_Field_RtgOprCode_Object.SetEditSize(10);


			ListOfFields.Add(MainTable_Field_RtgOprCode_Object);



            IUDOField MainTable_Field_OprCode_Object= new UDOTableField();
		    MainTable_Field_OprCode_Object.SetName("OprCode");
            MainTable_Field_OprCode_Object.SetDescription("Operation Code");
            MainTable_Field_OprCode_Object.SetType(BoFieldTypes.db_Alpha);
            MainTable_Field_OprCode_Object.SetEditSize(20);


			ListOfFields.Add(MainTable_Field_OprCode_Object);

			

            // RtgOprRscCode is a numeric column separate from the alphanumeric RscCode, and both
            // belong to the unique index. So the same RscCode may appear twice under one routing
            // operation as long as RtgOprRscCode differs, e.g. 1 and 2.
            IUDOField MainTable_Field_RtgOprRscCode_Object= new UDOTableField();
		    MainTable_Field_RtgOprRscCode_Object.SetName("RtgOprRscCode");
            MainTable_Field_RtgOprRscCode_Object.SetDescription("ResourceCode");
            MainTable_Field_RtgOprRscCode_Object.SetType(BoFieldTypes.db_Numeric);
            MainTable_Field_RtgOprRscCode_Object.SetEditSize(10);


			ListOfFields.Add(MainTable_Field_RtgOprRscCode_Object);

			

            // Single-character flag with no DefaultValue; only CycleCap, RscType and IssueType are
            // given defaults in this list.
            IUDOField MainTable_Field_IsDefault_Object= new UDOTableField();
		    MainTable_Field_IsDefault_Object.SetName("IsDefault");
            MainTable_Field_IsDefault_Object.SetDescription("Default");
            MainTable_Field_IsDefault_Object.SetType(BoFieldTypes.db_Alpha);
            MainTable_Field_IsDefault_Object.SetEditSize(1);


			ListOfFields.Add(MainTable_Field_IsDefault_Object);



            // The four time columns (QueueTime, SetupTime, RunTime, StockTime) are db_Float with
            // st_Quantity and no edit size, so they hold decimal values.
            IUDOField MainTable_Field_QueueTime_Object= new UDOTableField();
		    MainTable_Field_QueueTime_Object.SetName("QueueTime");
            MainTable_Field_QueueTime_Object.SetDescription("Queue Time");
            MainTable_Field_QueueTime_Object.SetType(BoFieldTypes.db_Float);
            MainTable_Field_QueueTime_Object.SetSubType(BoFldSubTypes.st_Quantity);


			ListOfFields.Add(MainTable_Field_QueueTime_Object);

			

            IUDOField MainTable_Field_SetupTime_Object= new UDOTableField();
		    MainTable_Field_SetupTime_Object.SetName("SetupTime");
            MainTable_Field_SetupTime_Object.SetDescription("Setup Time");
            MainTable_Field_SetupTime_Object.SetType(BoFieldTypes.db_Float);
            MainTable_Field_SetupTime_Object.SetSubType(BoFldSubTypes.st_Quantity);


			ListOfFields.Add(MainTable_Field_SetupTime_Object);

			

            IUDOField MainTable_Field_RunTime_Object= new UDOTableField();
		    MainTable_Field_RunTime_Object.SetName("RunTime");
            MainTable_Field_RunTime_Object.SetDescription("Run Time");
            MainTable_Field_RunTime_Object.SetType(BoFieldTypes.db_Float);
            MainTable_Field_RunTime_Object.SetSubType(BoFldSubTypes.st_Quantity);


			ListOfFields.Add(MainTable_Field_RunTime_Object);

			

            IUDOField MainTable_Field_StockTime_Object= new UDOTableField();
		    MainTable_Field_StockTime_Object.SetName("StockTime");
            MainTable_Field_StockTime_Object.SetDescription("Stock Time");
            MainTable_Field_StockTime_Object.SetType(BoFieldTypes.db_Float);
            MainTable_Field_StockTime_Object.SetSubType(BoFldSubTypes.st_Quantity);


			ListOfFields.Add(MainTable_Field_StockTime_Object);

			

            // The four rate columns are stored as db_Alpha with at most three characters, not as a
            // numeric type like the time columns above.
            IUDOField MainTable_Field_RunRate_Object= new UDOTableField();
		    MainTable_Field_RunRate_Object.SetName("RunRate");
            MainTable_Field_RunRate_Object.SetDescription("Run Rate");
            MainTable_Field_RunRate_Object.SetType(BoFieldTypes.db_Alpha);
            MainTable_Field_RunRate_Object.SetEditSize(3);


			ListOfFields.Add(MainTable_Field_RunRate_Object);

			

            IUDOField MainTable_Field_StockRate_Object= new UDOTableField();
		    MainTable_Field_StockRate_Object.SetName("StockRate");
            MainTable_Field_StockRate_Object.SetDescription("Stock Rate");
            MainTable_Field_StockRate_Object.SetType(BoFieldTypes.db_Alpha);
            MainTable_Field_StockRate_Object.SetEditSize(3);


			ListOfFields.Add(MainTable_Field_StockRate_Object);

			

            IUDOField MainTable_Field_SetupRate_Object= new UDOTableField();
		    MainTable_Field_SetupRate_Object.SetName("SetupRate");
            MainTable_Field_SetupRate_Object.SetDescription("Setup Rate");
            MainTable_Field_SetupRate_Object.SetType(BoFieldTypes.db_Alpha);
            MainTable_Field_SetupRate_Object.SetEditSize(3);


			ListOfFields.Add(MainTable_Field_SetupRate_Object);

			

            IUDOField MainTable_Field_QueueRate_Object= new UDOTableField();
		    MainTable_Field_QueueRate_Object.SetName("QueueRate");
            // QueueRate carries its own description, so the two rate columns can be told apart
            // wherever the description is displayed.
            MainTable_Field_QueueRate_Object.SetDescription("Queue Rate");
            MainTable_Field_QueueRate_Object.SetType(BoFieldTypes.db_Alpha);
            MainTable_Field_QueueRate_Object.SetEditSize(3);


			ListOfFields.Add(MainTable_Field_QueueRate_Object);

			

            // Another single-character flag column without a default value.
            IUDOField MainTable_Field_HasCycles_Object= new UDOTableField();
		    MainTable_Field_HasCycles_Object.SetName("HasCycles");
            MainTable_Field_HasCycles_Object.SetDescription("Has Cycles");
            MainTable_Field_HasCycles_Object.SetType(BoFieldTypes.db_Alpha);
            MainTable_Field_HasCycles_Object.SetEditSize(1);


			ListOfFields.Add(MainTable_Field_HasCycles_Object);

			

            IUDOField MainTable_Field_CycleCap_Object= new UDOTableField();
		    MainTable_Field_CycleCap_Object.SetName("CycleCap");
            MainTable_Field_CycleCap_Object.SetDescription("Resource capacity per Cycle");
            MainTable_Field_CycleCap_Object.SetType(BoFieldTypes.db_Float);
            MainTable_Field_CycleCap_Object.SetSubType(BoFldSubTypes.st_Quantity);
			// The default is given as the string "1" even though the column is db_Float, so a new
			// row starts with a capacity of 1 per cycle unless a value is supplied.
			MainTable_Field_CycleCap_Object.DefaultValue = "1";

			ListOfFields.Add(MainTable_Field_CycleCap_Object);

			

            // Numeric column limited to size 3, narrower than the size 10 used for the numeric
            // code columns.
            IUDOField MainTable_Field_NrOfResources_Object= new UDOTableField();
		    MainTable_Field_NrOfResources_Object.SetName("NrOfResources");
            MainTable_Field_NrOfResources_Object.SetDescription("Number of Resources");
            MainTable_Field_NrOfResources_Object.SetType(BoFieldTypes.db_Numeric);
            MainTable_Field_NrOfResources_Object.SetEditSize(3);


			ListOfFields.Add(MainTable_Field_NrOfResources_Object);

			

            IUDOField MainTable_Field_RscType_Object= new UDOTableField();
		    MainTable_Field_RscType_Object.SetName("RscType");
            MainTable_Field_RscType_Object.SetDescription("ResourceType");
            MainTable_Field_RscType_Object.SetType(BoFieldTypes.db_Alpha);
            MainTable_Field_RscType_Object.SetEditSize(1);
			// The default "M" is one character and fits the edit size of 1 set just above; a
			// default longer than the edit size would not fit the column.
			MainTable_Field_RscType_Object.DefaultValue = "M";

			ListOfFields.Add(MainTable_Field_RscType_Object);

			

            IUDOField MainTable_Field_MachineCode_Object= new UDOTableField();
		    MainTable_Field_MachineCode_Object.SetName("MachineCode");
            MainTable_Field_MachineCode_Object.SetDescription("Machine Code");
            MainTable_Field_MachineCode_Object.SetType(BoFieldTypes.db_Alpha);
            MainTable_Field_MachineCode_Object.SetEditSize(20);


			ListOfFields.Add(MainTable_Field_MachineCode_Object);

			

            // db_Memo is given no edit size, unlike the alphanumeric columns.
            IUDOField MainTable_Field_Remarks_Object= new UDOTableField();
		    MainTable_Field_Remarks_Object.SetName("Remarks");
            MainTable_Field_Remarks_Object.SetDescription("Remarks");
            MainTable_Field_Remarks_Object.SetType(BoFieldTypes.db_Memo);


			ListOfFields.Add(MainTable_Field_Remarks_Object);

			
			
            IUDOField MainTable_Field_IssueType_Object= new UDOTableField();
		    MainTable_Field_IssueType_Object.SetName("IssueType");
            MainTable_Field_IssueType_Object.SetDescription("Issue Type");
            MainTable_Field_IssueType_Object.SetType(BoFieldTypes.db_Alpha);
            MainTable_Field_IssueType_Object.SetEditSize(1);
			// Same one-character default "M" as RscType, again within an edit size of 1.
			MainTable_Field_IssueType_Object.DefaultValue = "M";
			ListOfFields.Add(MainTable_Field_IssueType_Object);


			
			
			// Project and the five cost-center columns OcrCode to OcrCode5 are declared with var
			// as UDOTableField rather than as IUDOField. They are still added to the same
			// IUDOField list, and each is alphanumeric with size 20.
			var MainTable_Field_Project_Object = new UDOTableField();
		    MainTable_Field_Project_Object.SetName("Project");
            MainTable_Field_Project_Object.SetDescription("Project");
            MainTable_Field_Project_Object.SetType(BoFieldTypes.db_Alpha);
            MainTable_Field_Project_Object.SetEditSize(20);
			ListOfFields.Add(MainTable_Field_Project_Object);



			
			
			var MainTable_Field_OcrCode_Object = new UDOTableField();;
		    MainTable_Field_OcrCode_Object.SetName("OcrCode");
            MainTable_Field_OcrCode_Object.SetDescription("Cost Center");
            MainTable_Field_OcrCode_Object.SetType(BoFieldTypes.db_Alpha);
            MainTable_Field_OcrCode_Object.SetEditSize(20);
			ListOfFields.Add(MainTable_Field_OcrCode_Object);



			
			
			var MainTable_Field_OcrCode2_Object = new UDOTableField();;
		    MainTable_Field_OcrCode2_Object.SetName("OcrCode2");
            MainTable_Field_OcrCode2_Object.SetDescription("Cost Center 2");
            MainTable_Field_OcrCode2_Object.SetType(BoFieldTypes.db_Alpha);
            MainTable_Field_OcrCode2_Object.SetEditSize(20);
			ListOfFields.Add(MainTable_Field_OcrCode2_Object);



			
			
			var MainTable_Field_OcrCode3_Object = new UDOTableField();
		    MainTable_Field_OcrCode3_Object.SetName("OcrCode3");
            MainTable_Field_OcrCode3_Object.SetDescription("Cost Center 3");
            MainTable_Field_OcrCode3_Object.SetType(BoFieldTypes.db_Alpha);
            MainTable_Field_OcrCode3_Object.SetEditSize(20);
			ListOfFields.Add(MainTable_Field_OcrCode3_Object);



			
			
			var MainTable_Field_OcrCode4_Object = new UDOTableField();
		    MainTable_Field_OcrCode4_Object.SetName("OcrCode4");
            MainTable_Field_OcrCode4_Object.SetDescription("Cost Center 4");
            MainTable_Field_OcrCode4_Object.SetType(BoFieldTypes.db_Alpha);
            MainTable_Field_OcrCode4_Object.SetEditSize(20);
			ListOfFields.Add(MainTable_Field_OcrCode4_Object);



			
			
			var MainTable_Field_OcrCode5_Object = new UDOTableField();
		    MainTable_Field_OcrCode5_Object.SetName("OcrCode5");
            MainTable_Field_OcrCode5_Object.SetDescription("Cost Center 5");
            MainTable_Field_OcrCode5_Object.SetType(BoFieldTypes.db_Alpha);
            MainTable_Field_OcrCode5_Object.SetEditSize(20);
			ListOfFields.Add(MainTable_Field_OcrCode5_Object);


			
			// The four total columns are db_Numeric with size 11, not db_Float like the matching
			// time columns, and they have no default.
			IUDOField MainTable_Field_QueueTotal_Object= new UDOTableField();
		    MainTable_Field_QueueTotal_Object.SetName("QueueTotal");
            MainTable_Field_QueueTotal_Object.SetDescription("Queue Total");
            MainTable_Field_QueueTotal_Object.SetType(BoFieldTypes.db_Numeric);
            MainTable_Field_QueueTotal_Object.SetEditSize(11);


			ListOfFields.Add(MainTable_Field_QueueTotal_Object);

			

            IUDOField MainTable_Field_SetupTotal_Object= new UDOTableField();
		    MainTable_Field_SetupTotal_Object.SetName("SetupTotal");
            MainTable_Field_SetupTotal_Object.SetDescription("Setup Total");
            MainTable_Field_SetupTotal_Object.SetType(BoFieldTypes.db_Numeric);
            MainTable_Field_SetupTotal_Object.SetEditSize(11);


			ListOfFields.Add(MainTable_Field_SetupTotal_Object);

			

            IUDOField MainTable_Field_RunTotal_Object= new UDOTableField();
		    MainTable_Field_RunTotal_Object.SetName("RunTotal");
            MainTable_Field_RunTotal_Object.SetDescription("Run Total");
            MainTable_Field_RunTotal_Object.SetType(BoFieldTypes.db_Numeric);
            MainTable_Field_RunTotal_Object.SetEditSize(11);


			ListOfFields.Add(MainTable_Field_RunTotal_Object);

			

            IUDOField MainTable_Field_StockTotal_Object= new UDOTableField();
		    MainTable_Field_StockTotal_Object.SetName("StockTotal");
            MainTable_Field_StockTotal_Object.SetDescription("Stock Total");
            MainTable_Field_StockTotal_Object.SetType(BoFieldTypes.db_Numeric);
            MainTable_Field_StockTotal_Object.SetEditSize(11);


			ListOfFields.Add(MainTable_Field_StockTotal_Object);

			

			
            // The list is returned as built; field names are not checked for duplicates here.
            return ListOfFields;
        }

        /// <summary>
        /// Builds one unique index named "Index" over seven columns. A row whose BomCode, RevCode,
        /// RtgCode, RtgOprCode, OprCode, RtgOprRscCode and RscCode all equal those of an existing
        /// row breaks the index, while rows differing in any one column, for example only RscCode,
        /// do not. The column names are plain strings, so renaming a field in CreateFieldsForTable
        /// requires the same change here.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            var listOfKeys = new List<IUDOTableKey>();
            // The column order in this array differs from the field order: RtgOprRscCode comes
            // before RscCode here.
            var key_object = new UDOTableKey("Index", TableName, new[] {"BomCode", "RevCode", "RtgCode", "RtgOprCode", "OprCode", "RtgOprRscCode", "RscCode"}) {Unique = BoYesNoEnum.tYES};
			listOfKeys.Add(key_object);
            return listOfKeys;
        }

        /// <summary>
        /// Builds the fields first and the key second, then combines both into a
        /// bott_MasterDataLines table. childTables is passed on as it stands after the empty
        /// SetChildTables.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var ListOfFields = CreateFieldsForTable();
            // RegisteredUDOName reuses TableName, so the UDO and its table share one name, and
            // RegisteredUDOCode comes from ObjectCode. CanArchive is on, and ArchiveTableName
            // gives the table used for archived rows.
            var UDOTable = new UDOTable(ListOfFields, TableName, TableDescription,
                BoUTBTableType.bott_MasterDataLines, childTables, CreateKeysCollection())
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                CanArchive = BoYesNoEnum.tYES,
                ArchiveTableName = "DORBEFEN_ABOM16"
            };
            return UDOTable;
        }

    }
}
