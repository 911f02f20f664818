/*
 * Describes a flat user table of per-item planning data: item, revision, BOM code, warehouse, lead
 * times, order quantities and stock levels for a scenario. CreateUDOTable takes the twenty-seven
 * fields from CreateFieldsForHeaderTable and wraps them in a UDOTable of type
 * bott_NoObjectAutoIncrement. It names and codes that table from the TableName and ObjectCode
 * members and sets a fixed group of capability flags. No find columns or keys are passed, and
 * SetChildTables registers nothing, so the object has no line tables.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Scenario
{
    [TableInstall()]
    public partial class MRPBOMTree : UDOManager
    {
        /// <summary>
        /// The connection is passed straight to the UDOManager constructor, and nothing else
        /// happens here.
        /// </summary>
        public MRPBOMTree(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// The fields are built first because the UDOTable constructor takes them. The registered
        /// name and code are set next, then the capability flags for the registered object.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForHeaderTable();
            // In the DI API, bott_NoObjectAutoIncrement is the user-table type that is not tied to
            // a business-object type and gets an auto-incremented key. That differs from the
            // master-data and lines types used by the other tables here.
            IUDOTable uDOTable = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_NoObjectAutoIncrement);
            // The object is registered under the table name itself, while its code comes from
            // ObjectCode, so the two values need not match.
            uDOTable.RegisteredUDOName = TableName;
            uDOTable.RegisteredUDOCode = ObjectCode;
            // Logging, find, archive, delete and close are switched on, and cancel, default form
            // creation and year transfer are off. Unlike the scenario line tables, no
            // ArchiveTableName is set here.
            uDOTable.CanLog = BoYesNoEnum.tYES;
            uDOTable.CanFind = BoYesNoEnum.tYES;
            uDOTable.CanArchive = BoYesNoEnum.tYES;
            uDOTable.CanCancel = BoYesNoEnum.tNO;
            uDOTable.CanDelete = BoYesNoEnum.tYES;
            uDOTable.CanClose = BoYesNoEnum.tYES;
            uDOTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            uDOTable.CanYearTransfer = BoYesNoEnum.tNO;
            return uDOTable;
        }

        /// <summary>
        /// No child tables are registered, so this object stays a single table.
        /// </summary>
        protected override void SetChildTables()
        {

        }

        /// <summary>
        /// Returns the header fields in the order they are added. Each one follows the same steps:
        /// a new UDOTableField, then name, description and type, and for text fields an edit size
        /// that caps the length in characters.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var fields = new List<IUDOField>();

            // Alpha fields take their maximum length from SetEditSize, so ScenarioGuid holds up to
            // 200 characters.
            IUDOField field1 = new UDOTableField();
            field1.SetName("ScenarioGuid");
            field1.SetDescription("ScenarioGuid");
            field1.SetType(BoFieldTypes.db_Alpha);
            field1.SetEditSize(200);
            fields.Add(field1);

            IUDOField field2 = new UDOTableField();
            field2.SetName("ItemCode");
            field2.SetDescription("ItemCode");
            field2.SetType(BoFieldTypes.db_Alpha);
            field2.SetEditSize(50);
            fields.Add(field2);

            IUDOField field3 = new UDOTableField();
            field3.SetName("RevisionCode");
            field3.SetDescription("RevisionCode");
            field3.SetType(BoFieldTypes.db_Alpha);
            field3.SetEditSize(20);
            fields.Add(field3);

            IUDOField field4 = new UDOTableField();
            field4.SetName("DefaultRevisionCode");
            field4.SetDescription("DefaultRevisionCode");
            field4.SetType(BoFieldTypes.db_Alpha);
            field4.SetEditSize(200);
            fields.Add(field4);

            // LeadTime, Tolerance and MaxCumulativeLeadTime are db_Numeric, which means whole
            // numbers, and they get no edit size here.
            IUDOField field5 = new UDOTableField();
            field5.SetName("LeadTime");
            field5.SetDescription("LeadTime");
            field5.SetType(BoFieldTypes.db_Numeric);
            fields.Add(field5);

            IUDOField field6 = new UDOTableField();
            field6.SetName("PrcrmntMtd");
            field6.SetDescription("PrcrmntMtd");
            field6.SetType(BoFieldTypes.db_Alpha);
            field6.SetEditSize(10);
            fields.Add(field6);

            IUDOField field7 = new UDOTableField();
            // MaterialPhantom is a one-character text field, as are IsBasedFromMRPScenario,
            // ILeadTimeScope and ComponentWH. None of these fields is given a default value.
            field7.SetName("MaterialPhantom");
            field7.SetDescription("MaterialPhantom");
            field7.SetType(BoFieldTypes.db_Alpha);
            field7.SetEditSize(1);
            fields.Add(field7);

            IUDOField field8 = new UDOTableField();
            field8.SetName("Tolerance");
            field8.SetDescription("Tolerance");
            field8.SetType(BoFieldTypes.db_Numeric);
            fields.Add(field8);

            // Quantity values pair db_Float with the st_Quantity subtype, which marks them as
            // quantities in SAP Business One. The same pair is used for OrderMultiple, Maximum,
            // OrderInterval, OnHand and the three stock-level fields.
            IUDOField field9 = new UDOTableField();
            field9.SetName("Minimum");
            field9.SetDescription("Minimum");
            field9.SetType(BoFieldTypes.db_Float);
            field9.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(field9);

            IUDOField field10 = new UDOTableField();
            field10.SetName("OrderMultiple");
            field10.SetDescription("OrderMultiple");
            field10.SetType(BoFieldTypes.db_Float);
            field10.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(field10);

            IUDOField field11 = new UDOTableField();
            field11.SetName("Maximum");
            field11.SetDescription("Maximum");
            field11.SetType(BoFieldTypes.db_Float);
            field11.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(field11);

            IUDOField field12 = new UDOTableField();
            field12.SetName("WhsCode");
            field12.SetDescription("WhsCode");
            field12.SetType(BoFieldTypes.db_Alpha);
            field12.SetEditSize(200);
            fields.Add(field12);

            IUDOField field13 = new UDOTableField();
            field13.SetName("DfltWhsCode");
            field13.SetDescription("DfltWhsCode");
            field13.SetType(BoFieldTypes.db_Alpha);
            field13.SetEditSize(200);
            fields.Add(field13);

            // ItemInternalLeadTime and RevisionInternalLeadTime are text of up to 200 characters,
            // not numbers like LeadTime, so code that reads them gets strings.
            IUDOField field14 = new UDOTableField();
            field14.SetName("ItemInternalLeadTime");
            field14.SetDescription("ItemInternalLeadTime");
            field14.SetType(BoFieldTypes.db_Alpha);
            field14.SetEditSize(200);
            fields.Add(field14);

            IUDOField field15 = new UDOTableField();
            field15.SetName("RevisionInternalLeadTime");
            field15.SetDescription("RevisionInternalLeadTime");
            field15.SetType(BoFieldTypes.db_Alpha);
            field15.SetEditSize(200);
            fields.Add(field15);

            IUDOField field16 = new UDOTableField();
            field16.SetName("OrderInterval");
            field16.SetDescription("OrderInterval");
            field16.SetType(BoFieldTypes.db_Float);
            field16.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(field16);

            IUDOField field17 = new UDOTableField();
            field17.SetName("OnHand");
            field17.SetDescription("OnHand");
            field17.SetType(BoFieldTypes.db_Float);
            field17.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(field17);

            IUDOField field18 = new UDOTableField();
            field18.SetName("BomCode");
            field18.SetDescription("BomCode");
            field18.SetType(BoFieldTypes.db_Alpha);
            field18.SetEditSize(200);
            fields.Add(field18);

            IUDOField field19 = new UDOTableField();
            field19.SetName("CardCode");
            field19.SetDescription("CardCode");
            field19.SetType(BoFieldTypes.db_Alpha);
            field19.SetEditSize(200);
            fields.Add(field19);

            IUDOField field20 = new UDOTableField();
            field20.SetName("IsBasedFromMRPScenario");
            field20.SetDescription("IsBasedFromMRPScenario");
            field20.SetType(BoFieldTypes.db_Alpha);
            field20.SetEditSize(1);
            fields.Add(field20);

            IUDOField field21 = new UDOTableField();
            field21.SetName("MaxCumulativeLeadTime");
            field21.SetDescription("MaxCumulativeLeadTime");
            field21.SetType(BoFieldTypes.db_Numeric);
            fields.Add(field21);

            IUDOField field22 = new UDOTableField();
            field22.SetName("MinStockLevel");
            field22.SetDescription("MinStockLevel");
            field22.SetType(BoFieldTypes.db_Float);
            field22.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(field22);

            IUDOField field23 = new UDOTableField();
            field23.SetName("MaxStockLevel");
            field23.SetDescription("MaxStockLevel");
            field23.SetType(BoFieldTypes.db_Float);
            field23.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(field23);

            IUDOField field24 = new UDOTableField();
            field24.SetName("ReqStockLevel");
            field24.SetDescription("ReqStockLevel");
            field24.SetType(BoFieldTypes.db_Float);
            field24.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(field24);

            // The last three fields have descriptions with spaces that differ from their names.
            // VendorSelectionStrategy allows two characters, and the other two allow one.
            IUDOField field25 = new UDOTableField();
            field25.SetName("VendorSelectionStrategy");
            field25.SetDescription("Vendor Selection Strategy");
            field25.SetType(BoFieldTypes.db_Alpha);
            field25.SetEditSize(2);
            fields.Add(field25);

            IUDOField field26 = new UDOTableField();
            field26.SetName("ILeadTimeScope");
            field26.SetDescription("Internal Lead Time Scope");
            field26.SetType(BoFieldTypes.db_Alpha);
            field26.SetEditSize(1);
            fields.Add(field26);

            IUDOField field27 = new UDOTableField();
            field27.SetName("ComponentWH");
            field27.SetDescription("Component Warehouse");
            field27.SetType(BoFieldTypes.db_Alpha);
            field27.SetEditSize(1);
            fields.Add(field27);

            // The list holds twenty-seven fields, and adding or reordering one here changes the
            // layout that CreateUDOTable passes to UDOTable.
            return fields;
        }
    }
}
