/*
 * Describes the routing-operation lines of a bill of materials as a master-data-lines table and
 * builds its UDO registration with archiving enabled. CreateUDOTable gets the columns from
 * CreateFieldsForTable and one unique index from CreateKeysCollection. It then combines them with
 * TableName, TableDescription, ObjectCode and childTables, none of which are assigned in this
 * class body. The index covers BomCode, RevCode, RtgCode, RtgOprCode and OprCode. The resources
 * table keys on these same five columns, with the same types and widths, plus RtgOprRscCode and
 * RscCode.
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
    public partial class BillOfManufacturingRoutingOperationsTable : UDOManager
    {
        /// <summary>
        /// Only passes the connection to UDOManager; nothing else is initialised.
        /// </summary>
        public BillOfManufacturingRoutingOperationsTable(IUIDIConnection connection) : base(connection)
        {
        }
        /// <summary>
        /// One unique index named "Index" over five columns. For a given BomCode, RevCode and
        /// RtgCode, each pair of RtgOprCode and OprCode may appear only once; RtgOprCode 10 and 20
        /// with the same OprCode are both allowed. The names are plain strings and must match the
        /// SetName values in CreateFieldsForTable.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {

            var listOfKeys = new List<IUDOTableKey>();

            var key_object = new UDOTableKey("Index", TableName, new[] {"BomCode", "RevCode", "RtgCode", "RtgOprCode", "OprCode"}) {Unique = BoYesNoEnum.tYES};

			listOfKeys.Add(key_object);

            return listOfKeys;

        }

        /// <summary>
        /// Adds the five key columns first, then the sequence, overlay, remark, flag, test-protocol
        /// and phantom columns. Alphanumeric and numeric fields get an edit size, float fields get
        /// st_Quantity instead, and Remarks is a db_Memo with neither.
        /// </summary>
        protected List<IUDOField> CreateFieldsForTable()
        {
            var ListOfFields = new List<IUDOField>();

			#region Fields

            // The key columns use the same types and widths as in the resources table: BomCode 50,
            // RevCode, RtgCode and OprCode 20, and RtgOprCode numeric 10.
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

			

            // OprSequence is numeric but not part of the unique index, so two operation rows of
            // the same routing may share a sequence value.
            IUDOField MainTable_Field_OprSequence_Object= new UDOTableField();
		    MainTable_Field_OprSequence_Object.SetName("OprSequence");
            MainTable_Field_OprSequence_Object.SetDescription("Operation Sequence");
            MainTable_Field_OprSequence_Object.SetType(BoFieldTypes.db_Numeric);
            MainTable_Field_OprSequence_Object.SetEditSize(10);


			ListOfFields.Add(MainTable_Field_OprSequence_Object);

			

            // Overlay data is split over three columns: a numeric OprOverlayId, an alphanumeric
            // OprOverlayCode of 20 characters, and a decimal OprOverlayQty.
            IUDOField MainTable_Field_OprOverlayId_Object= new UDOTableField();
		    MainTable_Field_OprOverlayId_Object.SetName("OprOverlayId");
            MainTable_Field_OprOverlayId_Object.SetDescription("Operation Overlay ID");
            MainTable_Field_OprOverlayId_Object.SetType(BoFieldTypes.db_Numeric);
            MainTable_Field_OprOverlayId_Object.SetEditSize(10);


			ListOfFields.Add(MainTable_Field_OprOverlayId_Object);

			

            IUDOField MainTable_Field_OprOverlayCode_Object= new UDOTableField();
		    MainTable_Field_OprOverlayCode_Object.SetName("OprOverlayCode");
            MainTable_Field_OprOverlayCode_Object.SetDescription("Operation Overlay Code");
            MainTable_Field_OprOverlayCode_Object.SetType(BoFieldTypes.db_Alpha);
            MainTable_Field_OprOverlayCode_Object.SetEditSize(20);


			ListOfFields.Add(MainTable_Field_OprOverlayCode_Object);

			

            IUDOField MainTable_Field_OprOverlayQty_Object= new UDOTableField();
		    MainTable_Field_OprOverlayQty_Object.SetName("OprOverlayQty");
            MainTable_Field_OprOverlayQty_Object.SetDescription("Operation Overlay Quantity");
            MainTable_Field_OprOverlayQty_Object.SetType(BoFieldTypes.db_Float);
            MainTable_Field_OprOverlayQty_Object.SetSubType(BoFldSubTypes.st_Quantity);


			ListOfFields.Add(MainTable_Field_OprOverlayQty_Object);



            IUDOField MainTable_Field_Remarks_Object= new UDOTableField();
		    MainTable_Field_Remarks_Object.SetName("Remarks");
            MainTable_Field_Remarks_Object.SetDescription("Remarks");
            MainTable_Field_Remarks_Object.SetType(BoFieldTypes.db_Memo);


			ListOfFields.Add(MainTable_Field_Remarks_Object);

			

            // Each single-character flag in this list (IgnoreYield, HasRelations, QCActive,
            // Rounding, ForceExecOrder, BindPhantom) defaults to "N", which fits its edit size of
            // 1.
            IUDOField MainTable_Field_IgnoreYield_Object= new UDOTableField();
		    MainTable_Field_IgnoreYield_Object.SetName("IgnoreYield");
            MainTable_Field_IgnoreYield_Object.SetDescription("Calculate without Yield");
            MainTable_Field_IgnoreYield_Object.SetType(BoFieldTypes.db_Alpha);
			MainTable_Field_IgnoreYield_Object.DefaultValue = "N";
            MainTable_Field_IgnoreYield_Object.SetEditSize(1);


			ListOfFields.Add(MainTable_Field_IgnoreYield_Object);



            IUDOField MainTable_Field_HasRelations_Object= new UDOTableField();
		    MainTable_Field_HasRelations_Object.SetName("HasRelations");
            MainTable_Field_HasRelations_Object.SetDescription("HasRelations");
            MainTable_Field_HasRelations_Object.SetType(BoFieldTypes.db_Alpha);
			MainTable_Field_HasRelations_Object.DefaultValue = "N";
            MainTable_Field_HasRelations_Object.SetEditSize(1);


			ListOfFields.Add(MainTable_Field_HasRelations_Object);



            IUDOField MainTable_Field_RelationType_Object= new UDOTableField();
		    MainTable_Field_RelationType_Object.SetName("RelationType");
            MainTable_Field_RelationType_Object.SetDescription("RelationType");
            MainTable_Field_RelationType_Object.SetType(BoFieldTypes.db_Alpha);
			// RelationType is the only two-character column here, sized to hold its default "NO";
			// an edit size of 1 would make that default too long.
			MainTable_Field_RelationType_Object.DefaultValue = "NO";
            MainTable_Field_RelationType_Object.SetEditSize(2);


			ListOfFields.Add(MainTable_Field_RelationType_Object);

			

            IUDOField MainTable_Field_QCActive_Object= new UDOTableField();
		    MainTable_Field_QCActive_Object.SetName("QCActive");
            MainTable_Field_QCActive_Object.SetDescription("QC Active");
            MainTable_Field_QCActive_Object.SetType(BoFieldTypes.db_Alpha);
			MainTable_Field_QCActive_Object.DefaultValue = "N";
            MainTable_Field_QCActive_Object.SetEditSize(1);


			ListOfFields.Add(MainTable_Field_QCActive_Object);



            IUDOField MainTable_Field_Rounding_Object= new UDOTableField();
		    MainTable_Field_Rounding_Object.SetName("Rounding");
            MainTable_Field_Rounding_Object.SetDescription("Rounding");
            MainTable_Field_Rounding_Object.SetType(BoFieldTypes.db_Alpha);
			MainTable_Field_Rounding_Object.DefaultValue = "N";
            MainTable_Field_Rounding_Object.SetEditSize(1);


			ListOfFields.Add(MainTable_Field_Rounding_Object);

			

            // Alphanumeric column of 20 characters with no default, unlike the flag columns around
            // it.
            IUDOField MainTable_Field_TestProtocolNo_Object= new UDOTableField();
		    MainTable_Field_TestProtocolNo_Object.SetName("TestProtocolNo");
            MainTable_Field_TestProtocolNo_Object.SetDescription("Test Protocol Number");
            MainTable_Field_TestProtocolNo_Object.SetType(BoFieldTypes.db_Alpha);
            MainTable_Field_TestProtocolNo_Object.SetEditSize(20);


			ListOfFields.Add(MainTable_Field_TestProtocolNo_Object);



            IUDOField MainTable_Field_ForceExecOrder_Object= new UDOTableField();
		    MainTable_Field_ForceExecOrder_Object.SetName("ForceExecOrder");
            MainTable_Field_ForceExecOrder_Object.SetDescription("Force Execution Order");
            MainTable_Field_ForceExecOrder_Object.SetType(BoFieldTypes.db_Alpha);
			MainTable_Field_ForceExecOrder_Object.DefaultValue = "N";
            MainTable_Field_ForceExecOrder_Object.SetEditSize(1);


			ListOfFields.Add(MainTable_Field_ForceExecOrder_Object);

			

            // PhantomBOMCode allows 50 characters, the same width as BomCode.
            IUDOField MainTable_Field_PhantomBOMCode_Object= new UDOTableField();
		    MainTable_Field_PhantomBOMCode_Object.SetName("PhantomBOMCode");
            MainTable_Field_PhantomBOMCode_Object.SetDescription("Phantom BOM Code");
            MainTable_Field_PhantomBOMCode_Object.SetType(BoFieldTypes.db_Alpha);
            MainTable_Field_PhantomBOMCode_Object.SetEditSize(50);


			ListOfFields.Add(MainTable_Field_PhantomBOMCode_Object);



            IUDOField MainTable_Field_BindPhantom_Object= new UDOTableField();
		    MainTable_Field_BindPhantom_Object.SetName("BindPhantom");
            MainTable_Field_BindPhantom_Object.SetDescription("Bind Phantom");
            MainTable_Field_BindPhantom_Object.SetType(BoFieldTypes.db_Alpha);
			MainTable_Field_BindPhantom_Object.DefaultValue = "N";
            MainTable_Field_BindPhantom_Object.SetEditSize(1);


			ListOfFields.Add(MainTable_Field_BindPhantom_Object);

			

			#endregion
				
            // Returns the fields in the order they were added.
            return ListOfFields;
        }

        /// <summary>
        /// Empty, so this class adds nothing to childTables before CreateUDOTable uses it.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Same assembly as the resources table: fields, then key, then one bott_MasterDataLines
        /// UDOTable registered under TableName and ObjectCode. Archiving is on, with its own
        /// archive table name.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var ListOfFields = CreateFieldsForTable();
            var UDOTable = new UDOTable(ListOfFields, TableName, TableDescription,
                BoUTBTableType.bott_MasterDataLines,
                childTables, CreateKeysCollection())
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                CanArchive = BoYesNoEnum.tYES,
                ArchiveTableName = "DORBEFEN_ABOM12"
            };
            return UDOTable;
        }

    }
}
