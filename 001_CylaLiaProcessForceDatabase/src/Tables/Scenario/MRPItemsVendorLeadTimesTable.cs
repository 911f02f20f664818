/*
 * Defines a master-data-lines user table registered as UDO DORBEFEN_SCE31, with archiving to
 * DORBEFEN_ASCE31. Each row carries an item code and revision, a numeric priority, a card code, a
 * transport code, an address and a numeric lead time, plus three flags: CustomRule, Active and
 * Add. Unlike the other tables here, these flags get no DefaultValue; instead ValidValuesMD limits
 * them to "Y" or "N". CreateUDOTable wraps the list from CreateFieldsForTable, and SetChildTables
 * adds no child tables.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Scenario
{
    [TableInstall]
    public class MRPItemsVendorLeadTimesTable : UDOManager
    {
        public MRPItemsVendorLeadTimesTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            // One literal serves as table name, UDO name and UDO code, so a rename must touch all
            // three.
            var table = new UDOTable(fields, "DORBEFEN_SCE31", TableDescription,
                BoUTBTableType.bott_MasterDataLines)
            {
                RegisteredUDOName = "DORBEFEN_SCE31",
                RegisteredUDOCode = "DORBEFEN_SCE31",
                CanArchive = BoYesNoEnum.tYES,
                ArchiveTableName = "DORBEFEN_ASCE31",
            };

            return table;
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Builds ten fields in Add order, reusing one variable, so every block starts with a new
        /// UDOTableField.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();

            IUDOField field;

            field = new UDOTableField();
            field.SetName("ItemCode");
            field.SetDescription("Item Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("Revision");
            field.SetDescription("Revision");
            field.SetEditSize(20);
            field.SetType(BoFieldTypes.db_Alpha);
            fields.Add(field);

            // Priority is an integer column with edit size 11 and no default.
            field = new UDOTableField();
            field.SetName("Priority");
            field.SetDescription("Priority");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(11);
            fields.Add(field);

            // ValidValuesMD maps each stored code to its shown description, for example stored "Y"
            // displays as "Yes". Since no DefaultValue is set, this definition gives new rows no
            // preset value.
            field = new UDOTableField();
            field.SetName("CustomRule");
            field.SetDescription("Custom Rule");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.ValidValuesMD = new Dictionary<string, string> { { "Y", "Yes" }, { "N", "No" } };
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("CardCode");
            field.SetDescription("Card Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);

            // TrnspCode is numeric with edit size 6, not text like CardCode.
            field = new UDOTableField();
            field.SetName("TrnspCode");
            field.SetDescription("Transport Code");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(6);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("Address");
            field.SetDescription("Address");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            fields.Add(field);

            // Active and the Add flag below use the same two-entry Y/N list as CustomRule.
            field = new UDOTableField();
            field.SetName("Active");
            field.SetDescription("Active");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.ValidValuesMD = new Dictionary<string, string> { { "Y", "Yes" }, { "N", "No" } };
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("Add");
            field.SetDescription("Add");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.ValidValuesMD = new Dictionary<string, string> { { "Y", "Yes" }, { "N", "No" } };
            fields.Add(field);

            // LeadTime here has edit size 11, one more than the LeadTime column in DORBEFEN_SCE3.
            field = new UDOTableField();
            field.SetName("LeadTime");
            field.SetDescription("Lead Time");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(11);
            fields.Add(field);

            return fields;
        }
    }
}
