/*
 * Describes a user-defined master-data-lines table whose rows tie a BOM code and revision code to
 * a routing code, with validity dates, default flags and free-text notes. CreateUDOTable asks
 * CreateFieldsForTable for the ten field definitions and CreateKeysCollection for one unique key.
 * It wraps them in a UDOTable registered under the BOM routing row-table name and code, and turns
 * on archiving into a named archive table. SetChildTables is overridden with an empty body, so
 * this table adds no child tables.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.Attributes;
using CylaLia.ProcessForce.Database.Costing;
using SAPbobsCOM;
using System.Collections.Generic;


namespace CylaLia.ProcessForce.Database.Tables.BillOfMaterials
{
    /// <summary>
    /// Table manager for the routing rows of a bill of materials; all table-specific setup happens
    /// in CreateUDOTable.
    /// </summary>
    [TableInstall]
    public class BillOfManufacturingRoutingsTable : UDOManager
    {
        public BillOfManufacturingRoutingsTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Left empty on purpose: routing rows have no child tables beneath them.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Builds the column list in the order the fields are added; the key below refers to three
        /// of these names, so renaming BomCode, RevCode or RtgCode here needs the same change in
        /// CreateKeysCollection.
        /// </summary>
        protected List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            var bomCode = new UDOTableField();
            bomCode.SetName("BomCode");
            bomCode.SetDescription("BOM Code");
            bomCode.SetType(BoFieldTypes.db_Alpha);
            // Alpha fields take their maximum length from the edit size, so a BOM code is capped
            // at 50 characters while revision and routing codes are capped at 20.
            bomCode.SetEditSize(50);
            fields.Add(bomCode);

            var revCode = new UDOTableField();
            revCode.SetName("RevCode");
            revCode.SetDescription("Revision Code");
            revCode.SetType(BoFieldTypes.db_Alpha);
            revCode.SetEditSize(20);
            fields.Add(revCode);

            var rtgCode = new UDOTableField();
            rtgCode.SetName("RtgCode");
            rtgCode.SetDescription("Routing Code");
            rtgCode.SetType(BoFieldTypes.db_Alpha);
            rtgCode.SetEditSize(20);
            fields.Add(rtgCode);

            // The date fields get no edit size, because the date type fixes their storage.
            var validFrom = new UDOTableField();
            validFrom.SetName("ValidF");
            validFrom.SetDescription("Valid From Date");
            validFrom.SetType(BoFieldTypes.db_Date);
            fields.Add(validFrom);

            var validTo = new UDOTableField();
            validTo.SetName("ValidT");
            validTo.SetDescription("Valid To Date");
            validTo.SetType(BoFieldTypes.db_Date);
            fields.Add(validTo);

            // Both default markers are one-character alpha fields, so each holds a single-letter
            // flag rather than a boolean.
            var isDefault = new UDOTableField();
            isDefault.SetName("IsDefault");
            isDefault.SetDescription("Default");
            isDefault.SetType(BoFieldTypes.db_Alpha);
            isDefault.SetEditSize(1);
            fields.Add(isDefault);

            var isRollupDefault = new UDOTableField();
            isRollupDefault.SetName("IsRollUpDefault");
            isRollupDefault.SetDescription("Is Roll-up Default");
            isRollupDefault.SetType(BoFieldTypes.db_Alpha);
            isRollupDefault.SetEditSize(1);
            fields.Add(isRollupDefault);

            var remarks = new UDOTableField();
            remarks.SetName("Remarks");
            remarks.SetDescription("Remarks");
            remarks.SetType(BoFieldTypes.db_Memo);
            fields.Add(remarks);
            // Numeric field with an edit size of 11.
            var nextRtgOprCode = new UDOTableField();
            nextRtgOprCode.SetName("NextRtgOprCode");
            nextRtgOprCode.SetDescription("NextRtgOprCode");
            nextRtgOprCode.SetType(BoFieldTypes.db_Numeric);
            nextRtgOprCode.SetEditSize(11);
            fields.Add(nextRtgOprCode);

            var techInstructions = new UDOTableField();
            techInstructions.SetName("TechInstructions");
            techInstructions.SetDescription("TechInstructions");
            techInstructions.SetType(BoFieldTypes.db_Memo);
            fields.Add(techInstructions);

            return fields;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();
            // One composite unique index over BomCode, RevCode and RtgCode, so one routing can
            // appear only once per BOM and revision. For example, "A"/"R1"/"RT1" twice is
            // rejected, while "A"/"R1"/"RT2" is accepted.
            var indexKey = new UDOTableKey(TableNames.ROW_TABLE_BOM_ROUTING_NAME, new[] { "BomCode", "RevCode", "RtgCode" }) { Unique = BoYesNoEnum.tYES};
            keys.Add(indexKey);
            return keys;
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            // The five-argument constructor is used here so the key list is passed along; the
            // table name also serves as the registered UDO name.
            var table = new UDOTable(fields, TableNames.ROW_TABLE_BOM_ROUTING_NAME, TableNames.ROW_TABLE_BOM_ROUTING_DESCRIPTION, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection()) { RegisteredUDOName = TableNames.ROW_TABLE_BOM_ROUTING_NAME, RegisteredUDOCode = UDOCodes.ROW_TABLE_BOM_ROUTING_DEFAULT_CODE };
            // Archiving is enabled, and the next line names the table that archived rows go to.
            table.CanArchive = BoYesNoEnum.tYES;
            table.ArchiveTableName = "DORBEFEN_ABOM11";

            return table;
        }
    }
}
