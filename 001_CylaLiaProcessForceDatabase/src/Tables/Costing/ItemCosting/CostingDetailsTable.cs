/*
 * Defines the "Costing Details" lines table of item costing as a user-defined object, built on the
 * shared UDOManager setup code. The class supplies two overrides. CreateUDOTable wraps the column
 * list from GetChildFields in a table definition and registers it under one code. SetChildTables
 * adds nothing. Each row holds a use flag, a warehouse, a type and a price list. It also holds an
 * item cost, fixed and variable overhead amounts with their percentages and subtotals, a total and
 * a free-text remark.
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
    /// Tags the class for table installation with the AFTER_MANUAL order value, the same value
    /// carried by the scrap and rolled cost tables.
    /// </summary>
    [TableInstall(TableInstallOrder.AFTER_MANUAL)]
    public class CostingDetailsTable : UDOManager
    {
        /// <summary>
        /// There is no setup of its own; the connection goes straight to the base class.
        /// </summary>
        public CostingDetailsTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Builds a new definition each time it is called, because GetChildFields creates fresh
        /// field objects on every call.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // bott_MasterDataLines makes this a lines table in SAP Business One, whose rows belong
            // to a master data object rather than standing alone. The same code string serves as
            // the table name here and as the UDO code and name below.
            IUDOTable table = new UDOTable(GetChildFields(), "DORBEFEN_ITC1", "Item Costing: Costing Details", BoUTBTableType.bott_MasterDataLines);
            table.RegisteredUDOCode = "DORBEFEN_ITC1";
            table.RegisteredUDOName = "DORBEFEN_ITC1";
            // ArchiveTableName is an inherited member; its value is copied onto the definition as
            // it is.
            table.ArchiveTableName = ArchiveTableName;
            // tYES sets the DI API's CanLog flag on the registered object.
            table.CanLog = BoYesNoEnum.tYES;
            return table;
        }

        /// <summary>
        /// Left empty, so this lines table declares no nested tables of its own.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Returns a new list with one field definition per column, in the order the fields are
        /// added. Each field gets a name, a user-facing description and a DI API type. Text columns
        /// also get a maximum length in characters, and float columns get a price or percentage
        /// subtype.
        /// </summary>
        private List<IUDOField> GetChildFields()
        {
            List<IUDOField> childFields = new List<IUDOField>();
            // This is a text column of one character, and the code places no limit on which
            // character it holds.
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
            // This is two characters of text, and no set of allowed codes is defined here.
            IUDOField TypeField = new UDOTableField();
            TypeField.SetName("Type");
            TypeField.SetDescription("Type");
            TypeField.SetType(BoFieldTypes.db_Alpha);
            TypeField.SetEditSize(2);
            childFields.Add(TypeField);
            // The price list is stored as text of up to three characters, not as a number.
            IUDOField PriceListField = new UDOTableField();
            PriceListField.SetName("PriceList");
            PriceListField.SetDescription("Price List");
            PriceListField.SetType(BoFieldTypes.db_Alpha);
            PriceListField.SetEditSize(3);
            childFields.Add(PriceListField);
            // WhenZero is a float with the price subtype, like the cost columns after it.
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
            IUDOField FixOHField = new UDOTableField();
            FixOHField.SetName("FixOH");
            FixOHField.SetDescription("Fixed O/H");
            FixOHField.SetType(BoFieldTypes.db_Float);
            FixOHField.SetSubType(BoFldSubTypes.st_Price);
            childFields.Add(FixOHField);
            // Percentage columns use st_Percentage, while the amounts around them use st_Price.
            // For example, FixOHPrct holds a rate and FixOHPrctCost holds a price-typed amount;
            // nothing here links the two.
            IUDOField FixOHPrctField = new UDOTableField();
            FixOHPrctField.SetName("FixOHPrct");
            FixOHPrctField.SetDescription("Fixed O/H %");
            FixOHPrctField.SetType(BoFieldTypes.db_Float);
            FixOHPrctField.SetSubType(BoFldSubTypes.st_Percentage);
            childFields.Add(FixOHPrctField);
            IUDOField FixOHPrctCostField = new UDOTableField();
            FixOHPrctCostField.SetName("FixOHPrctCost");
            FixOHPrctCostField.SetDescription("Fixed O/H % Cost");
            FixOHPrctCostField.SetType(BoFieldTypes.db_Float);
            FixOHPrctCostField.SetSubType(BoFldSubTypes.st_Price);
            childFields.Add(FixOHPrctCostField);
            IUDOField FixOHOtherField = new UDOTableField();
            FixOHOtherField.SetName("FixOHOther");
            FixOHOtherField.SetDescription("Fixed O/H Other");
            FixOHOtherField.SetType(BoFieldTypes.db_Float);
            FixOHOtherField.SetSubType(BoFldSubTypes.st_Price);
            FixOHOtherField.SetEditSize(10);
            childFields.Add(FixOHOtherField);
            IUDOField FixOHSubTotalField = new UDOTableField();
            FixOHSubTotalField.SetName("FixOHSubTotal");
            FixOHSubTotalField.SetDescription("Fixed O/H Sub-Total");
            FixOHSubTotalField.SetType(BoFieldTypes.db_Float);
            FixOHSubTotalField.SetSubType(BoFldSubTypes.st_Price);
            childFields.Add(FixOHSubTotalField);
            // The variable overhead group repeats the fixed overhead layout: amount, percentage,
            // percentage cost, other and subtotal.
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
            IUDOField VarOHPrctCostField = new UDOTableField();
            VarOHPrctCostField.SetName("VarOHPrctCost");
            VarOHPrctCostField.SetDescription("Variable O/H % Cost");
            VarOHPrctCostField.SetType(BoFieldTypes.db_Float);
            VarOHPrctCostField.SetSubType(BoFldSubTypes.st_Price);
            childFields.Add(VarOHPrctCostField);
            IUDOField VarOHOtherField = new UDOTableField();
            VarOHOtherField.SetName("VarOHOther");
            VarOHOtherField.SetDescription("Variable O/H Other");
            VarOHOtherField.SetType(BoFieldTypes.db_Float);
            VarOHOtherField.SetSubType(BoFldSubTypes.st_Price);
            childFields.Add(VarOHOtherField);
            IUDOField VarOHSubTotalField = new UDOTableField();
            VarOHSubTotalField.SetName("VarOHSubTotal");
            VarOHSubTotalField.SetDescription("Variable O/H Sub-Total");
            VarOHSubTotalField.SetType(BoFieldTypes.db_Float);
            VarOHSubTotalField.SetSubType(BoFldSubTypes.st_Price);
            VarOHSubTotalField.SetEditSize(10);
            childFields.Add(VarOHSubTotalField);
            // Total is a stored price value, and no code in this class derives it from the
            // subtotals.
            IUDOField TotalField = new UDOTableField();
            TotalField.SetName("Total");
            TotalField.SetDescription("Total");
            TotalField.SetType(BoFieldTypes.db_Float);
            TotalField.SetSubType(BoFldSubTypes.st_Price);
            childFields.Add(TotalField);
            // Memo type holds longer free text, and no edit size is given.
            IUDOField RemarksField = new UDOTableField();
            RemarksField.SetName("Remarks");
            RemarksField.SetDescription("Remarks");
            RemarksField.SetType(BoFieldTypes.db_Memo);
            childFields.Add(RemarksField);
            return childFields;
        }
    }
}
