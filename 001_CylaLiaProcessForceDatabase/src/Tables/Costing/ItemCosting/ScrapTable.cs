/*
 * Defines the "Scrap" lines table of item costing as a user-defined object, in the same way as the
 * other costing tables. The constructor passes the connection to UDOManager. CreateUDOTable wraps
 * the columns from GetChildFields in a master data lines definition registered under one code, and
 * SetChildTables adds nothing. Each row holds a use flag, a warehouse, a sequence number and an
 * item code, along with type, price list and WhenZero values. Four cost groups follow, for item,
 * resource, fixed overhead and variable overhead, and each group is stored as an amount, a
 * percentage and a percentage value. A memo remark ends the row.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Costing.ItemCosting
{
    /// <summary>
    /// Carries the same AFTER_MANUAL install order value as the other item costing tables.
    /// </summary>
    [TableInstall(TableInstallOrder.AFTER_MANUAL)]
    public class ScrapTable : UDOManager
    {
        /// <summary>
        /// No setup of its own; the connection goes to the base class unchanged.
        /// </summary>
        public ScrapTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Creates a new definition on every call, since the field list is rebuilt each time.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // A bott_MasterDataLines table holds child rows of a master data object. The same code
            // string is reused below as the registered UDO code and name.
            IUDOTable table = new UDOTable(GetChildFields(), "DORBEFEN_ITC3", "Item Costing: Scrap", BoUTBTableType.bott_MasterDataLines);
            table.RegisteredUDOCode = "DORBEFEN_ITC3";
            table.RegisteredUDOName = "DORBEFEN_ITC3";
            // Copies the inherited ArchiveTableName value onto the table definition.
            table.ArchiveTableName = ArchiveTableName;
            // Sets CanLog to tYES, matching the other two costing line tables.
            table.CanLog = BoYesNoEnum.tYES;
            return table;
        }

        /// <summary>
        /// Empty, so this lines table declares no nested tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Returns 20 field definitions in the order they are added. Floats are split into st_Price
        /// amounts and st_Percentage rates.
        /// </summary>
        private List<IUDOField> GetChildFields()
        {
            List<IUDOField> childFields = new List<IUDOField>();
            // This is single-character text, laid out the same as the Use column of the other
            // costing tables.
            IUDOField useField = new UDOTableField();
            useField.SetName("Use");
            useField.SetDescription("Use");
            useField.SetType(BoFieldTypes.db_Alpha);
            useField.SetEditSize(1);
            childFields.Add(useField);
            IUDOField whsCodeField = new UDOTableField();
            whsCodeField.SetName("WhsCode");
            whsCodeField.SetDescription("Warehouse Code");
            whsCodeField.SetType(BoFieldTypes.db_Alpha);
            whsCodeField.SetEditSize(30);
            childFields.Add(whsCodeField);
            // db_Numeric with an edit size of 11 makes an integer column. It is the only
            // numeric-type column in the three item costing tables.
            IUDOField seqNoField = new UDOTableField();
            seqNoField.SetName("SequenceNo");
            seqNoField.SetDescription("Sequence No.");
            seqNoField.SetType(BoFieldTypes.db_Numeric);
            seqNoField.SetEditSize(11);
            childFields.Add(seqNoField);
            // The item code is text of up to 50 characters. Scrap rows name an item on each row,
            // while costing details rows do not.
            IUDOField itemCodeField = new UDOTableField();
            itemCodeField.SetName("ItemCode");
            itemCodeField.SetDescription("Item Code");
            itemCodeField.SetType(BoFieldTypes.db_Alpha);
            itemCodeField.SetEditSize(50);
            childFields.Add(itemCodeField);
            // Type and PriceList use the same two- and three-character text layout as in costing
            // details.
            IUDOField TypeField = new UDOTableField();
            TypeField.SetName("Type");
            TypeField.SetDescription("Type");
            TypeField.SetType(BoFieldTypes.db_Alpha);
            TypeField.SetEditSize(2);
            childFields.Add(TypeField);
            IUDOField PriceListField = new UDOTableField();
            PriceListField.SetName("PriceList");
            PriceListField.SetDescription("Price List");
            PriceListField.SetType(BoFieldTypes.db_Alpha);
            PriceListField.SetEditSize(3);
            childFields.Add(PriceListField);
            IUDOField WhenZeroField = new UDOTableField();
            WhenZeroField.SetName("WhenZero");
            WhenZeroField.SetDescription("When Zero");
            WhenZeroField.SetType(BoFieldTypes.db_Float);
            WhenZeroField.SetSubType(BoFldSubTypes.st_Price);
            childFields.Add(WhenZeroField);
            IUDOField itemCostField = new UDOTableField();
            itemCostField.SetName("ItemCost");
            itemCostField.SetDescription("Item Cost");
            itemCostField.SetType(BoFieldTypes.db_Float);
            itemCostField.SetSubType(BoFldSubTypes.st_Price);
            childFields.Add(itemCostField);
            // Each cost group is stored as three columns: a price-typed amount, a percentage, and
            // a price-typed "% Value". The code only stores these columns and does not calculate
            // them from one another.
            IUDOField itemCostPrctField = new UDOTableField();
            itemCostPrctField.SetName("ItemCostPrct");
            itemCostPrctField.SetDescription("Item %");
            itemCostPrctField.SetType(BoFieldTypes.db_Float);
            itemCostPrctField.SetSubType(BoFldSubTypes.st_Percentage);
            childFields.Add(itemCostPrctField);
            IUDOField itemCostPrctValueField = new UDOTableField();
            itemCostPrctValueField.SetName("ItemCostPrctValue");
            itemCostPrctValueField.SetDescription("Item % Value");
            itemCostPrctValueField.SetType(BoFieldTypes.db_Float);
            itemCostPrctValueField.SetSubType(BoFldSubTypes.st_Price);
            childFields.Add(itemCostPrctValueField);
            // The resource group has the same amount, percentage and value layout as the item
            // group.
            IUDOField RscCostField = new UDOTableField();
            RscCostField.SetName("RscCost");
            RscCostField.SetDescription("Resource Cost");
            RscCostField.SetType(BoFieldTypes.db_Float);
            RscCostField.SetSubType(BoFldSubTypes.st_Price);
            childFields.Add(RscCostField);
            IUDOField RscCostPrctField = new UDOTableField();
            RscCostPrctField.SetName("RscCostPrct");
            RscCostPrctField.SetDescription("Resource %");
            RscCostPrctField.SetType(BoFieldTypes.db_Float);
            RscCostPrctField.SetSubType(BoFldSubTypes.st_Percentage);
            childFields.Add(RscCostPrctField);
            IUDOField RscCostPrctValueField = new UDOTableField();
            RscCostPrctValueField.SetName("RscCostPrctValue");
            RscCostPrctValueField.SetDescription("Resource % Value");
            RscCostPrctValueField.SetType(BoFieldTypes.db_Float);
            RscCostPrctValueField.SetSubType(BoFldSubTypes.st_Price);
            childFields.Add(RscCostPrctValueField);
            // The fixed overhead group uses "Value" for its third column, where costing details
            // uses "Cost".
            IUDOField FixOHField = new UDOTableField();
            FixOHField.SetName("FixOH");
            FixOHField.SetDescription("Fixed O/H");
            FixOHField.SetType(BoFieldTypes.db_Float);
            FixOHField.SetSubType(BoFldSubTypes.st_Price);
            childFields.Add(FixOHField);
            IUDOField FixOHPrctField = new UDOTableField();
            FixOHPrctField.SetName("FixOHPrct");
            FixOHPrctField.SetDescription("Fixed O/H %");
            FixOHPrctField.SetType(BoFieldTypes.db_Float);
            FixOHPrctField.SetSubType(BoFldSubTypes.st_Percentage);
            childFields.Add(FixOHPrctField);
            IUDOField FixOHPrctValueField = new UDOTableField();
            FixOHPrctValueField.SetName("FixOHPrctValue");
            FixOHPrctValueField.SetDescription("Fixed O/H % Value");
            FixOHPrctValueField.SetType(BoFieldTypes.db_Float);
            FixOHPrctValueField.SetSubType(BoFldSubTypes.st_Price);
            childFields.Add(FixOHPrctValueField);
            // The variable overhead group is the last of the four cost groups.
            IUDOField VarOHField = new UDOTableField();
            VarOHField.SetName("VarOH");
            VarOHField.SetDescription("Variable O/H");
            VarOHField.SetType(BoFieldTypes.db_Float);
            VarOHField.SetSubType(BoFldSubTypes.st_Price);
            childFields.Add(VarOHField);
            IUDOField VarOHPrctField = new UDOTableField();
            VarOHPrctField.SetName("VarOHPrct");
            VarOHPrctField.SetDescription("Variable O/H %");
            VarOHPrctField.SetType(BoFieldTypes.db_Float);
            VarOHPrctField.SetSubType(BoFldSubTypes.st_Percentage);
            childFields.Add(VarOHPrctField);
            IUDOField VarOHPrctValueField = new UDOTableField();
            VarOHPrctValueField.SetName("VarOHPrctValue");
            VarOHPrctValueField.SetDescription("Variable O/H % Value");
            VarOHPrctValueField.SetType(BoFieldTypes.db_Float);
            VarOHPrctValueField.SetSubType(BoFldSubTypes.st_Price);
            VarOHPrctValueField.SetEditSize(10);
            childFields.Add(VarOHPrctValueField);
            // Memo type for free-text remarks, with no edit size given.
            IUDOField RemarksField = new UDOTableField();
            RemarksField.SetName("Remarks");
            RemarksField.SetDescription("Remarks");
            RemarksField.SetType(BoFieldTypes.db_Memo);
            childFields.Add(RemarksField);
            // Returns the completed list to CreateUDOTable.
            return childFields;
        }
    }
}
