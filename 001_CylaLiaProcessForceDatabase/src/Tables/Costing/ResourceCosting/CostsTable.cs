/*
 * Defines the resource costing Costs lines table, which ResourceCostingTable names as one of its
 * two children. CreateUDOTable builds a master-data-lines table from the fields of GetChildFields,
 * taking the table name and UDO code from the base class instead of literals, with change logging
 * on. SetChildTables adds nothing. Each row holds a cost type, an hourly rate, a fixed and a
 * variable overhead block (amount, percentage, percentage cost, other and sub-total), a total and
 * a remark.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Costing.ResourceCosting
{
    //resource costing
    [TableInstall(2)]
    public partial class CostsTable: UDOManager
    {
        /// <summary>
        /// Only forwards the connection; the table shape comes from the overrides.
        /// </summary>
        public CostsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // TableName and UdoCode come from the base class, so this table is not tied to a
            // literal code as its sibling OverheadCostsTable is.
            var t = new UDOTable(GetChildFields(), this.TableName, "Resource Costing: Costs", BoUTBTableType.bott_MasterDataLines);
            t.RegisteredUDOCode = this.UdoCode;
            t.RegisteredUDOName = this.TableName;
            t.ArchiveTableName = this.ArchiveTableName;
            t.CanLog = BoYesNoEnum.tYES;
            return t;
        }
        /// <summary>
        /// Adds no child tables; this table sits below ResourceCostingTable only.
        /// </summary>
        protected override void SetChildTables()
        {
        }
        #region Child

        /// <summary>
        /// Fields are added in the order listed; text fields get an edit size and float fields get
        /// a price or percentage subtype.
        /// </summary>
        private List<IUDOField> GetChildFields()
        {
            List<IUDOField> Fields = new List<IUDOField>();
            // CostType is a two-character text column.
            IUDOField CostType = new UDOTableField();
            CostType.SetName("CostType");
            CostType.SetDescription("Cost Type");
            CostType.SetType(BoFieldTypes.db_Alpha);
            CostType.SetEditSize(2);
            Fields.Add(CostType);
            // Hourly rate is stored as a float of price subtype.
            IUDOField HourRate = new UDOTableField();
            HourRate.SetName("HourRate");
            HourRate.SetDescription("Hourly Rate");
            HourRate.SetType(BoFieldTypes.db_Float);
            HourRate.SetSubType(BoFldSubTypes.st_Price);
            Fields.Add(HourRate);
            // The fixed overhead block is five separate float columns: amount, percentage,
            // percentage cost, other and sub-total. No arithmetic links them here, so the
            // sub-total is only as consistent as the code that fills it.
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
            IUDOField FixOHPrctCost = new UDOTableField();
            FixOHPrctCost.SetName("FixOHPrctCost");
            FixOHPrctCost.SetDescription("Fixed O/H % Cost");
            FixOHPrctCost.SetType(BoFieldTypes.db_Float);
            FixOHPrctCost.SetSubType(BoFldSubTypes.st_Price);
            Fields.Add(FixOHPrctCost);
            IUDOField FixOHOther = new UDOTableField();
            FixOHOther.SetName("FixOHOther");
            FixOHOther.SetDescription("Fixed O/H Other");
            FixOHOther.SetType(BoFieldTypes.db_Float);
            FixOHOther.SetSubType(BoFldSubTypes.st_Price);
            FixOHOther.SetEditSize(10);
            Fields.Add(FixOHOther);
            IUDOField FixOHSubTotal = new UDOTableField();
            FixOHSubTotal.SetName("FixOHSubTotal");
            FixOHSubTotal.SetDescription("Fixed O/H Sub-Total");
            FixOHSubTotal.SetType(BoFieldTypes.db_Float);
            FixOHSubTotal.SetSubType(BoFldSubTypes.st_Price);
            Fields.Add(FixOHSubTotal);
            // The variable overhead block mirrors the fixed block column for column.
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
            IUDOField VarOHPrctCost = new UDOTableField();
            VarOHPrctCost.SetName("VarOHPrctCost");
            VarOHPrctCost.SetDescription("Variable O/H % Cost");
            VarOHPrctCost.SetType(BoFieldTypes.db_Float);
            VarOHPrctCost.SetSubType(BoFldSubTypes.st_Price);
            Fields.Add(VarOHPrctCost);
            IUDOField VarOHOther = new UDOTableField();
            VarOHOther.SetName("VarOHOther");
            VarOHOther.SetDescription("Variable O/H Other");
            VarOHOther.SetType(BoFieldTypes.db_Float);
            VarOHOther.SetSubType(BoFldSubTypes.st_Price);
            Fields.Add(VarOHOther);
            IUDOField VarOHSubTotal = new UDOTableField();
            VarOHSubTotal.SetName("VarOHSubTotal");
            VarOHSubTotal.SetDescription("Variable O/H Sub-Total");
            VarOHSubTotal.SetType(BoFieldTypes.db_Float);
            VarOHSubTotal.SetSubType(BoFldSubTypes.st_Price);
            VarOHSubTotal.SetEditSize(10);
            Fields.Add(VarOHSubTotal);
            // Total is one more price-subtype float; this class does not derive it from the
            // sub-totals.
            IUDOField Total = new UDOTableField();
            Total.SetName("Total");
            Total.SetDescription("Total");
            Total.SetType(BoFieldTypes.db_Float);
            Total.SetSubType(BoFldSubTypes.st_Price);
            Fields.Add(Total);
            // Memo column for free text, with no edit size.
            IUDOField Remarks = new UDOTableField();
            Remarks.SetName("Remarks");
            Remarks.SetDescription("Remarks");
            Remarks.SetType(BoFieldTypes.db_Memo);
            Fields.Add(Remarks);
            return Fields;
        }
        #endregion
    }
}
