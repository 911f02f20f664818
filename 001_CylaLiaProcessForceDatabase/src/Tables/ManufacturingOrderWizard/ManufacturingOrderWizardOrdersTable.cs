/*
 * Defines the DORBEFEN_MOW2 user table as master-data lines. CreateUDOTable calls
 * CreateFieldsForTable to build the column list, then wraps it in a UDOTable that uses the same
 * string for its registered UDO name and code and is archived into the inherited
 * ARCHIVE_TABLE_NAME. SetChildTables is overridden empty. The columns mix one-character flags
 * defaulting to "N", numeric link and ordering values, quantities, and date and time pairs for
 * required, planned, scheduled and recommended moments. Two status fields carry fixed code lists:
 * one uses literal descriptions, the other uses translated messages. The connection is only passed
 * through to the UDOManager base.
 */
using System.Collections.Generic;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Translations;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrderWizard
{
    /// <summary>
    /// Overrides only the two table hooks and adds a private field builder; all other table
    /// behaviour comes from UDOManager.
    /// </summary>
    [TableInstall]
    public class ManufacturingOrderWizardOrdersTable : UDOManager
    {
        public ManufacturingOrderWizardOrdersTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Builds the fields first so the UDOTable is created with its full column list. One string
        /// serves as the table name, the registered UDO name and the registered UDO code, so
        /// changing one of them without the others registers the object under a name that differs
        /// from its table.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            var udoTable = new UDOTable(fields, "DORBEFEN_MOW2", TableDescription, BoUTBTableType.bott_MasterDataLines);
            udoTable.RegisteredUDOName = "DORBEFEN_MOW2";
            udoTable.RegisteredUDOCode = "DORBEFEN_MOW2";
            // Archiving is switched on and pointed at ARCHIVE_TABLE_NAME, a constant inherited
            // from the base rather than one named after this table.
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.ArchiveTableName = ARCHIVE_TABLE_NAME;
            return udoTable;
        }

        /// <summary>
        /// Left empty, so this table declares no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Returns a new list on each call, with columns appended in a fixed order. Each column is
        /// named by its SetName string, which can differ from the local variable: PlannedDate
        /// creates RequiredDate, BaseQuantity creates BaseQty, RoutingCode creates RtgCode and
        /// InventoryUoM creates InvntryUom.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();
            
            // IsParent, IsIndirectParent and Create are one-character alpha fields whose default
            // value is "N".
            var IsParent = new UDOTableField();
            IsParent.SetName("IsParent");
            IsParent.SetDescription("Is Parent");
            IsParent.SetType(BoFieldTypes.db_Alpha);
            IsParent.DefaultValue = "N";
            IsParent.SetEditSize(1);
            fields.Add(IsParent);

            var IsIndirectParent = new UDOTableField();
            IsIndirectParent.SetName("IsIndirectParent");
            IsIndirectParent.SetDescription("Is Indirect Parent");
            IsIndirectParent.SetType(BoFieldTypes.db_Alpha);
            IsIndirectParent.DefaultValue = "N";
            IsIndirectParent.SetEditSize(1);
            fields.Add(IsIndirectParent);

            var Create = new UDOTableField();
            Create.SetName("Create");
            Create.SetDescription("Create");
            Create.SetType(BoFieldTypes.db_Alpha);
            Create.DefaultValue = "N";
            Create.SetEditSize(1);
            fields.Add(Create);

            // BaseLineNum, Priority and Level are numeric; Level takes edit size 10, where the
            // other two take 11.
            var baseLineNum = new UDOTableField();
            baseLineNum.SetName("BaseLineNum");
            baseLineNum.SetDescription("Base LineNum");
            baseLineNum.SetType(BoFieldTypes.db_Numeric);
            baseLineNum.SetEditSize(11);
            fields.Add(baseLineNum);

            var Priority = new UDOTableField();
            Priority.SetName("Priority");
            Priority.SetDescription("Priority");
            Priority.SetType(BoFieldTypes.db_Numeric);
            Priority.SetEditSize(11);
            fields.Add(Priority);

            var Level = new UDOTableField();
            Level.SetName("Level");
            Level.SetDescription("Level");
            Level.SetType(BoFieldTypes.db_Numeric);
            Level.SetEditSize(10);
            fields.Add(Level);            

            // BaseQty, CreatedQty, Quantity and Factor are floats with the quantity subtype, so
            // they can hold fractional amounts such as 2.5 rather than only whole numbers.
            var BaseQuantity = new UDOTableField();
            BaseQuantity.SetName("BaseQty");
            BaseQuantity.SetDescription("Base Qty");
            BaseQuantity.SetType(BoFieldTypes.db_Float);
            BaseQuantity.SetSubType(BoFldSubTypes.st_Quantity);
            BaseQuantity.SetEditSize(11);
            fields.Add(BaseQuantity);

            var CreatedQty = new UDOTableField();
            CreatedQty.SetName("CreatedQty");
            CreatedQty.SetDescription("Created Qty");
            CreatedQty.SetType(BoFieldTypes.db_Float);
            CreatedQty.SetSubType(BoFldSubTypes.st_Quantity);
            CreatedQty.SetEditSize(11);
            fields.Add(CreatedQty);

            var Quantity = new UDOTableField();
            Quantity.SetName("Quantity");
            Quantity.SetDescription("Planned Quantity");
            Quantity.SetEditSize(10);
            Quantity.SetType(BoFieldTypes.db_Float);
            Quantity.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(Quantity);          

            // Classification holds up to 10 characters, ItemCode 50 and ItmsGrpCode 100, so a
            // value longer than its field's size does not fit the column.
            var Classification = new UDOTableField();
            Classification.SetName("Classification");
            Classification.SetDescription("Classification");
            Classification.SetEditSize(10);
            Classification.SetType(BoFieldTypes.db_Alpha);
            fields.Add(Classification);

            var ItemCode = new UDOTableField();
            ItemCode.SetName("ItemCode");
            ItemCode.SetDescription("Item Code");
            ItemCode.SetEditSize(50);
            ItemCode.SetType(BoFieldTypes.db_Alpha);
            fields.Add(ItemCode);

            var ItmsGrpCode = new UDOTableField();
            ItmsGrpCode.SetName("ItmsGrpCode");
            ItmsGrpCode.SetDescription("Item group code");
            ItmsGrpCode.SetEditSize(100);
            ItmsGrpCode.SetType(BoFieldTypes.db_Alpha);
            fields.Add(ItmsGrpCode);

            var Revision = new UDOTableField();
            Revision.SetName("Revision");
            Revision.SetDescription("Revision");
            Revision.SetEditSize(20);
            Revision.SetType(BoFieldTypes.db_Alpha);
            fields.Add(Revision);

            // Stored as RequiredDate despite the variable name; the date-only fields in this table
            // pass an edit size of 0.
            var PlannedDate = new UDOTableField();
            PlannedDate.SetName("RequiredDate");
            PlannedDate.SetDescription("Required Date");
            PlannedDate.SetEditSize(0);
            PlannedDate.SetType(BoFieldTypes.db_Date);
            fields.Add(PlannedDate);

            // Time fields are date-typed with the time subtype. RequiredTime, ScheduledTime,
            // RecommendedStartTime and RecommendedEndTime default to "0", while PlannedStartTime
            // and PlannedEndTime set no default and use edit size 10.
            var RequiredTime = new UDOTableField();
            RequiredTime.SetName("RequiredTime");
            RequiredTime.SetDescription("Required Time");
            RequiredTime.SetEditSize(0);
            RequiredTime.DefaultValue = "0";
            RequiredTime.SetType(BoFieldTypes.db_Date);
            RequiredTime.SetSubType(BoFldSubTypes.st_Time);
            fields.Add(RequiredTime);

            var PlannedStartDate = new UDOTableField();
            PlannedStartDate.SetName("PlannedStartDate");
            PlannedStartDate.SetDescription("Planned Start Date");
            PlannedStartDate.SetEditSize(0);
            PlannedStartDate.SetType(BoFieldTypes.db_Date);
            fields.Add(PlannedStartDate);

            var PlannedEndDate = new UDOTableField();
            PlannedEndDate.SetName("PlannedEndDate");
            PlannedEndDate.SetDescription("Planned End Date");
            PlannedEndDate.SetEditSize(0);
            PlannedEndDate.SetType(BoFieldTypes.db_Date);
            fields.Add(PlannedEndDate);

            var PlannedStartTime = new UDOTableField();
            PlannedStartTime.SetName("PlannedStartTime");
            PlannedStartTime.SetDescription("Planned Start Time");
            PlannedStartTime.SetType(BoFieldTypes.db_Date);
            PlannedStartTime.SetSubType(BoFldSubTypes.st_Time);
            PlannedStartTime.SetEditSize(10);
            fields.Add(PlannedStartTime);

            var PlannedEndTime = new UDOTableField();
            PlannedEndTime.SetName("PlannedEndTime");
            PlannedEndTime.SetDescription("Planned End Time");
            PlannedEndTime.SetType(BoFieldTypes.db_Date);
            PlannedEndTime.SetSubType(BoFldSubTypes.st_Time);
            PlannedEndTime.SetEditSize(10);
            fields.Add(PlannedEndTime);

            var ScheduledDate = new UDOTableField();
            ScheduledDate.SetName("ScheduledDate");
            ScheduledDate.SetDescription("Scheduled Date");
            ScheduledDate.SetEditSize(0);
            ScheduledDate.SetType(BoFieldTypes.db_Date);
            fields.Add(ScheduledDate);

            var ScheduledTime = new UDOTableField();
            ScheduledTime.SetName("ScheduledTime");
            ScheduledTime.SetDescription("Scheduled Time");
            ScheduledTime.SetEditSize(0);
            ScheduledTime.DefaultValue = "0";
            ScheduledTime.SetType(BoFieldTypes.db_Date);
            ScheduledTime.SetSubType(BoFldSubTypes.st_Time);
            fields.Add(ScheduledTime);

            var RecommendedStartDate = new UDOTableField();
            RecommendedStartDate.SetName("RecommendedStartDate");
            RecommendedStartDate.SetDescription("Recommended Start Date");
            RecommendedStartDate.SetEditSize(0);
            RecommendedStartDate.SetType(BoFieldTypes.db_Date);
            fields.Add(RecommendedStartDate);

            var RecommendedStartTime = new UDOTableField();
            RecommendedStartTime.SetName("RecommendedStartTime");
            RecommendedStartTime.SetDescription("Recommended Start Time");
            RecommendedStartTime.SetEditSize(0);
            RecommendedStartTime.DefaultValue = "0";
            RecommendedStartTime.SetType(BoFieldTypes.db_Date);
            RecommendedStartTime.SetSubType(BoFldSubTypes.st_Time);
            fields.Add(RecommendedStartTime);

            var RecommendedEndDate = new UDOTableField();
            RecommendedEndDate.SetName("RecommendedEndDate");
            RecommendedEndDate.SetDescription("Recommended End Date");
            RecommendedEndDate.SetEditSize(0);
            RecommendedEndDate.SetType(BoFieldTypes.db_Date);
            fields.Add(RecommendedEndDate);

            var RecommendedEndTime = new UDOTableField();
            RecommendedEndTime.SetName("RecommendedEndTime");
            RecommendedEndTime.SetDescription("Recommended End Time");
            RecommendedEndTime.SetEditSize(0);
            RecommendedEndTime.DefaultValue = "0";
            RecommendedEndTime.SetType(BoFieldTypes.db_Date);
            RecommendedEndTime.SetSubType(BoFldSubTypes.st_Time);
            fields.Add(RecommendedEndTime);

            // Warehouse allows 8 characters, while WhsCode in the sales-lines table allows 50.
            var Warehouse = new UDOTableField();
            Warehouse.SetName("Warehouse");
            Warehouse.SetDescription("Warehouse");
            Warehouse.SetEditSize(8);
            Warehouse.SetType(BoFieldTypes.db_Alpha);
            fields.Add(Warehouse);

            var factor = new UDOTableField();
            factor.SetName("Factor");
            factor.SetDescription("Factor");
            factor.SetEditSize(20);
            factor.SetType(BoFieldTypes.db_Float);
            factor.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(factor);

            // BOMCode allows 50 characters, the same as ItemCode, so any item code fits here.
            var BomCode = new UDOTableField();
            BomCode.SetName("BOMCode");
            BomCode.SetDescription("Bill of Materials Code");
            BomCode.SetEditSize(50);
            BomCode.SetType(BoFieldTypes.db_Alpha);
            fields.Add(BomCode);

            var RoutingCode = new UDOTableField();
            RoutingCode.SetName("RtgCode");
            RoutingCode.SetDescription("Routing Code");
            RoutingCode.SetEditSize(20);
            RoutingCode.SetType(BoFieldTypes.db_Alpha);
            fields.Add(RoutingCode);

            // TargetEntry and TargetDocNum are two separate numeric columns, each with edit size
            // 11.
            var targetEntry = new UDOTableField();
            targetEntry.SetName("TargetEntry");
            targetEntry.SetDescription("Target Entry");
            targetEntry.SetType(BoFieldTypes.db_Numeric);
            targetEntry.SetEditSize(11);
            fields.Add(targetEntry);

            var targetDocNum = new UDOTableField();
            targetDocNum.SetName("TargetDocNum");
            targetDocNum.SetDescription("Target Number");
            targetDocNum.SetType(BoFieldTypes.db_Numeric);
            targetDocNum.SetEditSize(11);
            fields.Add(targetDocNum);

            // Status replaces ValidValuesMD with a new dictionary of five one-letter codes, which
            // fits its edit size of 1. For example, "S" is the stored value and "Scheduled" is its
            // description.
            var Status = new UDOTableField();
            Status.SetName("Status");
            Status.SetDescription("Status");
            Status.SetEditSize(1);
            Status.SetType(BoFieldTypes.db_Alpha);
            Status.ValidValuesMD = new Dictionary<string, string>()
            { {"G","Generated"},
              {"S","Scheduled" },
              {"R","Running"},
              {"F","Failure"},
              {"C","Created"}
            };
            fields.Add(Status);

            // OrderStatus adds its six two-letter codes to the ValidValuesMD it already holds
            // rather than assigning a new dictionary. Each description comes from Translation
            // under CT_ManufacturingOrderStatus plus the code, so "RL" uses
            // CT_ManufacturingOrderStatusRL, and is fetched when this method runs. The edit size
            // of 3 leaves room for each two-letter code.
            var OrderStatus = new UDOTableField();
            OrderStatus.SetName("OrderStatus");
            OrderStatus.SetDescription("Order Status");
            OrderStatus.SetType(BoFieldTypes.db_Alpha);
            OrderStatus.SetEditSize(3);
            OrderStatus.ValidValuesMD.Add("NS", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS"));
            OrderStatus.ValidValuesMD.Add("ST", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST"));
            OrderStatus.ValidValuesMD.Add("RL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL"));
            OrderStatus.ValidValuesMD.Add("SC", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC"));
            OrderStatus.ValidValuesMD.Add("FI", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
            OrderStatus.ValidValuesMD.Add("CL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"));
            fields.Add(OrderStatus);

            var Series = new UDOTableField();
            Series.SetName("Series");
            Series.SetDescription("Series");
            Series.SetType(BoFieldTypes.db_Numeric);
            Series.SetEditSize(10);
            fields.Add(Series);

            // LastErrorMsg is a memo field and sets no edit size, unlike the alpha columns, which
            // each declare one.
            var LastErrorMsg = new UDOTableField();
            LastErrorMsg.SetName("LastErrorMsg");
            LastErrorMsg.SetDescription("Last Error Message");
            LastErrorMsg.SetType(BoFieldTypes.db_Memo);
            fields.Add(LastErrorMsg);

            // SchedulingMtd stores the whole word "Forward" by default, not a short code, within
            // its 20 characters.
            var SchedulingMtd = new UDOTableField();
            SchedulingMtd.SetName("SchedulingMtd");
            SchedulingMtd.SetDescription("Scheduling Method");
            SchedulingMtd.DefaultValue = "Forward";
            SchedulingMtd.SetEditSize(20);
            SchedulingMtd.SetType(BoFieldTypes.db_Alpha);
            fields.Add(SchedulingMtd);

            // ParentType and ParentKey are 50-character alpha fields, so the key can hold
            // non-numeric values, while ParentLineNum is numeric with edit size 11.
            var ParentType = new UDOTableField();
            ParentType.SetName("ParentType");
            ParentType.SetDescription("Parent Type");
            ParentType.SetEditSize(50);
            ParentType.SetType(BoFieldTypes.db_Alpha);
            fields.Add(ParentType);

            var ParentKey = new UDOTableField();
            ParentKey.SetName("ParentKey");
            ParentKey.SetDescription("Parent Key");
            ParentKey.SetType(BoFieldTypes.db_Alpha);
            ParentKey.SetEditSize(50);
            fields.Add(ParentKey);

            var ParentLineNum = new UDOTableField();
            ParentLineNum.SetName("ParentLineNum");
            ParentLineNum.SetDescription("Parent LineNum");
            ParentLineNum.SetType(BoFieldTypes.db_Numeric);
            ParentLineNum.SetEditSize(11);
            fields.Add(ParentLineNum);

            var Project = new UDOTableField();
            Project.SetName("Project");
            Project.SetDescription("Project");
            Project.SetEditSize(20);
            Project.SetType(BoFieldTypes.db_Alpha);
            fields.Add(Project);

            // Stored as InvntryUom with room for 100 characters.
            var InventoryUoM = new UDOTableField();
            InventoryUoM.SetName("InvntryUom");
            InventoryUoM.SetDescription("UOM");
            InventoryUoM.SetEditSize(100);
            InventoryUoM.SetType(BoFieldTypes.db_Alpha);
            fields.Add(InventoryUoM);

            // The list holds one entry for each field added above, in the order they were added.
            return fields;
        }
    }
}
