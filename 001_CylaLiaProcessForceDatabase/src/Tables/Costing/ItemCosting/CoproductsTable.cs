/*
 * Defines the user-defined lines table for item costing co-products and registers it as its own
 * UDO. CreateUDOTable builds a master-data-lines table from the list produced by GetChildFields,
 * registering it under the literal code "DORBEFEN_ITC2" with change logging on. SetChildTables
 * adds nothing, so the table has no children of its own. Each row stores a warehouse, item,
 * sequence and price list, then four cost groups (item, resource, fixed overhead, variable
 * overhead), each as an amount, a percentage and a percentage value.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Costing.ItemCosting
{
    //item costing
    [TableInstall(2)]
    public class CoproductsTable: UDOManager{
        /// <summary>
        /// Passes the connection straight to UDOManager; everything that defines the table comes
        /// from the overrides below.
        /// </summary>
        public CoproductsTable(IUIDIConnection connection) : base(connection)
        {
        }
        /// <summary>
        /// The literal "DORBEFEN_ITC2" is used as table name, UDO code and UDO name, so all three
        /// must be changed together or they will differ.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var t = new UDOTable(GetChildFields(), "DORBEFEN_ITC2", "Item Costing: CoProducts", BoUTBTableType.bott_MasterDataLines);
            t.RegisteredUDOCode = "DORBEFEN_ITC2";
            t.RegisteredUDOName = "DORBEFEN_ITC2";
            // The archive table name comes from the base class rather than being set here.
            t.ArchiveTableName = this.ArchiveTableName;
            // Change logging is on for this lines table.
            t.CanLog = BoYesNoEnum.tYES;
            return t;
        }
        /// <summary>
        /// Adds nothing to ChildTablesClasses, which leaves this table with no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }
        #region Child
        /// <summary>
        /// Builds each field the same way: name, description, type, then an edit size for text and
        /// numeric columns or a subtype for floats. Fields are added in the order they are listed
        /// here.
        /// </summary>
        private List<IUDOField> GetChildFields()
        {
            List<IUDOField> Fields = new List<IUDOField>();
            // Use is a text column holding one character.
            IUDOField Use = new UDOTableField();
            Use.SetName("Use");
            Use.SetDescription("Use");
            Use.SetType(BoFieldTypes.db_Alpha);
            Use.SetEditSize(1);
            Fields.Add(Use);
            // Warehouse and item codes are text columns of 30 and 50 characters.
            IUDOField WhsCode = new UDOTableField();
            WhsCode.SetName("WhsCode");
            WhsCode.SetDescription("Warehouse Code");
            WhsCode.SetType(BoFieldTypes.db_Alpha);
            WhsCode.SetEditSize(30);
            Fields.Add(WhsCode);
            // SequenceNo is numeric with an edit size of 11.
            IUDOField SequenceNo = new UDOTableField();
            SequenceNo.SetName("SequenceNo");
            SequenceNo.SetDescription("Sequence No.");
            SequenceNo.SetType(BoFieldTypes.db_Numeric);
            SequenceNo.SetEditSize(11);
            Fields.Add(SequenceNo);
            IUDOField ItemCode = new UDOTableField();
            ItemCode.SetName("ItemCode");
            ItemCode.SetDescription("Item Code");
            ItemCode.SetType(BoFieldTypes.db_Alpha);
            ItemCode.SetEditSize(50);
            Fields.Add(ItemCode);
            IUDOField Type = new UDOTableField();
            Type.SetName("Type");
            Type.SetDescription("Type");
            Type.SetType(BoFieldTypes.db_Alpha);
            Type.SetEditSize(2);
            Fields.Add(Type);
            // The price list is stored as three characters of text, not as a number.
            IUDOField PriceList = new UDOTableField();
            PriceList.SetName("PriceList");
            PriceList.SetDescription("Price List");
            PriceList.SetType(BoFieldTypes.db_Alpha);
            PriceList.SetEditSize(3);
            Fields.Add(PriceList);
            // WhenZero is a float of price subtype.
            IUDOField WhenZero = new UDOTableField();
            WhenZero.SetName("WhenZero");
            WhenZero.SetDescription("When Zero");
            WhenZero.SetType(BoFieldTypes.db_Float);
            WhenZero.SetSubType(BoFldSubTypes.st_Price);
            Fields.Add(WhenZero);
            // Item cost, item percentage and item percentage value are three separate columns.
            // Nothing in this class ties them together, so any relation between them is kept by
            // whatever code writes the rows. The resource, fixed O/H and variable O/H groups below
            // follow the same three-column pattern.
            IUDOField ItemCost = new UDOTableField();
            ItemCost.SetName("ItemCost");
            ItemCost.SetDescription("Item Cost");
            ItemCost.SetType(BoFieldTypes.db_Float);
            ItemCost.SetSubType(BoFldSubTypes.st_Price);
            Fields.Add(ItemCost);
            IUDOField ItemCostPrct = new UDOTableField();
            ItemCostPrct.SetName("ItemCostPrct");
            ItemCostPrct.SetDescription("Item %");
            ItemCostPrct.SetType(BoFieldTypes.db_Float);
            ItemCostPrct.SetSubType(BoFldSubTypes.st_Percentage);
            Fields.Add(ItemCostPrct);
            IUDOField ItemCostPrctValue = new UDOTableField();
            ItemCostPrctValue.SetName("ItemCostPrctValue");
            ItemCostPrctValue.SetDescription("Item % Value");
            ItemCostPrctValue.SetType(BoFieldTypes.db_Float);
            ItemCostPrctValue.SetSubType(BoFldSubTypes.st_Price);
            Fields.Add(ItemCostPrctValue);
            IUDOField RscCost = new UDOTableField();
            RscCost.SetName("RscCost");
            RscCost.SetDescription("Resource Cost");
            RscCost.SetType(BoFieldTypes.db_Float);
            RscCost.SetSubType(BoFldSubTypes.st_Price);
            Fields.Add(RscCost);
            IUDOField RscCostPrct = new UDOTableField();
            RscCostPrct.SetName("RscCostPrct");
            RscCostPrct.SetDescription("Resource %");
            RscCostPrct.SetType(BoFieldTypes.db_Float);
            RscCostPrct.SetSubType(BoFldSubTypes.st_Percentage);
            Fields.Add(RscCostPrct);
            IUDOField RscCostPrctValue = new UDOTableField();
            RscCostPrctValue.SetName("RscCostPrctValue");
            RscCostPrctValue.SetDescription("Resource % Value");
            RscCostPrctValue.SetType(BoFieldTypes.db_Float);
            RscCostPrctValue.SetSubType(BoFldSubTypes.st_Price);
            Fields.Add(RscCostPrctValue);
            IUDOField FixOH = new UDOTableField();
            FixOH.SetName("FixOH");
            FixOH.SetDescription("Fixed O/H");
            FixOH.SetType(BoFieldTypes.db_Float);
            FixOH.SetSubType(BoFldSubTypes.st_Price);
            Fields.Add(FixOH);
            IUDOField FixOHPrct = new UDOTableField();
            FixOHPrct.SetName("FixOHPrct");
            FixOHPrct.SetDescription("Fixed O/H %");
            FixOHPrct.SetType(BoFieldTypes.db_Float);
            FixOHPrct.SetSubType(BoFldSubTypes.st_Percentage);
            Fields.Add(FixOHPrct);
            IUDOField FixOHPrctValue = new UDOTableField();
            FixOHPrctValue.SetName("FixOHPrctValue");
            FixOHPrctValue.SetDescription("Fixed O/H % Value");
            FixOHPrctValue.SetType(BoFieldTypes.db_Float);
            FixOHPrctValue.SetSubType(BoFldSubTypes.st_Price);
            Fields.Add(FixOHPrctValue);
            IUDOField VarOH = new UDOTableField();
            VarOH.SetName("VarOH");
            VarOH.SetDescription("Variable O/H");
            VarOH.SetType(BoFieldTypes.db_Float);
            VarOH.SetSubType(BoFldSubTypes.st_Price);
            Fields.Add(VarOH);
            IUDOField VarOHPrct = new UDOTableField();
            VarOHPrct.SetName("VarOHPrct");
            VarOHPrct.SetDescription("Variable O/H %");
            VarOHPrct.SetType(BoFieldTypes.db_Float);
            VarOHPrct.SetSubType(BoFldSubTypes.st_Percentage);
            Fields.Add(VarOHPrct);
            IUDOField VarOHPrctValue = new UDOTableField();
            VarOHPrctValue.SetName("VarOHPrctValue");
            VarOHPrctValue.SetDescription("Variable O/H % Value");
            VarOHPrctValue.SetType(BoFieldTypes.db_Float);
            VarOHPrctValue.SetSubType(BoFldSubTypes.st_Price);
            VarOHPrctValue.SetEditSize(10);
            Fields.Add(VarOHPrctValue);
            // Remarks is a memo column, so no edit size is set.
            IUDOField Remarks = new UDOTableField();
            Remarks.SetName("Remarks");
            Remarks.SetDescription("Remarks");
            Remarks.SetType(BoFieldTypes.db_Memo);
            Fields.Add(Remarks);
            // The list is handed to the UDOTable constructor in CreateUDOTable.
            return Fields;
        }
        #endregion
    }
}
