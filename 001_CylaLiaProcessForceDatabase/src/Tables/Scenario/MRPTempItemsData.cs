/*
 * Creates DORBEFEN_SCE7, a master-data lines UDO table of per-item data. It holds revision, BOM,
 * warehouse and card codes, lead times, a procurement method, a phantom flag and a scenario flag,
 * and quantities such as minimum, maximum, order multiple, order interval and on-hand.
 * CreateUDOTable builds the seventeen fields and registers the table under fixed names with
 * archiving enabled. No key list is passed, and SetChildTables adds nothing.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Scenario
{
    /// <summary>
    /// Installs DORBEFEN_SCE7, a per-item data table that is archived to DORBEFEN_ASCE7; the class is
    /// internal, unlike its neighbours.
    /// </summary>
    [TableInstall]
    class MRPTempItemsData : UDOManager
    {
        public MRPTempItemsData(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable()
        {
            // The field list is built first. The constructor call that follows passes no key list,
            // unlike the routing property tables.
            var fields = CreateFieldsForTable();
            // As in DORBEFEN_SCE1, the table name and UDO name and code are fixed literals rather
            // than the inherited TableName and ObjectCode.
            IUDOTable table = new UDOTable(fields, "DORBEFEN_SCE7", TableDescription, BoUTBTableType.bott_MasterDataLines);
            // The UDO name and code repeat the literal table name, so all three must be changed
            // together if the table is renamed.
            table.RegisteredUDOName = "DORBEFEN_SCE7";
            table.RegisteredUDOCode = "DORBEFEN_SCE7";
            table.CanArchive = BoYesNoEnum.tYES;
            // The archive table name is also a fixed literal, paired with SCE7 the same way
            // DORBEFEN_ASCE1 is paired with SCE1.
            table.ArchiveTableName = "DORBEFEN_ASCE7";
            return table;

        }

        protected override void SetChildTables()
        {

        }

        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();

            // One UDOTableField variable is reused. Each block assigns a new instance before
            // setting it, so every field added to the list is a separate object.
            IUDOField Field = new UDOTableField();
            // Code and warehouse columns here are 200 characters wide, much wider than the
            // eight-character WhsCode in DORBEFEN_SCE1.
            Field.SetName("DefaultRevisionCode");
            Field.SetDescription("DefaultRevisionCode");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(200);
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("LeadTime");
            Field.SetDescription("LeadTime");
            // LeadTime and Tolerance are numeric with no edit size set, so their width is whatever
            // UDOTableField uses when none is given.
            Field.SetType(BoFieldTypes.db_Numeric);
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("PrcrmntMtd");
            // The procurement method is a short text code of up to 10 characters.
            Field.SetDescription("PrcrmntMtd");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(10);
            fields.Add(Field);

            // One-character flag with no default value, unlike the Y/N flags in DORBEFEN_SCE1, so it
            // stays empty unless written.
            Field = new UDOTableField();
            Field.SetName("MaterialPhantom");
            Field.SetDescription("MaterialPhantom");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(1);
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("Tolerance");
            Field.SetDescription("Tolerance");
            Field.SetType(BoFieldTypes.db_Numeric);
            fields.Add(Field);

            Field = new UDOTableField();
            // Minimum, OrderMultiple, Maximum, OrderInterval and OnHand are all quantity floats;
            // nothing here ties Minimum to Maximum.
            Field.SetName("Minimum");
            Field.SetDescription("Minimum");
            Field.SetType(BoFieldTypes.db_Float);
            Field.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("OrderMultiple");
            Field.SetDescription("OrderMultiple");
            Field.SetType(BoFieldTypes.db_Float);
            Field.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("Maximum");
            Field.SetDescription("Maximum");
            Field.SetType(BoFieldTypes.db_Float);
            Field.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("WhsCode");
            Field.SetDescription("WhsCode");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(200);
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("DfltWhsCode");
            Field.SetDescription("DfltWhsCode");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(200);
            fields.Add(Field);

            Field = new UDOTableField();
            // Both internal lead times are stored as text of up to 200 characters, unlike the
            // numeric LeadTime column.
            Field.SetName("ItemInternalLeadTime");
            Field.SetDescription("ItemInternalLeadTime");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(200);
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("RevisionInternalLeadTime");
            Field.SetDescription("RevisionInternalLeadTime");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(200);
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("OrderInterval");
            Field.SetDescription("OrderInterval");
            Field.SetType(BoFieldTypes.db_Float);
            Field.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("OnHand");
            Field.SetDescription("OnHand");
            Field.SetType(BoFieldTypes.db_Float);
            Field.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("BomCode");
            Field.SetDescription("BomCode");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(200);
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("CardCode");
            Field.SetDescription("CardCode");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(200);
            fields.Add(Field);

            Field = new UDOTableField();
            // A second one-character flag with no default, so rows written without it leave it
            // empty.
            Field.SetName("IsBasedFromMRPScenario");
            Field.SetDescription("IsBasedFromMRPScenario");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(1);
            fields.Add(Field);

            // Fields are returned in the order they were added, which is the order they are passed
            // to the table.
            return fields;
        }
    }

}
