/*
 * Defines the wizard's sources lines table, with one row per source line. Each row records the
 * base document's type, key, identifier and line number, plus a parent recommendation code and the
 * business partner and warehouse codes and names. It also holds the item code, name and revision,
 * base and selected inventory quantities, the unit of measure, due date and time, an open/closed
 * status, a project and a classification. CreateUDOTable calls CreateFieldsForTable to build the
 * ordered field list and passes it to the UDOTable constructor with the table name and the lines
 * table type. The UDO name, code and archive options are set after that. SetChildTables adds
 * nothing, so this table is a leaf under the header table that lists it.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;

using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrderWizard
{
    [global::CylaLia.Core.DI.Setup.Attributes.TableInstall]
    public class ManufacturingOrderWizardSourcesTable : UDOManager
    {
        public ManufacturingOrderWizardSourcesTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// Left empty because this lines table has no nested tables of its own. The header table
        /// registers it as one of its children instead.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            // "DORBEFEN_MOW11" serves as the table name, the registered UDO name and the UDO code.
            // These are three separate literals, so a rename has to change each one.
            var table = new UDOTable(fields, "DORBEFEN_MOW11", TableDescription,
                                               global::SAPbobsCOM.BoUTBTableType.bott_MasterDataLines);
            table.RegisteredUDOName = "DORBEFEN_MOW11";
            table.RegisteredUDOCode = "DORBEFEN_MOW11";
            // Archiving is enabled and points at ARCHIVE_TABLE_NAME, the same setting that the
            // header table and the other lines tables use.
            table.CanArchive = global::SAPbobsCOM.BoYesNoEnum.tYES;
            table.ArchiveTableName = ARCHIVE_TABLE_NAME;
            return table;
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> FieldsList = new List<IUDOField>();

            // The four base fields identify the originating document line. BaseType and BaseKey
            // hold up to 50 characters each, BaseDocIdentifier holds up to 100, and BaseLineNum is
            // an 11-digit numeric.
            IUDOField BaseType = new UDOTableField();
            BaseType.SetName("BaseType");
            BaseType.SetDescription("Base Type");
            BaseType.SetEditSize(50);
            BaseType.SetType(BoFieldTypes.db_Alpha);
            FieldsList.Add(BaseType);

            IUDOField BaseKey = new UDOTableField();
            BaseKey.SetName("BaseKey");
            BaseKey.SetDescription("Base Key");
            BaseKey.SetType(BoFieldTypes.db_Alpha);
            BaseKey.SetEditSize(50);
            FieldsList.Add(BaseKey);

            IUDOField BaseDocIdentifier = new UDOTableField();
            BaseDocIdentifier.SetName("BaseDocIdentifier");
            BaseDocIdentifier.SetDescription("Base Doc Identifier");
            BaseDocIdentifier.SetType(BoFieldTypes.db_Alpha);
            BaseDocIdentifier.SetEditSize(100);
            FieldsList.Add(BaseDocIdentifier);

            IUDOField BaseLineNum = new UDOTableField();
            BaseLineNum.SetName("BaseLineNum");
            BaseLineNum.SetDescription("Base LineNum");
            BaseLineNum.SetType(BoFieldTypes.db_Numeric);
            BaseLineNum.SetEditSize(11);
            FieldsList.Add(BaseLineNum);

            // ParentRcmCode is 50 characters wide, the same size as OrderRcmCode in the
            // recommendations links table. A code copied from one of these fields into the other
            // therefore fits without being cut off.
            IUDOField ParentRcmCode = new UDOTableField();
            ParentRcmCode.SetName("ParentRcmCode");
            ParentRcmCode.SetDescription("Parent Recommendation Code");
            ParentRcmCode.SetType(BoFieldTypes.db_Alpha);
            ParentRcmCode.SetEditSize(50);
            FieldsList.Add(ParentRcmCode);

            IUDOField CardCode = new UDOTableField();
            CardCode.SetName("CardCode");
            CardCode.SetDescription("CardCode");
            CardCode.SetType(BoFieldTypes.db_Alpha);
            CardCode.SetEditSize(50);
            FieldsList.Add(CardCode);

            // Name fields are wider than their matching code fields. The partner name and
            // warehouse name allow 100 characters and the item name allows 200, while each code
            // allows 50.
            IUDOField CardName = new UDOTableField();
            CardName.SetName("CardName");
            CardName.SetDescription("Card Name");
            CardName.SetType(BoFieldTypes.db_Alpha);
            CardName.SetEditSize(100);
            FieldsList.Add(CardName);

            IUDOField WhsCode = new UDOTableField();
            WhsCode.SetName("WhsCode");
            WhsCode.SetDescription("Warehouse Code");
            WhsCode.SetType(BoFieldTypes.db_Alpha);
            WhsCode.SetEditSize(50);
            FieldsList.Add(WhsCode);

            IUDOField WhsName = new UDOTableField();
            WhsName.SetName("WhsName");
            WhsName.SetDescription("Warehouse Name");
            WhsName.SetType(BoFieldTypes.db_Alpha);
            WhsName.SetEditSize(100);
            FieldsList.Add(WhsName);

            IUDOField ItemCode = new UDOTableField();
            ItemCode.SetName("ItemCode");
            ItemCode.SetDescription("Item Code");
            ItemCode.SetType(BoFieldTypes.db_Alpha);
            ItemCode.SetEditSize(50);
            FieldsList.Add(ItemCode);

            IUDOField ItemName = new UDOTableField();
            ItemName.SetName("ItemName");
            ItemName.SetDescription("Item Name");
            ItemName.SetType(BoFieldTypes.db_Alpha);
            ItemName.SetEditSize(200);
            FieldsList.Add(ItemName);

            IUDOField Revision = new UDOTableField();
            Revision.SetName("Revision");
            Revision.SetDescription("Revision Code");
            Revision.SetType(BoFieldTypes.db_Alpha);
            Revision.SetEditSize(50);
            FieldsList.Add(Revision);

            // Both inventory quantities are float columns with the quantity subtype, the same
            // pairing used for Qty and Quantity in the other lines tables.
            IUDOField BaseInventoryQty = new UDOTableField();
            BaseInventoryQty.SetName("BaseInventoryQty");
            BaseInventoryQty.SetDescription("Base Inventory Qty");
            BaseInventoryQty.SetType(BoFieldTypes.db_Float);
            BaseInventoryQty.SetSubType(BoFldSubTypes.st_Quantity);
            BaseInventoryQty.SetEditSize(11);
            FieldsList.Add(BaseInventoryQty);

            IUDOField SelectedInvQty = new UDOTableField();
            SelectedInvQty.SetName("SelectedInvQty");
            SelectedInvQty.SetDescription("Selected Inventory Qty");
            SelectedInvQty.SetType(BoFieldTypes.db_Float);
            SelectedInvQty.SetSubType(BoFldSubTypes.st_Quantity);
            SelectedInvQty.SetEditSize(11);
            FieldsList.Add(SelectedInvQty);

            IUDOField InventoryUoM = new UDOTableField();
            InventoryUoM.SetName("InventoryUoM");
            InventoryUoM.SetDescription("Inventory Unit of Measure");
            InventoryUoM.SetType(BoFieldTypes.db_Alpha);
            InventoryUoM.SetEditSize(100);
            FieldsList.Add(InventoryUoM);

            // The due date and the due time are kept in two columns. DueDate is a plain date
            // field, while DueTime is a date-typed field with the time subtype, so code that reads
            // them must combine the two to get a full timestamp.
            IUDOField DueDate = new UDOTableField();
            DueDate.SetName("DueDate");
            DueDate.SetDescription("DueDate");
            DueDate.SetType(BoFieldTypes.db_Date);
            FieldsList.Add(DueDate);

            IUDOField DueTime = new UDOTableField();
            DueTime.SetName("DueTime");
            DueTime.SetDescription("DueTime");
            DueTime.SetType(BoFieldTypes.db_Date);
            DueTime.SetSubType(BoFldSubTypes.st_Time);
            FieldsList.Add(DueTime);

            // LineStatus holds one character, and ValidValuesMD pairs "O" with Open and "C" with
            // Closed. No default value is set, so a new row gets no status unless one is written.
            IUDOField LineStatus = new UDOTableField();
            LineStatus.SetName("LineStatus");
            LineStatus.SetDescription("Line Status");
            LineStatus.SetType(BoFieldTypes.db_Alpha);
            LineStatus.SetEditSize(1);
            LineStatus.ValidValuesMD = new Dictionary<string, string> {
                { "O", "Open" },
                { "C", "Closed" }
            };
            FieldsList.Add(LineStatus);

            IUDOField Project = new UDOTableField();
            Project.SetName("Project");
            Project.SetDescription("Project");
            Project.SetType(BoFieldTypes.db_Alpha);
            Project.SetEditSize(50);
            FieldsList.Add(Project);

            // Classification is capped at 10 characters, shorter than the other code fields in
            // this table.
            IUDOField Classification = new UDOTableField();
            Classification.SetName("Classification");
            Classification.SetDescription("Classification");
            Classification.SetType(BoFieldTypes.db_Alpha);
            Classification.SetEditSize(10);
            FieldsList.Add(Classification);
            return FieldsList;
        }
    }
}
