using System;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Tools.MRP.Obj;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    [UDOObject(ObjectTypes.ManufacturingOrder, ObjectTypes.pf_ManufacturingOrder, ObjectTypes.MO, ObjectTypes.MANUFACTURING_ORDER, ObjectTypes.MfgOrd, ObjectTypes.otMOR, ObjectTypes.ManufacturingOrders, ObjectTypes.pf_MO, ObjectTypes.otManufacturingOrder, ObjectTypes.manufacturingOrder, ObjectTypes.oManufacturingOrder, ObjectTypes.omt_ManufacturingOrder, ObjectTypes.ProcessForceManufacturingOrder, ObjectTypes.MOR, ObjectTypes.DORBEFEN_OManufacturingOrder, ObjectTypes.CT_ProductionOrder, ObjectTypes.MORMST)]
    public partial class ManufacturingOrder : ExtendedUDO, IManufacturingOrder, IDocHeader
    {
        private readonly ManufacturingOrderItems items;
        private readonly ManufacturingOrderCoproducts coproducts;
        private readonly ManufacturingOrderScraps scraps;
        private readonly ManufacturingOrderPhantoms phantoms;
        private readonly ManufacturingOrderSalesOrders salesOrders;
        private readonly ManufacturingOrderRoutings routings;
        private readonly ManufacturingOrderRoutingOperations routingOperations;
        private readonly ManufacturingOrderRoutingOperationProperties routingOperationProperties;
        private readonly ManufacturingOrderRoutingOperationInputOutput routingOperationInputOutput;
        private readonly ManufacturingOrderRoutingOperationInputOutputProperties routingOperationInputOutputProperties;
        private readonly ManufacturingOrderRoutingOperationResources routingOperationResources;
        private readonly ManufacturingOrderAttachments attachments;

        public ManufacturingOrder(string token) : base(token)
        {
            items = RegisterChild(new ManufacturingOrderItems(this));
            coproducts = RegisterChild(new ManufacturingOrderCoproducts(this));
            scraps = RegisterChild(new ManufacturingOrderScraps(this));
            phantoms = RegisterChild(new ManufacturingOrderPhantoms(this));
            salesOrders = RegisterChild(new ManufacturingOrderSalesOrders(this));
            // Not a child table of the order's object (001 lists none for DORBEFEN_MOR11): not read or saved with it.
            routings = new ManufacturingOrderRoutings(this);
            routingOperations = RegisterChild(new ManufacturingOrderRoutingOperations(this));
            routingOperationProperties = RegisterChild(new ManufacturingOrderRoutingOperationProperties(this));
            routingOperationInputOutput = RegisterChild(new ManufacturingOrderRoutingOperationInputOutput(this));
            routingOperationInputOutputProperties = RegisterChild(new ManufacturingOrderRoutingOperationInputOutputProperties(this));
            routingOperationResources = RegisterChild(new ManufacturingOrderRoutingOperationResources(this));
            routingOperationResourceProperties = RegisterChild(new ManufacturingOrderRoutingOperationResourceProperties(this));
            attachments = RegisterChild(new ManufacturingOrderAttachments(this));
            routingOperationRelations = RegisterChild(new ManufacturingOrderRoutingOperationRelations(this));
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_ManufacOrd"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OMOR"; }
        }

        public override string KeyName
        {
            get { return "DocEntry"; }
        }

        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public int DocNum { get { return Get<int>(); } set { Set(value); } }
        public int Series { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { string old = Get<string>(); Set(value); TakeItem(old, value); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public ManufacturingOrderStatus U_Status { get { return Get<ManufacturingOrderStatus>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public double U_ActualQty { get { return Get<double>(); } set { Set(value); } }
        public double U_Factor { get { return Get<double>(); } set { Set(value); } }
        public string U_Warehouse { get { return Get<string>(); } set { Set(value); } }
        public string U_BOMCode { get { return Get<string>(); } set { Set(value); FillFromBillOfMaterials(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_SubcontractorCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Classification { get { return Get<string>(); } set { Set(value); } }
        public int U_Priority { get { return Get<int>(); } set { Set(value); } }
        public YesNoType U_Freeze { get { return Get<YesNoType>(); } set { Set(value); } }
        public PF_MORSchedulingMthd U_SchedulingMtd { get { return Get<PF_MORSchedulingMthd>(); } set { Set(value); } }
        public DateTime U_RequiredDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_PlannedStartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_PlannedEndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_CloseDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_RecommendationStartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_RecommendationEndDate { get { return Get<DateTime>(); } set { Set(value); } }

        /// <summary>The priority (U_Priority) as the Gantt's shortage view reads it.</summary>
        public int Priority { get { return U_Priority; } set { U_Priority = value; } }

        // The order as an MRP document header.
        string IDocHeader.DocType
        {
            get { return "ManufacturingOrder"; }
        }

        string IDocHeader.Key
        {
            get { return DocEntry.ToString(); }
        }

        // The time fields hold HHmm in an integer column; the order shows them as times of day.
        DateTime IManufacturingOrder.U_PlannedEndTime { get { return TimeField("U_PlannedEndTime"); } set { SetTimeField("U_PlannedEndTime", value); } }
        DateTime IManufacturingOrder.U_PlannedStartTime { get { return TimeField("U_PlannedStartTime"); } set { SetTimeField("U_PlannedStartTime", value); } }
        DateTime IManufacturingOrder.U_RecommendationEndTime { get { return TimeField("U_RecommendationEndTime"); } set { SetTimeField("U_RecommendationEndTime", value); } }
        DateTime IManufacturingOrder.U_RecommendationStartTime { get { return TimeField("U_RecommendationStartTime"); } set { SetTimeField("U_RecommendationStartTime", value); } }
        DateTime IManufacturingOrder.U_RequiredTime { get { return TimeField("U_RequiredTime"); } set { SetTimeField("U_RequiredTime", value); } }

        private DateTime TimeField(string field)
        {
            object value = FieldDictionary[field].Value;
            if (value == null || value is DBNull || (value is string && ((string)value).Length == 0))
            {
                return DateTime.MinValue;
            }
            int hhmm = Convert.ToInt32(value);
            return DateTime.MinValue.AddHours(hhmm / 100).AddMinutes(hhmm % 100);
        }

        private void SetTimeField(string field, DateTime value)
        {
            FieldDictionary[field].Value = value.Hour * 100 + value.Minute;
        }

        public IManufacturingOrderItems Items
        {
            get { return items; }
        }

        public IManufacturingOrderCoproducts Coproducts
        {
            get { return coproducts; }
        }

        public IManufacturingOrderScraps Scraps
        {
            get { return scraps; }
        }

        public IManufacturingOrderPhantoms Phantoms
        {
            get { return phantoms; }
        }

        public IManufacturingOrderSalesOrders SalesOrders
        {
            get { return salesOrders; }
        }

        public IManufacturingOrderRoutings Routings
        {
            get { return routings; }
        }

        public IManufacturingOrderRoutingOperations RoutingOperations
        {
            get { return routingOperations; }
        }

        public IManufacturingOrderRoutingOperationProperties RoutingOperationProperties
        {
            get { return routingOperationProperties; }
        }

        public IManufacturingOrderRoutingOperationInputOutput RoutingOperationInputOutput
        {
            get { return routingOperationInputOutput; }
        }

        public IManufacturingOrderRoutingOperationInputOutputProperties RoutingOperationInputOutputProperties
        {
            get { return routingOperationInputOutputProperties; }
        }

        public IManufacturingOrderRoutingOperationResources RoutingOperationResources
        {
            get { return routingOperationResources; }
        }

        public IManufacturingOrderAttachments Attachments
        {
            get { return attachments; }
        }
    }

    // A component, co-product, scrap or phantom line given an item takes what a bill's line of its kind takes
    // (BillOfMaterial.TakeItem).
    public partial class ManufacturingOrderItems : ChildBeans<IManufacturingOrderItems>, IManufacturingOrderItems
    {
        public ManufacturingOrderItems(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOR3"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { CheckPurchaseOrder(value); string old = Get<string>(); Set(value); BillOfMaterial.TakeItem(FieldDictionary, MasterBean.Token, old, value, true, true); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
        public string U_Formula { get { return Get<string>(); } set { Set(value); } }
        public double U_Result { get { return Get<double>(); } set { Set(value); } }
        public double U_ActualQty { get { return Get<double>(); } set { Set(value); } }
        public double U_ItemCost { get { return Get<double>(); } set { Set(value); } }
        public double U_FixedCost { get { return Get<double>(); } set { Set(value); } }
        public double U_VariableCost { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class ManufacturingOrderCoproducts : ChildBeans<IManufacturingOrderCoproducts>, IManufacturingOrderCoproducts
    {
        public ManufacturingOrderCoproducts(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOR1"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { string old = Get<string>(); Set(value); BillOfMaterial.TakeItem(FieldDictionary, MasterBean.Token, old, value, true, true); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
        public string U_Formula { get { return Get<string>(); } set { Set(value); } }
        public double U_Result { get { return Get<double>(); } set { Set(value); } }
        public double U_ActualQty { get { return Get<double>(); } set { Set(value); } }
        public double U_ItemCost { get { return Get<double>(); } set { Set(value); } }
        public double U_FixedCost { get { return Get<double>(); } set { Set(value); } }
        public double U_VariableCost { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class ManufacturingOrderScraps : ChildBeans<IManufacturingOrderScraps>, IManufacturingOrderScraps
    {
        public ManufacturingOrderScraps(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOR4"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { string old = Get<string>(); Set(value); BillOfMaterial.TakeItem(FieldDictionary, MasterBean.Token, old, value, true, true); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
        public string U_Formula { get { return Get<string>(); } set { Set(value); } }
        public double U_Result { get { return Get<double>(); } set { Set(value); } }
        public double U_ActualQty { get { return Get<double>(); } set { Set(value); } }
        public double U_ItemCost { get { return Get<double>(); } set { Set(value); } }
        public double U_FixedCost { get { return Get<double>(); } set { Set(value); } }
        public double U_VariableCost { get { return Get<double>(); } set { Set(value); } }
    }

    public class ManufacturingOrderPhantoms : ChildBeans<IManufacturingOrderPhantoms>, IManufacturingOrderPhantoms
    {
        public ManufacturingOrderPhantoms(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOR2"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { string old = Get<string>(); Set(value); BillOfMaterial.TakeItem(FieldDictionary, MasterBean.Token, old, value, true, false); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
        public string U_Formula { get { return Get<string>(); } set { Set(value); } }
        public double U_Result { get { return Get<double>(); } set { Set(value); } }
        public double U_ActualQty { get { return Get<double>(); } set { Set(value); } }
        public double U_ItemCost { get { return Get<double>(); } set { Set(value); } }
        public double U_FixedCost { get { return Get<double>(); } set { Set(value); } }
        public double U_VariableCost { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class ManufacturingOrderSalesOrders : ChildBeans<IManufacturingOrderSalesOrders>, IManufacturingOrderSalesOrders
    {
        public ManufacturingOrderSalesOrders(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOR6"; }
        }

        public int U_DocEntry { get { return Get<int>(); } set { Set(value); } }
        public string U_DocNo { get { return Get<string>(); } set { Set(value); } }
        public int U_LineNo { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemName { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public int VisOrder { get { return Get<int>(); } set { Set(value); } }
    }

    public class ManufacturingOrderRoutings : ChildBeans<IManufacturingOrderRoutings>, IManufacturingOrderRoutings
    {
        public ManufacturingOrderRoutings(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOR11"; }
        }

        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IsDefault { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class ManufacturingOrderRoutingOperations : ChildBeans<IManufacturingOrderRoutingOperations>, IManufacturingOrderRoutingOperations
    {
        public ManufacturingOrderRoutingOperations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOR12"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public int U_OprSequence { get { return Get<int>(); } set { Set(value); } }
        public int U_OprOverlayCode { get { return Get<int>(); } set { Set(value); } }
    }

    public class ManufacturingOrderRoutingOperationProperties : ChildBeans<IManufacturingOrderRoutingOperationProperties>, IManufacturingOrderRoutingOperationProperties
    {
        public ManufacturingOrderRoutingOperationProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOR13"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class ManufacturingOrderRoutingOperationInputOutput : ChildBeans<IManufacturingOrderRoutingOperationInputOutput>, IManufacturingOrderRoutingOperationInputOutput
    {
        public ManufacturingOrderRoutingOperationInputOutput(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOR14"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public int U_IOOprCode { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public ManufacturingComponentType U_ItemType { get { return Get<ManufacturingComponentType>(); } set { Set(value); } }
        public ItemDirection U_Direction { get { return Get<ItemDirection>(); } set { Set(value); } }
        public int U_BaseLine { get { return Get<int>(); } set { Set(value); } }
        public double U_Ratio { get { return Get<double>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class ManufacturingOrderRoutingOperationInputOutputProperties : ChildBeans<IManufacturingOrderRoutingOperationInputOutputProperties>, IManufacturingOrderRoutingOperationInputOutputProperties
    {
        public ManufacturingOrderRoutingOperationInputOutputProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOR15"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public int U_IOOprCode { get { return Get<int>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class ManufacturingOrderRoutingOperationResources : ChildBeans<IManufacturingOrderRoutingOperationResources>, IManufacturingOrderRoutingOperationResources
    {
        public ManufacturingOrderRoutingOperationResources(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOR16"; }
        }

        /// <summary>The order's resource grid reads a resource line's times (U_TotalSeconds and the totals) as numbers.</summary>
        protected internal override bool KeepsNewRecordNumbers
        {
            get { return true; }
        }

        /// <summary>
        /// An entry row (a resource line without U_RscCode, AddEmptyRowToResources) is no line of the order saved. A
        /// line added to an operation takes the operation's next resource number (U_RtgOprRscCode, by which the order's
        /// resource lines are keyed with their operation) and the type of the resource it names.
        /// </summary>
        protected internal override void NumberLines()
        {
            for (int line = Count - 1; line >= 0; line--)
            {
                if (string.IsNullOrEmpty(((ManufacturingOrderRoutingOperationResources)Childs[line]).U_RscCode))
                {
                    DelRowAtPos(line);
                }
            }
            base.NumberLines();
            foreach (ManufacturingOrderRoutingOperationResources added in Childs)
            {
                if (added.U_RtgOprRscCode != 0)
                {
                    continue;
                }
                int last = 0;
                foreach (ManufacturingOrderRoutingOperationResources line in Childs)
                {
                    if (line.U_RtgOprCode == added.U_RtgOprCode && line.U_RtgOprRscCode > last)
                    {
                        last = line.U_RtgOprRscCode;
                    }
                }
                added.U_RtgOprRscCode = last + 1;
                string type = QueryManager.ExecuteSimpleQuery<string>(MasterBean.Token, "@DORBEFEN_ORSC", "U_RscType", "U_RscCode", added.U_RscCode);
                if (!string.IsNullOrEmpty(type))
                {
                    added.FieldDictionary["U_RscType"].Value = type;
                }
            }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public int U_RtgOprRscCode { get { return Get<int>(); } set { Set(value); } }
        public string U_RscCode { get { return Get<string>(); } set { Set(value); } }
    }

    public class ManufacturingOrderAttachments : ChildBeans<IManufacturingOrderAttachments>, IManufacturingOrderAttachments
    {
        public ManufacturingOrderAttachments(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOR19"; }
        }

        public string U_FullPath { get { return Get<string>(); } set { Set(value); } }
        public string U_AttPath { get { return Get<string>(); } set { Set(value); } }
        public string U_AttFileName { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_AttDate { get { return Get<DateTime>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    using System.Collections.Generic;
    using System.Linq;
    using CylaLia.ProcessForce.Scheduling.Task;

    public partial interface IManufacturingOrder
    {
        /// <summary>The name (description) of the order's revision of its item; empty when none is found.</summary>
        string RevisionName { get; }

        double U_TotalQty { get; set; }

        IManufacturingOrderRoutingOperationRelations RoutingOperationRelations { get; }
    }

    public partial class ManufacturingOrder
    {
        private readonly ManufacturingOrderRoutingOperationRelations routingOperationRelations;

        public double U_TotalQty { get { return Get<double>(); } set { Set(value); } }

        public IManufacturingOrderRoutingOperationRelations RoutingOperationRelations
        {
            get { return routingOperationRelations; }
        }

        public string RevisionName
        {
            get
            {
                return CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetRevisionName(Token, U_ItemCode, U_Revision);
            }
        }

        /// <summary>
        /// Whether the order's schedule is to be made again: it is planned (not finished or closed)
        /// and an active resource line has no valid setup start. canEdit tells whether the chart may
        /// reschedule it: not frozen, not finished or closed.
        /// </summary>
        public bool RequiresRescheduling(ref bool canEdit)
        {
            bool done = U_Status == ManufacturingOrderStatus.Finished || U_Status == ManufacturingOrderStatus.Closed;
            canEdit = canEdit && !done && U_Freeze != YesNoType.Yes;
            if (done)
            {
                return false;
            }
            return RoutingOperationResources.Any(p => p.IsRowFilled() && p.U_Active != YesNoType.No
                && !CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.IsValidDate(p.U_SetupStartDate));
        }
    }

    public partial interface IManufacturingOrderRoutingOperations
    {
        int U_OprOverlayId { get; set; }
        double U_OprOverlayQty { get; set; }
        string U_BaseMorCode { get; set; }
        string U_BaseRevCode { get; set; }
        string U_BaseRtgCode { get; set; }
        int U_BaseRtgOprCode { get; set; }
        YesNoType U_IgnoreYield { get; set; }
        YesNoType U_HasRelations { get; set; }
        OperationRelationType U_RelationType { get; set; }
    }

    public partial class ManufacturingOrderRoutingOperations
    {
        public int U_OprOverlayId { get { return Get<int>(); } set { Set(value); } }
        public double U_OprOverlayQty { get { return Get<double>(); } set { Set(value); } }
        public string U_BaseMorCode { get { return Get<string>(); } set { Set(value); } }
        public string U_BaseRevCode { get { return Get<string>(); } set { Set(value); } }
        public string U_BaseRtgCode { get { return Get<string>(); } set { Set(value); } }
        public int U_BaseRtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public YesNoType U_IgnoreYield { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_HasRelations { get { return Get<YesNoType>(); } set { Set(value); } }
        public OperationRelationType U_RelationType { get { return Get<OperationRelationType>(); } set { Set(value); } }

        /// <summary>
        /// The quantity the operation is scheduled for: the quantity of its active machine (or
        /// subcontractor) resource line, else the order's quantity.
        /// </summary>
        public double GetCalucationQuantity()
        {
            var order = (IManufacturingOrder)MasterBean;
            var resource = order.RoutingOperationResources.Cast<ManufacturingOrderRoutingOperationResources>()
                .FirstOrDefault(p => p.IsRowFilled() && p.U_RtgOprCode == U_RtgOprCode
                    && (p.U_RscType == ResourceType.Machine || p.U_RscType == ResourceType.Subcontractor));
            return resource != null && resource.U_Qty > 0 ? resource.U_Qty : order.U_Quantity;
        }
    }

    public static partial class ManufacturingOrderRoutingOperationsExtensions
    {
        /// <summary>Whether a filled resource line of a machine or subcontractor belongs to the operation.</summary>
        public static bool HasMachineOrSubcontractor(this IManufacturingOrderRoutingOperations operation)
        {
            var order = (IManufacturingOrder)((ChildBeans)operation).MasterBean;
            int rtgOprCode = operation.U_RtgOprCode;
            return order.RoutingOperationResources.Any(p => p.IsRowFilled() && p.U_RtgOprCode == rtgOprCode
                && (p.U_RscType == ResourceType.Machine || p.U_RscType == ResourceType.Subcontractor));
        }
    }

    public partial interface IManufacturingOrderRoutingOperationResources
    {
        ResourceType U_RscType { get; set; }
        YesNoType U_Active { get; set; }
        DateTime U_SetupStartDate { get; set; }
    }

    public partial class ManufacturingOrderRoutingOperationResources
    {
        private double receiptedQuantity;
        private TaskStatus status = TaskStatus.Planned;

        public ResourceType U_RscType { get { return Get<ResourceType>(); } set { Set(value); } }
        public YesNoType U_Active { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_Freeze { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_HasCycles { get { return Get<YesNoType>(); } set { Set(value); } }
        public double U_CycleCap { get { return Get<double>(); } set { Set(value); } }
        public int U_NrOfResources { get { return Get<int>(); } set { Set(value); } }
        public double U_Qty { get { return Get<double>(); } set { Set(value); } }
        public int U_MachineLineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_MachineCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public int U_BaseRscLine { get { return Get<int>(); } set { Set(value); } }
        public double U_QueueTime { get { return Get<double>(); } set { Set(value); } }
        public double U_SetupTime { get { return Get<double>(); } set { Set(value); } }
        public double U_RunTime { get { return Get<double>(); } set { Set(value); } }
        public double U_StockTime { get { return Get<double>(); } set { Set(value); } }
        public RateType U_QueueRate { get { return Get<RateType>(); } set { Set(value); } }
        public RateType U_SetupRate { get { return Get<RateType>(); } set { Set(value); } }
        public RateType U_RunRate { get { return Get<RateType>(); } set { Set(value); } }
        public RateType U_StockRate { get { return Get<RateType>(); } set { Set(value); } }
        public DateTime U_QueueStartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_QueueStartTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_QueueEndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_QueueEndTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_SetupStartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_SetupStartTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_SetupEndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_SetupEndTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_RunStartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_RunStartTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_RunEndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_RunEndTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_StockStartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_StockStartTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_StockEndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_StockEndTime { get { return Get<DateTime>(); } set { Set(value); } }

        /// <summary>The queue total of the line (U_QueueTotal, seconds).</summary>
        public TimeSpan U_QueueTotal { get { return Seconds("U_QueueTotal"); } set { SetSeconds("U_QueueTotal", value); } }
        public TimeSpan U_SetupTotal { get { return Seconds("U_SetupTotal"); } set { SetSeconds("U_SetupTotal", value); } }
        public TimeSpan U_RunTotal { get { return Seconds("U_RunTotal"); } set { SetSeconds("U_RunTotal", value); } }
        public TimeSpan U_StockTotal { get { return Seconds("U_StockTotal"); } set { SetSeconds("U_StockTotal", value); } }

        /// <summary>The earliest planned start of the line (queue, else setup), as scheduled.</summary>
        public DateTime OriginalMinStartTime
        {
            get
            {
                DateTime queue = At(U_QueueStartDate, U_QueueStartTime);
                DateTime setup = At(U_SetupStartDate, U_SetupStartTime);
                return CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.IsValidDate(U_QueueStartDate) && queue < setup ? queue : setup;
            }
        }

        /// <summary>The quantity already receipted on the line's time recordings (ScheduleManager.FillReceiptedQtyOnMor).</summary>
        public double ReceiptedQuantity
        {
            get { return receiptedQuantity; }
            set { receiptedQuantity = value; }
        }

        /// <summary>The line's scheduling status (ScheduleManager.FillReceiptedQtyOnMor).</summary>
        public TaskStatus Status
        {
            get { return status; }
            set { status = value; }
        }

        private TimeSpan Seconds(string field)
        {
            if (!FieldDictionary.ContainsKey(field))
            {
                return TimeSpan.Zero;
            }
            object value = FieldDictionary[field].Value;
            return value == null ? TimeSpan.Zero : TimeSpan.FromSeconds(Convert.ToDouble(value));
        }

        private static DateTime At(DateTime date, DateTime time)
        {
            return new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, 0);
        }
    }

    /// <summary>Advanced relations between the order's routing operations (table DORBEFEN_MOR20).</summary>
    public interface IManufacturingOrderRoutingOperationRelations : IUDOChildBean, IEnumerable<IManufacturingOrderRoutingOperationRelations>
    {
        int U_BaseLine { get; set; }
        int U_POprLine { get; set; }
    }

    public class ManufacturingOrderRoutingOperationRelations : ChildBeans<IManufacturingOrderRoutingOperationRelations>, IManufacturingOrderRoutingOperationRelations
    {
        public ManufacturingOrderRoutingOperationRelations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOR20"; }
        }

        public int U_BaseLine { get { return Get<int>(); } set { Set(value); } }
        public int U_POprLine { get { return Get<int>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrder
    {
        /// <summary>The document number of the order this one was made for (U_ParentMorDocNum); 0 when none.</summary>
        int U_ParentMorDocNum { get; set; }
    }

    public partial class ManufacturingOrder
    {
        public int U_ParentMorDocNum { get { return Get<int>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    using System.Linq;

    public partial interface IManufacturingOrder
    {
        /// <summary>The order this one was made for (a suborder's parent); 0 when none.</summary>
        int U_ParentMorDocEntry { get; set; }
    }

    public partial class ManufacturingOrder
    {
        public int U_ParentMorDocEntry { get { return Get<int>(); } set { Set(value); } }

        /// <summary>
        /// Gives every operation input/output line an empty property line (no property code) of its
        /// own, unless it has one, so the operation binding screen shows a line to choose the next
        /// property in. The new line takes the next line number of the table.
        /// </summary>
        public void AddEmptyRowToIOProperties()
        {
            var ioLines = RoutingOperationInputOutput.Where(io => io.IsRowFilled()).ToList();
            foreach (var io in ioLines)
            {
                bool hasEmpty = RoutingOperationInputOutputProperties.Any(p => p.U_RtgCode == io.U_RtgCode
                    && p.U_RtgOprCode == io.U_RtgOprCode && p.U_IOOprCode == io.U_IOOprCode && string.IsNullOrEmpty(p.U_PrpCode));
                if (hasEmpty)
                {
                    continue;
                }
                int lineNum = RoutingOperationInputOutputProperties.Select(p => p.U_LineNum).DefaultIfEmpty(0).Max() + 1;
                var props = RoutingOperationInputOutputProperties;
                props.SetCurrentLine(props.Count - 1);
                if (props.IsRowFilled())
                {
                    props.Add();
                }
                props.U_LineNum = lineNum;
                props.U_RtgCode = io.U_RtgCode;
                props.U_OprCode = io.U_OprCode;
                props.U_RtgOprCode = io.U_RtgOprCode;
                props.U_IOOprCode = io.U_IOOprCode;
            }
        }
    }

    public partial interface IManufacturingOrderRoutingOperationInputOutput
    {
        /// <summary>Whether the line counts in the operation's time calculation (Y/N).</summary>
        YesNoType U_InTimeCalc { get; set; }
    }

    public partial class ManufacturingOrderRoutingOperationInputOutput
    {
        public YesNoType U_InTimeCalc { get { return Get<YesNoType>(); } set { Set(value); } }
    }

    public partial interface IManufacturingOrderRoutingOperationInputOutputProperties
    {
        string U_OprCode { get; set; }
        ConditionType U_PrpConType { get; set; }
        double U_PrpConValue { get; set; }
        double U_PrpConValueTo { get; set; }
        string U_UnitOfMeasure { get; set; }
        string U_WordCode { get; set; }
        string U_Remarks { get; set; }
    }

    public partial class ManufacturingOrderRoutingOperationInputOutputProperties
    {
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public ConditionType U_PrpConType { get { return Get<ConditionType>(); } set { Set(value); } }
        public double U_PrpConValue { get { return Get<double>(); } set { Set(value); } }
        public double U_PrpConValueTo { get { return Get<double>(); } set { Set(value); } }
        public string U_UnitOfMeasure { get { return Get<string>(); } set { Set(value); } }
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    using System.Collections.Generic;
    using CylaLia.ProcessForce.API.Queries;

    public partial class ManufacturingOrder
    {
        /// <summary>
        /// This order and every order linked to it in the relations (DORBEFEN_OMAR), directly or
        /// through other orders, as parent or child.
        /// </summary>
        public List<int> GetListOfMorsWithAllRelationsToCurrentMor()
        {
            var mors = new List<int>();
            GetListOfMorsWithAllRelationsToCurrentMor(DocEntry, ref mors);
            mors.Add(DocEntry);
            return mors;
        }

        /// <summary>
        /// Adds to mors every order linked to the order docEntry in the relations (DORBEFEN_OMAR),
        /// directly or through other orders, as parent or child: each once, not docEntry itself
        /// (the callers add it) nor those mors holds already.
        /// </summary>
        public void GetListOfMorsWithAllRelationsToCurrentMor(int docEntry, ref List<int> mors)
        {
            var seen = new HashSet<int>(mors) { docEntry };
            var next = new Queue<int>();
            next.Enqueue(docEntry);
            while (next.Count > 0)
            {
                using (var rs = Query.SchedulingQueries.GetAllRelations(Token, next.Dequeue()))
                {
                    while (!rs.EoF)
                    {
                        foreach (var field in new[] { "U_ParentDocEntry", "U_ChildDocEntry" })
                        {
                            int linked = Convert.ToInt32(rs.Fields.Item(field).Value);
                            if (linked > 0 && seen.Add(linked))
                            {
                                mors.Add(linked);
                                next.Enqueue(linked);
                            }
                        }
                        rs.MoveNext();
                    }
                }
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    using System.Collections.Generic;
    using System.Linq;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.Scheduling.Task;
    using CylaLia.ProcessForce.Scheduling.Task.Realtions;

    public partial interface IManufacturingOrderRoutingOperations
    {
        /// <summary>The order the operation belongs to.</summary>
        int DocEntry { get; }
        ManufacturingOrderOperationStatus U_Status { get; set; }
        int U_TotalSeconds { get; set; }
        DateTime U_OperStartDate { get; set; }
        DateTime U_OperStartTime { get; set; }
        DateTime U_OperEndDate { get; set; }
        DateTime U_OperEndTime { get; set; }
    }

    /// <summary>The order as a scheduling task: its filled routing operations are its operations.</summary>
    public partial class ManufacturingOrder : IManufacturingOrderTask
    {
        private IBaseTask parentTask;
        private List<IOperationTask> operationTasks;
        private List<IManufacturingOrderTask> predacessorOrders;
        private List<IManufacturingOrderTask> sucessorOrders;
        private TaskState taskState;

        List<IOperationTask> IManufacturingOrderTask.Operations
        {
            get { return operationTasks ?? RoutingOperations.Where(p => p.IsRowFilled()).Cast<IOperationTask>().ToList(); }
            set { operationTasks = value; }
        }

        List<IManufacturingOrderTask> IManufacturingOrderTask.Predacessor
        {
            get { return predacessorOrders; }
            set { predacessorOrders = value; }
        }

        List<IManufacturingOrderTask> IManufacturingOrderTask.Sucessors
        {
            get { return sucessorOrders; }
            set { sucessorOrders = value; }
        }

        bool IManufacturingOrderTask.Freeze
        {
            get { return U_Freeze == YesNoType.Yes; }
            set { U_Freeze = value ? YesNoType.Yes : YesNoType.No; }
        }

        int IManufacturingOrderTask.Priority
        {
            get { return U_Priority; }
            set { U_Priority = value; }
        }

        IBaseTask IBaseTask.Parent
        {
            get { return parentTask; }
            set { parentTask = value; }
        }

        int IBaseTask.DocNumber
        {
            get { return DocNum; }
            set { DocNum = value; }
        }

        DateTime IBaseTask.Start
        {
            get { return DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(U_PlannedStartDate, ((IManufacturingOrder)this).U_PlannedStartTime); }
            set { U_PlannedStartDate = value.Date; ((IManufacturingOrder)this).U_PlannedStartTime = value; }
        }

        DateTime IBaseTask.Finish
        {
            get { return DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(U_PlannedEndDate, ((IManufacturingOrder)this).U_PlannedEndTime); }
            set { U_PlannedEndDate = value.Date; ((IManufacturingOrder)this).U_PlannedEndTime = value; }
        }

        TaskState IBaseTask.TaskState
        {
            get { return taskState; }
            set { taskState = value; }
        }

        bool IBaseTask.Clean(bool recurrentlyAll)
        {
            operationTasks = null;
            return true;
        }
    }

    /// <summary>A routing operation as a scheduling task, tied to the others as RoutingOperationPredacessors tells.</summary>
    public partial class ManufacturingOrderRoutingOperations : IOperationTask
    {
        private IBaseTask parentTask;
        private List<IOperationTask> predacessors;
        private List<IResourceTask> childs = new List<IResourceTask>();
        private RelationType? relationType;
        private TaskState taskState;

        // Not a public property: the bean would take it for the row's own DocEntry column.
        int IManufacturingOrderRoutingOperations.DocEntry
        {
            get { return ((IManufacturingOrder)MasterBean).DocEntry; }
        }

        public ManufacturingOrderOperationStatus U_Status { get { return Get<ManufacturingOrderOperationStatus>(); } set { Set(value); } }
        public int U_TotalSeconds { get { return Get<int>(); } set { Set(value); } }
        public DateTime U_OperStartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_OperStartTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_OperEndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_OperEndTime { get { return Get<DateTime>(); } set { Set(value); } }

        List<IOperationTask> IOperationTask.Predacessors
        {
            get { return predacessors ?? (predacessors = FindPredacessors()); }
            set { predacessors = value; }
        }

        private List<IOperationTask> FindPredacessors()
        {
            var order = (IManufacturingOrder)MasterBean;
            return RoutingOperationPredacessors.Find<IManufacturingOrderRoutingOperations>(this,
                order.RoutingOperations.Where(p => p.IsRowFilled()), p => p.U_LineNum, p => p.U_OprSequence,
                U_HasRelations == YesNoType.Yes, U_OprOverlayId,
                order.RoutingOperationRelations.Where(p => p.IsRowFilled() && p.U_BaseLine == U_LineNum).Select(p => p.U_POprLine));
        }

        RelationType IOperationTask.RelationType
        {
            get
            {
                if (relationType.HasValue)
                {
                    return relationType.Value;
                }
                return RoutingOperationPredacessors.RelationOf(U_RelationType, U_OprOverlayId);
            }
            set { relationType = value; }
        }

        List<IResourceTask> IOperationTask.Childs
        {
            get { return childs; }
            set { childs = value; }
        }

        string IOperationTask.TextInfo
        {
            get { return string.Format("{0} ({1})", U_OprCode, U_OprSequence); }
        }

        bool IOperationTask.CanMove()
        {
            return true;
        }

        IBaseTask IBaseTask.Parent
        {
            get { return parentTask ?? MasterBean as IBaseTask; }
            set { parentTask = value; }
        }

        int IBaseTask.DocEntry
        {
            get { return ((IManufacturingOrder)MasterBean).DocEntry; }
            set { ((IManufacturingOrder)MasterBean).DocEntry = value; }
        }

        int IBaseTask.DocNumber
        {
            get { return ((IManufacturingOrder)MasterBean).DocNum; }
            set { ((IManufacturingOrder)MasterBean).DocNum = value; }
        }

        DateTime IBaseTask.Start
        {
            get { return DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(U_OperStartDate, U_OperStartTime); }
            set { U_OperStartDate = value.Date; U_OperStartTime = value; }
        }

        DateTime IBaseTask.Finish
        {
            get { return DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(U_OperEndDate, U_OperEndTime); }
            set { U_OperEndDate = value.Date; U_OperEndTime = value; }
        }

        TaskState IBaseTask.TaskState
        {
            get { return taskState; }
            set { taskState = value; }
        }

        bool IBaseTask.Clean(bool recurrentlyAll)
        {
            predacessors = null;
            return true;
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    using System.Collections.Generic;
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Tools;

    public partial interface IManufacturingOrder
    {
        /// <summary>The order's absolute manufacturing time (U_AbsManTime, stored in seconds).</summary>
        TimeSpan U_AbsManTime { get; set; }
    }

    /// <summary>
    /// What the scheduling board keeps on an order while it shows it (written from its callers): its
    /// parent orders among the scheduled ones and its level below them, whether it is to be created
    /// or updated, the key that tells it from the others on the board, and the delivery date and
    /// internal lead time its sales order or recommendation gives it.
    /// </summary>
    public partial class ManufacturingOrder
    {
        public List<IManufacturingOrder> Parents { get; set; } = new List<IManufacturingOrder>();

        public int Level { get; set; }

        public bool Create { get; set; }

        public string Key { get; set; }

        public DateTime? DeliveryDateTime { get; set; }

        public DateTime? OriginalDeliveryDateTime { get; set; }

        public TimeSpan? InternalLeadTime { get; set; }

        public TimeSpan U_AbsManTime { get { return PlantMaintenance.Common.DurationField.Get(FieldDictionary); } set { PlantMaintenance.Common.DurationField.Set(FieldDictionary, value); } }

        /// <summary>The manufacturing order's default numbering series.</summary>
        public void SetDefaultSeries()
        {
            int nextNumber = 0;
            Series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(Token), UDOCode, ref nextNumber);
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    using SAPbouiCOM;

    /// <summary>
    /// The order screen's items by the order's status (written from its callers: the screens call it
    /// after an order is loaded, in handler pieces still out of the build, and, built, the details
    /// screen for a finished or closed order after its remarks changed the form's mode). A finished or closed order can no longer be edited: its edit fields, combo
    /// boxes and matrices (the kinds the screen's handlers count as editable) are disabled; the
    /// remarks box (an extended edit) and the buttons stay as they are. Any other status leaves the
    /// items as the screen's handlers set them.
    /// The third argument, which every caller passes as true, is not told by any caller.
    /// </summary>
    public partial class ManufacturingOrder
    {
        public static void UISetFormByStatus(Form form, ManufacturingOrderStatus status, bool setAll = true)
        {
            if (status != ManufacturingOrderStatus.Finished && status != ManufacturingOrderStatus.Closed)
                return;
            UI.Tools.FormTools.DisableEditableItems(form);
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrder
    {
        string U_ProdType { get; set; }

        void RecalcFormulasNew();
    }

    /// <summary>
    /// How the split screen divides an order (written from its callers): by the number of orders typed
    /// (the residue goes to the last order), or by the quantity per order typed (the residue becomes an order
    /// of its own).
    /// </summary>
    public enum SplitMode
    {
        Qty,
        NoOfMors
    }

    /// <summary>
    /// What the split screen keeps on a scheduled order (written from its callers): into how many orders
    /// it is split, the quantity of each and the residue, how, and whether the new orders take the parent
    /// order and sales order references.
    /// </summary>
    public partial class ManufacturingOrder
    {
        /// <summary>The production type's stored code (001's valid values: I in-house, E external).</summary>
        public string U_ProdType { get { return Get<string>(); } set { Set(value); } }

        public int SplitNrOfMors { get; set; }

        public double SplitMORQty { get; set; }

        public double SplitResidueQty { get; set; }

        public SplitMode SplitMode { get; set; }

        public bool UpdateParentReference { get; set; }

        public bool CloneSalesReference { get; set; }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    using System.Collections.Generic;

    public partial interface IManufacturingOrderRoutingOperationResources
    {
        string U_IssueType { get; set; }
    }

    public partial class ManufacturingOrderRoutingOperationResources
    {
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
    }

    public partial interface IManufacturingOrderItems
    {
        /// <summary>Whether the current line can be exploded into its phantom's components.</summary>
        bool CanExplode();
    }

    public partial class ManufacturingOrderItems
    {
        // A judgement: the line's item is a phantom item (the item master data's Phantom flag), as the explode entry names it (ExplodePhantomItem).
        public bool CanExplode()
        {
            return !string.IsNullOrEmpty(U_ItemCode) && CylaLia.Core.DI.Tools.ItemUtils.IsPahntomItem(string.Empty, U_ItemCode);
        }
    }

    public partial class ManufacturingOrder
    {
        /// <summary>
        /// The first (topmost) order of the extended relations (@DORBEFEN_OMAR) above the order given: the
        /// parent order of its relation, that one's, and so on up; levels counts the steps taken.
        /// </summary>
        // A judgement: every caller passes includeShared true, read as following every relation; no file tells what false leaves out.
        public int GetFirstMorDocEntryInExtendedRelationsTree(int docEntry, ref int levels, bool includeShared)
        {
            var seen = new HashSet<int> { docEntry };
            int parent;
            while ((parent = QueryManager.ExecuteSimpleQuery<int>(string.Empty, "@DORBEFEN_OMAR", "U_ParentDocEntry", "U_ChildDocEntry", docEntry)) > 0 && seen.Add(parent))
            {
                docEntry = parent;
                levels++;
            }
            return docEntry;
        }
    }
}

// The product's API (CylaLia.ProcessForce.API), written from its callers in this repo: the scheduling board's
// row edits (004 MORScheduleResultsEventHandler.ModelUpdates) and model, which take the order as an extended UDO (API.Core.ExtendedUDO).
namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrder
    {
        bool RecalcRequired();

        int U_SOEntry { get; }
    }

    public partial class ManufacturingOrder
    {
        /// <summary>
        /// The order this one is a suborder of. A judgement: no column of that name stands in 001; the board matches it
        /// with an order's DocEntry to find that order's suborders, which the order's U_ParentMorDocEntry names.
        /// </summary>
        public int U_SOEntry => U_ParentMorDocEntry;
    }
}

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    using System.Linq;

    public partial interface IManufacturingOrderRoutingOperationResources
    {
        int U_NrOfResources { get; set; }
        double U_Qty { get; set; }
        int U_MachineLineNum { get; set; }
        DateTime U_SetupStartTime { get; set; }
        DateTime U_SetupEndDate { get; set; }
        DateTime U_SetupEndTime { get; set; }
        DateTime U_RunStartDate { get; set; }
        DateTime U_RunStartTime { get; set; }
        DateTime U_RunEndDate { get; set; }
        DateTime U_RunEndTime { get; set; }
        string ResourceName { get; }
    }

    /// <summary>A resource line's setup and run time for a quantity.</summary>
    public class ResourceEffort
    {
        public TimeSpan SetupTime { get; set; }

        public TimeSpan RunTime { get; set; }
    }

    public partial class ManufacturingOrderRoutingOperationResources
    {
        /// <summary>The order the line belongs to.</summary>
        public UDOBean BaseUdo
        {
            get { return MasterBean; }
        }

        /// <summary>The resource's name (U_RscName of the resource).</summary>
        public string ResourceName
        {
            get { return QueryManager.ExecuteSimpleQuery<string>(MasterBean.Token, "@DORBEFEN_ORSC", "U_RscName", "U_RscCode", U_RscCode) ?? string.Empty; }
        }

        /// <summary>The routing operation of the order the line belongs to (the same U_RtgOprCode).</summary>
        public ManufacturingOrderRoutingOperations ParentOperation
        {
            get
            {
                int rtgOprCode = U_RtgOprCode;
                return ((IManufacturingOrder)MasterBean).RoutingOperations.Cast<ManufacturingOrderRoutingOperations>().FirstOrDefault(p => p.U_RtgOprCode == rtgOprCode);
            }
        }

        /// <summary>
        /// The line's setup and run time for the quantity, by their rates as the scheduling board's
        /// tasks count them (002 TaskItem.ComputeTimeSpan): fixed times as they are, times per piece
        /// and pieces per time over the quantity per resource, the run in cycles when the line has them.
        /// </summary>
        public ResourceEffort CalculateResurceEffort(double quantity)
        {
            return new ResourceEffort
            {
                SetupTime = ComputeTimeSpan(U_SetupRate, U_SetupTime, quantity, false, U_CycleCap, U_NrOfResources),
                RunTime = ComputeTimeSpan(U_RunRate, U_RunTime, quantity, HasCycles, U_CycleCap, U_NrOfResources),
            };
        }

        // Y in U_HasCycles (an empty field holds no value, where Get would read the enumeration's first member, Yes)
        private bool HasCycles
        {
            get { return FieldDictionary.ContainsKey("U_HasCycles") && Equals((object)FieldDictionary["U_HasCycles"].Value, YesNoType.Yes); }
        }

        private static TimeSpan ComputeTimeSpan(RateType rateType, double timeValue, double quantity, bool hasCycles, double cycleCapacity, int numberOfResources)
        {
            double perResource = quantity / (numberOfResources > 0 ? numberOfResources : 1);
            if (hasCycles)
            {
                if (cycleCapacity == 0)
                    return TimeSpan.Zero;
                double cycles = Math.Ceiling(perResource / cycleCapacity);
                switch (rateType)
                {
                    case RateType.FixedSeconds: return TimeSpan.FromSeconds(cycles * timeValue);
                    case RateType.FixedMinutes: return TimeSpan.FromSeconds(cycles * timeValue * 60);
                    case RateType.FixedHours: return TimeSpan.FromSeconds(cycles * timeValue * 3600);
                    default: return TimeSpan.Zero;
                }
            }
            switch (rateType)
            {
                case RateType.FixedSeconds: return TimeSpan.FromSeconds(timeValue);
                case RateType.FixedMinutes: return TimeSpan.FromSeconds(timeValue * 60);
                case RateType.FixedHours: return TimeSpan.FromSeconds(timeValue * 3600);
                case RateType.SecondsPerPiece: return TimeSpan.FromSeconds(timeValue * perResource);
                case RateType.MinutesPerPiece: return TimeSpan.FromSeconds(timeValue * perResource * 60);
                case RateType.HoursPerPiece: return TimeSpan.FromSeconds(timeValue * perResource * 3600);
                case RateType.PiecesPerSecond: return timeValue == 0 ? TimeSpan.Zero : TimeSpan.FromSeconds(perResource / timeValue);
                case RateType.PiecesPerMinute: return timeValue == 0 ? TimeSpan.Zero : TimeSpan.FromSeconds(perResource / timeValue * 60);
                case RateType.PiecesPerHour: return timeValue == 0 ? TimeSpan.Zero : TimeSpan.FromSeconds(perResource / timeValue * 3600);
                default: return TimeSpan.Zero;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    using System.Linq;
    using SAPbouiCOM;

    // Written from the order screen's handler pieces (ManufacturingOrderEventHandler .5.3, .4.3, .33).
    public partial interface IManufacturingOrder
    {
        string U_YieldFormula { get; set; }
        string U_ItemFormula { get; set; }
        string U_ScrapFormula { get; set; }
        string U_CoproductFormula { get; set; }
        void LoadFromForm(Form form);
    }

    public partial class ManufacturingOrder
    {
        public string U_YieldFormula { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemFormula { get { return Get<string>(); } set { Set(value); } }
        public string U_ScrapFormula { get { return Get<string>(); } set { Set(value); } }
        public string U_CoproductFormula { get { return Get<string>(); } set { Set(value); } }

        /// <summary>A new order read from the form: the parts named (header, a matrix, a child table), or all of it.</summary>
        public static ManufacturingOrder CreateFromForm(Form form, params string[] parts)
        {
            var mor = new ManufacturingOrder(string.Empty);
            if (parts.Length == 0)
            {
                mor.LoadFromForm(form);
            }
            else
            {
                mor.LoadFromForm(form, parts);
            }
            return mor;
        }

        /// <summary>Writes the parts named to the form (the screen's validator step after a recalculation).</summary>
        public void LoadToFormWithoutUIOperations(Form form, params string[] parts)
        {
            LoadToForm(form, parts);
        }

        /// <summary>
        /// Gives every operation an empty resource line (no resource code) of its own, unless it has one, so the
        /// resource grid of a selected operation shows a line to enter the next resource in. A judgement, as
        /// AddEmptyRowToIOProperties does for the input/output lines: the new line takes the table's next line number.
        /// </summary>
        public void AddEmptyRowToResources()
        {
            var operations = RoutingOperations.Where(o => o.IsRowFilled()).ToList();
            foreach (var operation in operations)
            {
                if (RoutingOperationResources.Any(r => r.U_RtgCode == operation.U_RtgCode && r.U_RtgOprCode == operation.U_RtgOprCode
                    && string.IsNullOrEmpty(r.U_RscCode)))
                {
                    continue;
                }
                int lineNum = RoutingOperationResources.Select(r => r.U_LineNum).DefaultIfEmpty(0).Max() + 1;
                var resources = RoutingOperationResources;
                resources.SetCurrentLine(resources.Count - 1);
                if (resources.IsRowFilled())
                {
                    resources.Add();
                }
                resources.U_LineNum = lineNum;
                resources.U_RtgCode = operation.U_RtgCode;
                resources.U_OprCode = operation.U_OprCode;
                resources.U_RtgOprCode = operation.U_RtgOprCode;
                // Active as 001's default of the field, so the screen leaves the line open to enter a resource in.
                resources.U_Active = YesNoType.Yes;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    using System.Linq;
    using SAPbouiCOM;

    public partial class ManufacturingOrder
    {
        public ManufacturingOrder() : this(string.Empty)
        {
        }
    }

    public partial interface IManufacturingOrderSalesOrders
    {
        /// <summary>The current line's value of the name given (a property of the line, e.g. LineNum2).</summary>
        object this[string name] { get; set; }
    }

    public partial class ManufacturingOrderSalesOrders
    {
        private double inventoryQuantityUDS;
        private string linkedFromMRPUDS;

        public object this[string name]
        {
            get { return GetType().GetProperty(name).GetValue(this); }
            set
            {
                var property = GetType().GetProperty(name);
                property.SetValue(this, System.Convert.ChangeType(value, property.PropertyType, System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        /// <summary>The sales order line's quantity in inventory units and whether the line came from MRP, as the order's
        /// sales order lines show them; kept with the current line, no columns of the table and not saved.</summary>
        public double InventoryQuantityUDS
        {
            get { return Line().inventoryQuantityUDS; }
            set { Line().inventoryQuantityUDS = value; }
        }

        public string LinkedFromMRPUDS
        {
            get { return Line().linkedFromMRPUDS; }
            set { Line().linkedFromMRPUDS = value; }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    using SAPbobsCOM;

    public partial interface IManufacturingOrder
    {
        string U_Remarks { get; set; }
    }

    public partial class ManufacturingOrder
    {
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        /// <summary>
        /// Where the order came from, as the production orders converted from it are to carry it (the
        /// order recommendation sets MRP); not a field of the order's table.
        /// </summary>
        public BoProductionOrderOriginEnum ProductionOrderOriginType { get; set; }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    using System.Collections.Generic;
    using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
    using SAPbouiCOM;

    // Written from the order's right-click handler (ManufacturingOrderContextMenuEventHandler.OnMenuClickBefore): the planned
    // costs refreshed from the item costings, and the order screen made ready for a search.
    public partial interface IManufacturingOrder
    {
        void RefreshPlannedCosts(out List<Tuple<string, string>> itemsWithoutCosting);
    }

    public partial class ManufacturingOrder
    {
        /// <summary>
        /// Takes each item, co-product and scrap line's planned unit costs anew from the item costing of its
        /// item and revision in cost category 000: its cost, fixed and variable overhead (U_ItemCost,
        /// U_FixOHSubTotal, U_VarOHSubTotal) on the costing line of the line's warehouse, else on its first
        /// costing line. A line whose item has no costing keeps its costs; its item and revision are given back.
        /// </summary>
        public void RefreshPlannedCosts(out List<Tuple<string, string>> itemsWithoutCosting)
        {
            itemsWithoutCosting = new List<Tuple<string, string>>();
            foreach (IManufacturingOrderComponent lines in new IManufacturingOrderComponent[] { items, coproducts, scraps })
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    lines.SetCurrentLine(i);
                    if (string.IsNullOrEmpty(lines.U_ItemCode))
                        continue;
                    var costing = new ItemCosting(Token);
                    if (!costing.Get(lines.U_ItemCode, lines.U_Revision, "000") || costing.CostingDetails.Count == 0)
                    {
                        itemsWithoutCosting.Add(Tuple.Create(lines.U_ItemCode, lines.U_Revision));
                        continue;
                    }
                    int costingLine = 0;
                    for (int j = 0; j < costing.CostingDetails.Count; j++)
                    {
                        costing.CostingDetails.SetCurrentLine(j);
                        if (costing.CostingDetails.U_WhsCode == lines.U_WhsCode)
                        {
                            costingLine = j;
                            break;
                        }
                    }
                    costing.CostingDetails.SetCurrentLine(costingLine);
                    lines.U_ItemCost = costing.CostingDetails.U_ItemCost;
                    lines.U_FixedCost = costing.CostingDetails.U_FixOHSubTotal;
                    lines.U_VariableCost = costing.CostingDetails.U_VarOHSubTotal;
                }
            }
        }

        /// <summary>
        /// The order screen before a search: the edit fields, combo boxes and matrices that a finished or
        /// closed order locked (UISetFormByStatus) are editable again, so the search values can be typed.
        /// </summary>
        public static void FormModeChange(Form form)
        {
            for (int i = 0; i < form.Items.Count; i++)
            {
                SAPbouiCOM.Item item = form.Items.Item(i);
                if (item.Type == BoFormItemTypes.it_EDIT || item.Type == BoFormItemTypes.it_MATRIX || item.Type == BoFormItemTypes.it_COMBO_BOX)
                    item.Enabled = true;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrder
    {
        /// <summary>The document entry the order's last successful Add gave it; null before one.</summary>
        int? GetLastObjectCode();
    }

    public partial class ManufacturingOrder
    {
        private int? lastObjectCode;

        /// <summary>What the order was made from (the MRP opener's recommendation rows, which the scheduling board's Add marks created).</summary>
        public object StickedObject { get; set; }

        public int? GetLastObjectCode()
        {
            return lastObjectCode;
        }

        public override int Add()
        {
            int result = base.Add();
            if (result == 0)
                lastObjectCode = DocEntry;
            return result;
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    using System.Collections.Generic;
    using System.Linq;
    using CylaLia.Core.UI.Tools;

    public partial interface IManufacturingOrder
    {
        /// <summary>Properties of the routing operations' resource lines (table DORBEFEN_MOR17).</summary>
        IManufacturingOrderRoutingOperationResourceProperties RoutingOperationResourceProperties { get; }
    }

    public partial class ManufacturingOrder
    {
        private readonly ManufacturingOrderRoutingOperationResourceProperties routingOperationResourceProperties;

        public IManufacturingOrderRoutingOperationResourceProperties RoutingOperationResourceProperties
        {
            get { return routingOperationResourceProperties; }
        }

        /// <summary>
        /// Brings the order's scheduling summary in line with its resource lines (the scheduling
        /// board writes the lines' times, then saves): each routing operation with active lines
        /// runs from its lines' earliest start (queue, else setup) to their latest end (stock, else
        /// run), and the order's planned start and end and its absolute manufacturing time span
        /// its operations.
        /// </summary>
        public void UpdateSchedulingInfo()
        {
            var lines = RoutingOperationResources.Cast<ManufacturingOrderRoutingOperationResources>()
                .Where(p => p.IsRowFilled() && p.U_Active != YesNoType.No).ToList();
            var starts = new List<DateTime>();
            var ends = new List<DateTime>();
            foreach (ManufacturingOrderRoutingOperations operation in RoutingOperations)
            {
                if (!operation.IsRowFilled())
                {
                    continue;
                }
                int rtgOprCode = operation.U_RtgOprCode;
                var operationLines = lines.Where(p => p.U_RtgOprCode == rtgOprCode).ToList();
                if (operationLines.Any())
                {
                    DateTime start = operationLines.Min(p => p.OriginalMinStartTime);
                    DateTime end = operationLines.Max(p => LineEnd(p));
                    operation.U_OperStartDate = start.Date;
                    operation.U_OperStartTime = start;
                    operation.U_OperEndDate = end.Date;
                    operation.U_OperEndTime = end;
                    operation.U_TotalSeconds = (int)(end - start).TotalSeconds;
                }
                if (DateAndTimeConversionsToolClass.IsValidDate(operation.U_OperStartDate))
                {
                    starts.Add(DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(operation.U_OperStartDate, operation.U_OperStartTime));
                    ends.Add(DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(operation.U_OperEndDate, operation.U_OperEndTime));
                }
            }
            if (!starts.Any())
            {
                return;
            }
            DateTime orderStart = starts.Min();
            DateTime orderEnd = ends.Max();
            U_PlannedStartDate = orderStart.Date;
            ((IManufacturingOrder)this).U_PlannedStartTime = orderStart;
            U_PlannedEndDate = orderEnd.Date;
            ((IManufacturingOrder)this).U_PlannedEndTime = orderEnd;
            U_AbsManTime = orderEnd - orderStart;
        }

        // the stock end when the line has one, else its run end
        private static DateTime LineEnd(ManufacturingOrderRoutingOperationResources line)
        {
            DateTime run = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(line.U_RunEndDate, line.U_RunEndTime);
            DateTime stock = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(line.U_StockEndDate, line.U_StockEndTime);
            return DateAndTimeConversionsToolClass.IsValidDate(line.U_StockEndDate) && stock > run ? stock : run;
        }
    }

    public partial class ManufacturingOrderRoutingOperationResources
    {
        /// <summary>The line's whole time (U_TotalSeconds, seconds): queue, setup, run and stock.</summary>
        public TimeSpan U_TotalSeconds { get { return Seconds("U_TotalSeconds"); } set { SetSeconds("U_TotalSeconds", value); } }

        private void SetSeconds(string field, TimeSpan value)
        {
            FieldDictionary[field].Value = (int)Math.Round(value.TotalSeconds);
        }
    }

    /// <summary>Properties of the routing operations' resource lines (table DORBEFEN_MOR17); as a collection, the current line.</summary>
    public interface IManufacturingOrderRoutingOperationResourceProperties : IUDOChildBean, IEnumerable<IManufacturingOrderRoutingOperationResourceProperties>
    {
        string U_RtgCode { get; set; }
        int U_RtgOprCode { get; set; }
        string U_OprCode { get; set; }
        int U_RtOpRscCode { get; set; }
        string U_PrpCode { get; set; }
        ConditionType U_PrpConType { get; set; }
        double U_PrpConValue { get; set; }
        double U_PrpConValueTo { get; set; }
        string U_UnitOfMeasure { get; set; }
        string U_WordCode { get; set; }
        string U_Remarks { get; set; }
        bool IsRowFilled();
    }

    public class ManufacturingOrderRoutingOperationResourceProperties : ChildBeans<IManufacturingOrderRoutingOperationResourceProperties>, IManufacturingOrderRoutingOperationResourceProperties
    {
        public ManufacturingOrderRoutingOperationResourceProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOR17"; }
        }

        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtOpRscCode { get { return Get<int>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
        public ConditionType U_PrpConType { get { return Get<ConditionType>(); } set { Set(value); } }
        public double U_PrpConValue { get { return Get<double>(); } set { Set(value); } }
        public double U_PrpConValueTo { get { return Get<double>(); } set { Set(value); } }
        public string U_UnitOfMeasure { get { return Get<string>(); } set { Set(value); } }
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}

// The manufacturing order as its screen's matrices name its child tables, and a line added or deleted in one
// of them at the row the right click kept (the global matrix context menu handler).
namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    /// <summary>A manufacturing order bound to its screen's matrices.</summary>
    public partial interface IUIManufacturingOrder
    {
        /// <summary>The child table (its name in the object) that the screen's matrix shows.</summary>
        string GetChildName(string matrixUid);

        /// <summary>Inserts an empty line into the matrix's child table before the 1-based row.</summary>
        void AddRowInChild(string matrixUid, int row);

        /// <summary>Deletes the line of the matrix's child table at the 1-based row.</summary>
        void DeleteRowInChild(string matrixUid, int row);
    }

    public partial class ManufacturingOrder : IUIManufacturingOrder
    {
        // The matrices of the order's form XML and the tables their columns are bound to; any other name is
        // taken as the child's own name.
        public string GetChildName(string matrixUid)
        {
            switch (matrixUid)
            {
                case "Items": return items.TableName;
                case "CoProducts": return coproducts.TableName;
                case "Scraps": return scraps.TableName;
                case "Phantoms": return phantoms.TableName;
                case "SalesOrd": return salesOrders.TableName;
                case "Operation": return routingOperations.TableName;
                default: return matrixUid;
            }
        }

        public void AddRowInChild(string matrixUid, int row)
        {
            Childs[GetChildName(matrixUid)].AddRowAtPos(row - 1);
        }

        public void DeleteRowInChild(string matrixUid, int row)
        {
            Childs[GetChildName(matrixUid)].DelRowAtPos(row - 1);
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    using System.Linq;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
    using CylaLia.ProcessForce.API.Tools;
    using SAPbouiCOM;

    /// <summary>
    /// A phantom of the order whose bill of materials the client does not have (the order screen's data
    /// handler catches it before an add and offers to synchronize the bills); the message names the phantom.
    /// </summary>
    public class PhantomSAPBomDoesntExistException : Exception
    {
        public PhantomSAPBomDoesntExistException(string message) : base(message)
        {
        }
    }

    /// <summary>The order's screen side (written from the order screen's data handler).</summary>
    public partial interface IUIManufacturingOrder
    {
        /// <summary>Writes the order, as read after a data event, to the form.</summary>
        void LoadToFormAferDataEvent(Form form);

        /// <summary>Opens or locks the order's revisions on the form by the order's status (with header: the order's own revision too).</summary>
        void EnableDisableRevisions(Form form, ManufacturingOrderStatus status, bool header = true);
    }

    public partial class ManufacturingOrder : IUIManufacturingOrder
    {
        // The component matrices of the order screen and their revision column.
        private static readonly string[] ComponentMatrices = { "Items", "CoProducts", "Scraps", "Phantoms" };
        private const string RevisionColumn = "col_10";

        /// <summary>Writes the order to the form, as the bill of materials' method of that name does.</summary>
        public void LoadToFormWithourRefreshingComboBoxes(Form form)
        {
            LoadToForm(form);
        }

        public void LoadToFormAferDataEvent(Form form)
        {
            LoadToFormAfterLoad(form);
        }

        /// <summary>An order whose phantoms' items have no bill of materials in the client (OITT) is not added: PhantomSAPBomDoesntExistException names them.</summary>
        public override bool LoadToFormBeforeAdd(Form form)
        {
            string missing = string.Join(", ", phantoms.Select(p => p.U_ItemCode).Where(p => !string.IsNullOrEmpty(p)).Distinct()
                .Where(p => string.IsNullOrEmpty(QueryManager.ExecuteSimpleQuery<string>(Token, "OITT", "Code", "Code", p))));
            if (missing.Length > 0)
            {
                throw new PhantomSAPBomDoesntExistException(missing);
            }
            return base.LoadToFormBeforeAdd(form);
        }

        // A judgement (no file tells the rule): revisions can be changed until the order is released (an order without a
        // status is not).
        public void EnableDisableRevisions(Form form, ManufacturingOrderStatus status, bool header = true)
        {
            bool editable = status != ManufacturingOrderStatus.Released && status != ManufacturingOrderStatus.Started
                && status != ManufacturingOrderStatus.Finished && status != ManufacturingOrderStatus.Closed;
            foreach (string matrixUid in ComponentMatrices)
            {
                var matrix = form.Items.Item(matrixUid).Specific as Matrix;
                matrix.Columns.Item(RevisionColumn).Editable = editable;
            }
            if (header)
            {
                form.Items.Item("Revision").Enabled = editable;
            }
        }

        /// <summary>
        /// The order's revision lists: the revisions of the order's item (item details lines), in their order; and the
        /// revision column of each line matrix, the revisions of its lines' items (each code once), as the bill's line
        /// revision list offers its item's (GetRevisions): the client's combo column holds one list for all its rows.
        /// </summary>
        public static void UIRefreshRevisionCombobox(Form form)
        {
            string itemCode = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR").GetValue("U_ItemCode", 0).Trim();
            var combo = form.Items.Item("Revision").Specific as ComboBox;
            while (combo.ValidValues.Count > 0)
            {
                combo.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            using (var rs = new CTRecordset(string.Empty))
            {
                rs.DoQuery("SELECT T1.\"U_Code\", T1.\"U_Description\" FROM \"@DORBEFEN_OIDT\" T0 " +
                    "INNER JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" WHERE T0.\"U_ItemCode\" = @p0 ORDER BY T1.\"LineId\"", itemCode);
                while (!rs.EoF)
                {
                    combo.ValidValues.Add(Convert.ToString(rs.Fields.Item("U_Code").Value), Convert.ToString(rs.Fields.Item("U_Description").Value));
                    rs.MoveNext();
                }
            }
            foreach (string matrixUid in ComponentMatrices)
            {
                Column column = ((Matrix)form.Items.Item(matrixUid).Specific).Columns.Item(RevisionColumn);
                DBDataSource lines = form.DataSources.DBDataSources.Item(column.DataBind.TableName);
                while (column.ValidValues.Count > 0)
                {
                    column.ValidValues.Remove(0, BoSearchKey.psk_Index);
                }
                var codes = new System.Collections.Generic.HashSet<string>();
                foreach (string lineItem in Enumerable.Range(0, lines.Size).Select(p => lines.GetValue("U_ItemCode", p).Trim()).Where(p => p.Length > 0).Distinct())
                {
                    foreach (var revision in ItemUtils.ItemDetails.GetListOfRevisonsForItem(string.Empty, lineItem).Where(p => codes.Add(p.Key)))
                    {
                        column.ValidValues.Add(revision.Key, revision.Value);
                    }
                }
            }
        }
    }

    public partial interface IManufacturingOrderItems
    {
        /// <summary>Replaces the current line, a phantom, by the components of its bill of materials.</summary>
        void ExplodePhantom();
    }

    public partial class ManufacturingOrderItems
    {
        /// <summary>
        /// The current line's phantom goes to the order's phantoms and the line is replaced, at its place, by the item
        /// lines of the phantom's bill of materials (the bill of the line's revision, else the item's default for MRP):
        /// each with the bill line's quantity times the line's quantity over the bill's, its warehouse (else the
        /// phantom line's), revision and issue type, and the phantom line's sequence.
        /// </summary>
        // A judgement: no file tells how a phantom explodes; the components take no formula (the order recalculates none).
        public void ExplodePhantom()
        {
            var order = (ManufacturingOrder)MasterBean;
            int position = CurrentPos;
            string itemCode = U_ItemCode, revision = U_Revision, description = U_Description, warehouse = U_WhsCode, issueType = U_IssueType;
            int sequence = U_Sequence;
            double quantity = U_Result;

            var bill = (IBillOfMaterial)UdoFactoryClass.CreateDocument(MasterBean.Token, ObjectTypes.BillOfMaterial);
            int found = string.IsNullOrEmpty(revision)
                ? ((UDOBean)bill).GetByKey(ItemUtils.GetDefaultBOMForMrp(MasterBean.Token, itemCode))
                : ((BillOfMaterial)bill).GetByItemCodeAndRevision(itemCode, revision);
            if (found != 0)
            {
                throw new Exception(string.Format("The phantom {0} ({1}) has no bill of materials: {2}", itemCode, revision, ((UDOBean)bill).ErrorDescription));
            }
            double factor = bill.U_Quantity == 0 ? quantity : quantity / bill.U_Quantity;

            var phantoms = order.Phantoms;
            phantoms.SetCurrentLine(phantoms.Count - 1);
            if (phantoms.IsRowFilled())
            {
                phantoms.Add();
            }
            phantoms.U_ItemCode = itemCode;
            phantoms.U_Revision = revision;
            phantoms.U_Description = description;
            phantoms.U_WhsCode = warehouse;
            phantoms.U_IssueType = issueType;
            phantoms.U_Sequence = sequence;
            phantoms.U_Result = quantity;

            DelRowAtPos(position);
            int at = position;
            foreach (IBillOfMaterialItems component in bill.Items)
            {
                if (string.IsNullOrEmpty(component.U_ItemCode))
                {
                    continue;
                }
                AddRowAtPos(at++);
                U_ItemCode = component.U_ItemCode;
                U_Revision = component.U_Revision;
                U_Description = component.U_Description;
                U_WhsCode = string.IsNullOrEmpty(component.U_WhsCode) ? warehouse : component.U_WhsCode;
                U_IssueType = component.U_IssueType;
                U_Sequence = sequence;
                U_Result = component.U_Quantity * factor;
            }
        }
    }
}

// What the order screen's right-click after-click half (004 ManufacturingOrderContextMenuEventHandler
// .6, .7, .10-.13, .27) reads of the order: the resource lines' planned times, dates and costs through the
// interface, the resource properties child (@DORBEFEN_MOR17, a child of the order's object in 001 and a
// data source of the order screen), the copy of an order, the operation binding screen's operations, and
// the order's UI engine IUIManufacturingOrder.
namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    using System.Collections.Generic;
    using System.Linq;
    using SAPbouiCOM;

    public partial interface IManufacturingOrderRoutingOperationResources
    {
        DateTime U_QueueStartDate { get; set; }
        DateTime U_QueueStartTime { get; set; }
        DateTime U_QueueEndDate { get; set; }
        DateTime U_QueueEndTime { get; set; }
        DateTime U_StockStartDate { get; set; }
        DateTime U_StockStartTime { get; set; }
        DateTime U_StockEndDate { get; set; }
        DateTime U_StockEndTime { get; set; }
        TimeSpan U_QueueTotal { get; }
        TimeSpan U_SetupTotal { get; }
        TimeSpan U_RunTotal { get; }
        TimeSpan U_StockTotal { get; }
        double U_QFixedCost { get; set; }
        double U_QVariableCost { get; set; }
        double U_SFixedCost { get; set; }
        double U_SVariableCost { get; set; }
        double U_RFixedCost { get; set; }
        double U_RVariableCost { get; set; }
        double U_LFixedCost { get; set; }
        double U_LVariableCost { get; set; }
        double ReceiptedQuantity { get; set; }
        TimeSpan CalculateResourceRunTime(double quantity);
    }

    public partial class ManufacturingOrderRoutingOperationResources
    {
        public double U_QFixedCost { get { return Get<double>(); } set { Set(value); } }
        public double U_QVariableCost { get { return Get<double>(); } set { Set(value); } }
        public double U_SFixedCost { get { return Get<double>(); } set { Set(value); } }
        public double U_SVariableCost { get { return Get<double>(); } set { Set(value); } }
        public double U_RFixedCost { get { return Get<double>(); } set { Set(value); } }
        public double U_RVariableCost { get { return Get<double>(); } set { Set(value); } }
        public double U_LFixedCost { get { return Get<double>(); } set { Set(value); } }
        public double U_LVariableCost { get { return Get<double>(); } set { Set(value); } }

        /// <summary>The line's run time for the quantity, by its run rate (as CalculateResurceEffort counts it).</summary>
        public TimeSpan CalculateResourceRunTime(double quantity)
        {
            return CalculateResurceEffort(quantity).RunTime;
        }
    }

    public partial interface IManufacturingOrder
    {
        /// <summary>Makes the order a new order's copy of itself (the screen's Copy entry loads it back as a duplicate).</summary>
        void Clone();
    }

    /// <summary>The order's UI engine: what the order screen's handlers do on the form through the order.</summary>
    public partial interface IUIManufacturingOrder : IManufacturingOrder, UIUDOBean
    {
    }

    public partial class ManufacturingOrder : IUIManufacturingOrder
    {
        /// <summary>
        /// A judgement (no file says what a copy keeps): the copy is a planned order with nothing made yet, so
        /// its status is not scheduled and the actual quantities of the header and of the item, co-product and
        /// scrap lines are cleared; its key and number go when it is loaded as a duplicate.
        /// </summary>
        public void Clone()
        {
            U_Status = ManufacturingOrderStatus.NotScheduled;
            U_ActualQty = 0;
            foreach (IManufacturingOrderComponent line in Items.Cast<IManufacturingOrderComponent>()
                .Concat(Coproducts.Cast<IManufacturingOrderComponent>()).Concat(Scraps.Cast<IManufacturingOrderComponent>()))
            {
                line.U_ActualQty = 0;
            }
        }


        /// <summary>The order's routing operations into the operation binding screen's grid table (OBOpDT).</summary>
        public void LoadOperationsToDataTable(Form form)
        {
            DataTable table = form.DataSources.DataTables.Item("OBOpDT");
            table.Rows.Clear();
            foreach (ManufacturingOrderRoutingOperations operation in RoutingOperations.Where(p => p.IsRowFilled()))
            {
                int row = table.Rows.Count;
                table.Rows.Add(1);
                table.SetValue("U_RtgOprCode", row, operation.U_RtgOprCode);
                table.SetValue("U_OprCode", row, operation.U_OprCode);
                table.SetValue("OperName", row, operation.OperationName);
            }
        }

        /// <summary>The order's routing operations as the operation binding screen's operation choice (OBPoprCbx: U_RtgOprCode, described by the operation's code).</summary>
        public void LoadOperationsToComboBox(Form form)
        {
            ComboBox combo = (ComboBox)form.Items.Item("OBPoprCbx").Specific;
            while (combo.ValidValues.Count > 0)
            {
                combo.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            foreach (ManufacturingOrderRoutingOperations operation in RoutingOperations.Where(p => p.IsRowFilled()))
            {
                combo.ValidValues.Add(operation.U_RtgOprCode.ToString(), operation.U_OprCode);
            }
        }
    }
}

// The product's API (CylaLia.ProcessForce.API), written from its callers in this repo: the order built
// from its bill of materials (the order screen's version pick, the split screen's per-order quantities,
// the MRP order creation), and the semi-product sub-order explosion of the scheduling board's add rows
// dialog and copy entries, the MRP scheduling board opener and the sales order's order creation.
namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
    using CylaLia.ProcessForce.API.Tools;

    public partial class ManufacturingOrder
    {
        private ConcurrentDictionary<string, IBillOfMaterial> referenceDictionary = new ConcurrentDictionary<string, IBillOfMaterial>();

        /// <summary>Each line filled from a bill: its quantity per piece of the order (line quantity / bill quantity).</summary>
        private readonly Dictionary<ChildBeans, double> quantityPerPiece = new Dictionary<ChildBeans, double>();

        /// <summary>
        /// The bills of materials by code that the order (and the orders of its semi-products, which share it)
        /// reads its bill from; a bill not in it is read from the database and kept in it.
        /// </summary>
        public ConcurrentDictionary<string, IBillOfMaterial> ReferenceDictionary
        {
            get { return referenceDictionary; }
            set { referenceDictionary = value ?? new ConcurrentDictionary<string, IBillOfMaterial>(); }
        }

        private IBillOfMaterial GetBillOfMaterials(string bomCode)
        {
            IBillOfMaterial bom;
            if (ReferenceDictionary.TryGetValue(bomCode, out bom))
            {
                return bom;
            }
            bom = (IBillOfMaterial)UdoFactoryClass.CreateDocument(Token, ObjectTypes.BillOfMaterials);
            if (bom.GetByKey(bomCode) != 0)
            {
                return null;
            }
            return ReferenceDictionary.GetOrAdd(bomCode, bom);
        }

        /// <summary>
        /// Fills the order from the bill of materials (U_BOMCode's setter): its item, revision and name, the bill's
        /// quantity, its default routing, its item, co-product, scrap and phantom lines (planned quantity: the bill
        /// line's quantity) and the operations, operation resources and their property lines of that routing, in
        /// place of the order's own. A code of no bill leaves the order as it is.
        /// </summary>
        private void FillFromBillOfMaterials(string bomCode)
        {
            if (string.IsNullOrEmpty(bomCode))
            {
                return;
            }
            IBillOfMaterial bom = GetBillOfMaterials(bomCode);
            if (bom == null)
            {
                return;
            }
            U_ItemCode = bom.U_ItemCode;
            U_Revision = bom.U_Revision;
            U_Description = QueryManager.ExecuteSimpleQuery<string>(Token, "OITM", "ItemName", "ItemCode", bom.U_ItemCode);
            if (string.IsNullOrEmpty(U_Warehouse))
            {
                U_Warehouse = bom.U_WhsCode;
            }
            string routing = bom.Routings.Where(p => p.IsRowFilled()).OrderByDescending(p => p.U_IsDefault == "Y").Select(p => p.U_RtgCode).FirstOrDefault();
            U_RtgCode = routing;
            quantityPerPiece.Clear();
            double bomQuantity = bom.U_Quantity;
            CopyLines((ChildBeans)bom.Items, items, bomQuantity, null);
            CopyLines((ChildBeans)bom.CoProducts, coproducts, bomQuantity, null);
            CopyLines((ChildBeans)bom.Scraps, scraps, bomQuantity, null);
            CopyLines((ChildBeans)bom.Phantoms, phantoms, bomQuantity, null);
            CopyLines((ChildBeans)bom.RoutingOperations, routingOperations, 0, routing);
            CopyLines((ChildBeans)bom.RoutingOperationProperties, routingOperationProperties, 0, routing);
            CopyLines((ChildBeans)bom.RoutingOperationResources, routingOperationResources, 0, routing);
            CopyLines((ChildBeans)bom.RoutingsOperationResourceProperties, routingOperationResourceProperties, 0, routing);
            U_Quantity = bomQuantity;
        }

        /// <summary>
        /// Puts the bill's lines (of the routing, when one is given) in place of the order's, each field of the
        /// order's line taking the bill line's field of the same name; a material line (bomQuantity given) is planned
        /// at the bill line's quantity.
        /// </summary>
        private void CopyLines(ChildBeans source, ChildBeans target, double bomQuantity, string routing)
        {
            while (target.Count > 0)
            {
                target.DelRowAtPos(target.Count - 1);
            }
            foreach (ChildBeans line in source.Childs)
            {
                if (!line.IsRowFilled() || (routing != null && (string)line.FieldDictionary["U_RtgCode"].Value != routing))
                {
                    continue;
                }
                target.AddCopyOf(line);
                if (bomQuantity > 0)
                {
                    double lineQuantity = Convert.ToDouble(line.FieldDictionary["U_Quantity"].Value ?? 0d);
                    target.FieldDictionary["U_Result"].Value = lineQuantity;
                    quantityPerPiece[target.Childs[target.CurrentPos]] = lineQuantity / bomQuantity;
                }
            }
        }

        /// <summary>
        /// The planned quantities of the material lines for the order's quantity: a line with a formula takes the number
        /// it gives (a formula is arithmetic over the order's header fields, as the yield formulas are; one that gives no
        /// number raises the formula error on its line);
        /// another line takes its quantity per piece times the order's quantity: one filled from the bill here its bill
        /// line's, one typed or read from the form its own quantity per the order's bill's quantity; other lines (an order
        /// without a bill) keep theirs.
        /// </summary>
        public override void RecalcFormulas()
        {
            IBillOfMaterial bom = string.IsNullOrEmpty(U_BOMCode) ? null : GetBillOfMaterials(U_BOMCode);
            foreach (var lines in MaterialLines)
            {
                for (int row = 0; row < lines.Value.Childs.Count; row++)
                {
                    ChildBeans line = lines.Value.Childs[row];
                    string formula = line.FieldDictionary["U_Formula"].Value as string;
                    double perPiece;
                    if (!string.IsNullOrWhiteSpace(formula))
                    {
                        line.FieldDictionary["U_Result"].Value = CalculateLineFormula(lines.Key, row, formula);
                    }
                    else if (quantityPerPiece.TryGetValue(line, out perPiece))
                    {
                        line.FieldDictionary["U_Result"].Value = perPiece * U_Quantity;
                    }
                    else if (bom != null && bom.U_Quantity != 0)
                    {
                        line.FieldDictionary["U_Result"].Value = Convert.ToDouble(line.FieldDictionary["U_Quantity"].Value ?? 0d) / bom.U_Quantity * U_Quantity;
                    }
                }
            }
        }

        /// <summary>The material lines by the matrix of the order's screen that shows them.</summary>
        private Dictionary<string, ChildBeans> MaterialLines
        {
            get { return new Dictionary<string, ChildBeans> { { "Items", items }, { "CoProducts", coproducts }, { "Scraps", scraps }, { "Phantoms", phantoms } }; }
        }

        /// <summary>The number a line's formula gives; a formula that gives none raises the formula error naming the line's matrix and row.</summary>
        private double CalculateLineFormula(string matrixUid, int row, string formula)
        {
            FormulaResult result = CalculateExpression(formula, "U_Result", null, "U_Result2", null, "U_Result3", null, "U_Result4").Item1;
            if (!result.IsNumberValue)
            {
                throw new UDOFormulaException(string.Format("The formula {0} of line {1} gives no number: {2}", formula, row + 1, result.TextValue), matrixUid, row);
            }
            return result.NumberValue;
        }

        /// <summary>An order whose material line has a formula that gives no number is not saved: the formula error names the line.</summary>
        protected override bool Validate()
        {
            foreach (var lines in MaterialLines)
            {
                for (int row = 0; row < lines.Value.Childs.Count; row++)
                {
                    string formula = lines.Value.Childs[row].FieldDictionary["U_Formula"].Value as string;
                    if (!string.IsNullOrWhiteSpace(formula))
                    {
                        CalculateLineFormula(lines.Key, row, formula);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// What the order works out when it is saved, by the rules of 001's upgrade actions that correct saved orders once
        /// (YieldInstalationAction, MOROperationsAndResourcesPlannedQyantity, UpdateResourceQuantiry_ReschedulingRlease):
        /// its total quantity, its quantity over its yield (all of it without a yield); a material line's planned quantity,
        /// its result; an operation's result, that of the material line bound to it in the time calculation (U_InTimeCalc)
        /// times the binding's ratio, else the total quantity (the quantity when the operation ignores the yield); a
        /// resource line's planned quantity, the operation's result shared by its machine and subcontract lines, all of it
        /// on a labour line, none on a line another names as its base line; its quantity, the bound line's result else the
        /// order's quantity over the operation's machine lines; and its time totals for that quantity (its effort; queue
        /// and stock by their rate units, as the bill's).
        /// </summary>
        // A judgement: the upgrade action leaves the quantity of an operation without machine lines; here it takes all.
        protected override void BeforeSave()
        {
            // A table without the order's quantity fields has nothing to work out.
            if (!FieldDictionary.ContainsKey("U_Yield")) return;
            foreach (ChildBeans lines in MaterialLines.Values.Concat(new ChildBeans[] { routingOperationResources }))
            {
                lines.NumberLines();
            }
            double yield = Number(FieldDictionary["U_Yield"].Value);
            U_TotalQty = yield == 0 ? U_Quantity : U_Quantity * 100 / yield;
            foreach (ChildBeans line in MaterialLines.Values.SelectMany(p => p.Childs).Where(p => p.FieldDictionary.ContainsKey("U_PlannedQty")))
            {
                line.FieldDictionary["U_PlannedQty"].Value = Number(line.FieldDictionary["U_Result"].Value);
            }
            var resources = routingOperationResources.Childs.Cast<ManufacturingOrderRoutingOperationResources>().Where(p => p.IsRowFilled()).ToList();
            foreach (ManufacturingOrderRoutingOperations operation in routingOperations.Childs.Where(p => p.IsRowFilled()))
            {
                var binding = routingOperationInputOutput.Childs.Cast<ManufacturingOrderRoutingOperationInputOutput>().FirstOrDefault(p =>
                    p.U_RtgOprCode == operation.U_RtgOprCode && p.U_OprCode == operation.U_OprCode && Text(p, "U_InTimeCalc") == "Y");
                string matrix;
                ChildBeans bound = binding != null && BoundMatrices.TryGetValue(Text(binding, "U_ItemType"), out matrix)
                    ? MaterialLines[matrix].Childs.FirstOrDefault(p => Number(p.FieldDictionary["U_LineNum"].Value) == binding.U_BaseLine) : null;
                double boundResult = bound == null ? 0 : Number(bound.FieldDictionary["U_Result"].Value);
                double result = bound != null ? boundResult * binding.U_Ratio : Text(operation, "U_IgnoreYield") == "Y" ? U_Quantity : U_TotalQty;
                operation.FieldDictionary["U_Result"].Value = result;
                var lines = resources.Where(p => p.U_RtgOprCode == operation.U_RtgOprCode && p.U_OprCode == operation.U_OprCode).ToList();
                int sharing = lines.Count(p => (Text(p, "U_RscType") == "M" || Text(p, "U_RscType") == "S") && p.U_BaseRscLine == 0);
                int machines = Math.Max(1, lines.Count(p => Text(p, "U_RscType") == "M"));
                foreach (ManufacturingOrderRoutingOperationResources line in lines)
                {
                    line.FieldDictionary["U_PlannedQty"].Value = resources.Any(p => p.U_BaseRscLine == line.U_LineNum) ? 0
                        : Text(line, "U_RscType") == "L" ? result : sharing == 0 ? 0 : result / sharing;
                    line.U_Qty = (bound != null ? boundResult : U_Quantity) / machines;
                    ResourceEffort effort = line.CalculateResurceEffort(line.U_Qty);
                    line.U_QueueTotal = TimeSpan.FromSeconds(BillOfMaterial.FixedSeconds(Text(line, "U_QueueRate"), line.U_QueueTime));
                    line.U_SetupTotal = effort.SetupTime;
                    line.U_RunTotal = effort.RunTime;
                    line.U_StockTotal = TimeSpan.FromSeconds(BillOfMaterial.FixedSeconds(Text(line, "U_StockRate"), line.U_StockTime));
                }
            }
        }

        // The material lines' matrices by the item type of an operation's binding (U_ItemType of DORBEFEN_MOR14).
        private static readonly Dictionary<string, string> BoundMatrices = new Dictionary<string, string> { { "IT", "Items" }, { "CP", "CoProducts" }, { "SC", "Scraps" }, { "PH", "Phantoms" } };

        private static string Text(ChildBeans line, string field)
        {
            return Convert.ToString(FieldValueConverter.ToDatabase(line.FieldDictionary[field].Value));
        }

        private static double Number(object value)
        {
            return value == null || value as string == string.Empty ? 0d : Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The unsaved orders for the order's semi-products (an item line whose item revision has a bill of
        /// materials), in order, each followed by its own (with lowerLevels). Each is made from the line's bill for
        /// the line's planned quantity times baseQuantity, in the line's warehouse (else the order's), with the
        /// order's series, priority, scheduling method and status, required when the order starts (else when it is
        /// required), this order as its parent and the next level; with splitByOrderQuantities the quantity is split
        /// into orders by the item's minimum and maximum order quantities (ItemUtils.Technology.GetSubChildQty). The
        /// orders share the order's reference dictionary. An item that is made in an order above is not made again.
        /// The order's planned line quantities are worked out for its quantity first when a field changed since.
        /// </summary>
        public List<IManufacturingOrder> GetMorListForSemiProductInternal(bool lowerLevels = true, bool splitByOrderQuantities = false, double baseQuantity = 1d)
        {
            if (RecalcRequired())
            {
                RecalcFormulasNew();
            }
            var result = new List<IManufacturingOrder>();
            foreach (ManufacturingOrderItems line in items.Childs.Where(p => p.IsRowFilled()).ToList())
            {
                string bomCode = ItemUtils.Technology.GetBomCode(Token, line.U_ItemCode, line.U_Revision);
                if (string.IsNullOrEmpty(bomCode) || IsMadeAbove(line.U_ItemCode))
                {
                    continue;
                }
                foreach (double quantity in ItemUtils.Technology.GetSubChildQty(Token, line.U_ItemCode, line.U_Result * baseQuantity, false, splitByOrderQuantities))
                {
                    var child = (ManufacturingOrder)UdoFactoryClass.CreateDocument(Token, ObjectTypes.ManufacturingOrder);
                    child.ReferenceDictionary = ReferenceDictionary;
                    child.Create = true;
                    child.U_Warehouse = string.IsNullOrEmpty(line.U_WhsCode) ? U_Warehouse : line.U_WhsCode;
                    child.U_BOMCode = bomCode;
                    child.U_Quantity = quantity;
                    child.RecalcFormulasNew();
                    child.Series = Series;
                    child.U_Priority = U_Priority;
                    child.U_SchedulingMtd = U_SchedulingMtd;
                    child.U_Status = U_Status;
                    bool started = U_PlannedStartDate != DateTime.MinValue;
                    child.U_RequiredDate = started ? U_PlannedStartDate : U_RequiredDate;
                    ((IManufacturingOrder)child).U_RequiredTime = started ? ((IManufacturingOrder)this).U_PlannedStartTime : ((IManufacturingOrder)this).U_RequiredTime;
                    child.U_ParentMorDocEntry = DocEntry;
                    child.Parents = new List<IManufacturingOrder> { this };
                    child.Level = Level + 1;
                    result.Add(child);
                    if (lowerLevels)
                    {
                        result.AddRange(child.GetMorListForSemiProductInternal(true, splitByOrderQuantities, baseQuantity));
                    }
                }
            }
            return result;
        }

        private bool IsMadeAbove(string itemCode)
        {
            return U_ItemCode == itemCode || (Parents ?? new List<IManufacturingOrder>()).OfType<ManufacturingOrder>().Any(p => p.IsMadeAbove(itemCode));
        }

        /// <summary>
        /// What the scheduling board shows beside the order's fields: its internal lead time (its item revision's,
        /// Query.SchedulingQueries.GetValueOfInternalLeadTime) and, when it has a required date, its delivery: the
        /// required date and time plus that lead time.
        /// </summary>
        public void CalculateScheduleResultAdditionalFields()
        {
            InternalLeadTime = Queries.Query.SchedulingQueries.GetValueOfInternalLeadTime(Token, string.Empty, string.Empty, U_ItemCode, U_Revision, U_Warehouse, U_RequiredDate, true, true);
            if (U_RequiredDate != DateTime.MinValue)
            {
                DateTime requiredTime = ((IManufacturingOrder)this).U_RequiredTime;
                DeliveryDateTime = U_RequiredDate.Date.AddHours(requiredTime.Hour).AddMinutes(requiredTime.Minute) + InternalLeadTime;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    // The distribution rules (one cost centre per dimension) of the order and of its lines, as the distribution rule selector reads them.
    public partial interface IManufacturingOrder
    {
        string U_OcrCode { get; set; } string U_OcrCode2 { get; set; } string U_OcrCode3 { get; set; } string U_OcrCode4 { get; set; } string U_OcrCode5 { get; set; }
    }

    public partial class ManufacturingOrder
    {
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
    }

    public partial interface IManufacturingOrderItems
    {
        string U_OcrCode { get; set; } string U_OcrCode2 { get; set; } string U_OcrCode3 { get; set; } string U_OcrCode4 { get; set; } string U_OcrCode5 { get; set; }
    }

    public partial class ManufacturingOrderItems
    {
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
    }

    public partial interface IManufacturingOrderCoproducts
    {
        string U_OcrCode { get; set; } string U_OcrCode2 { get; set; } string U_OcrCode3 { get; set; } string U_OcrCode4 { get; set; } string U_OcrCode5 { get; set; }
    }

    public partial class ManufacturingOrderCoproducts
    {
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
    }

    public partial interface IManufacturingOrderScraps
    {
        string U_OcrCode { get; set; } string U_OcrCode2 { get; set; } string U_OcrCode3 { get; set; } string U_OcrCode4 { get; set; } string U_OcrCode5 { get; set; }
    }

    public partial class ManufacturingOrderScraps
    {
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
    }

    public partial interface IManufacturingOrderRoutingOperationResources
    {
        string U_OcrCode { get; set; } string U_OcrCode2 { get; set; } string U_OcrCode3 { get; set; } string U_OcrCode4 { get; set; } string U_OcrCode5 { get; set; }
    }

    public partial class ManufacturingOrderRoutingOperationResources
    {
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
    }
}

// The product's API (CylaLia.ProcessForce.API), written from its callers in this repo: the sales order's
// right-click handler (004 SalesOrderContextMenuEventHandler.MenuEvents), which makes orders for the document's lines.
namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrder
    {
        string U_Project { get; set; }

        /// <summary>Set by a caller that has the order's times worked out anew when it is scheduled (nothing reads it yet).</summary>
        bool RecalculateManufacturingTimes { get; set; }

        void RecalcFormulas();
    }

    public partial class ManufacturingOrder
    {
        public string U_Project { get { return Get<string>(); } set { Set(value); } }

        public bool RecalculateManufacturingTimes { get; set; }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    /// <summary>A manufacturing order is what the materials shortage screen reads its item lines from.</summary>
    public partial interface IManufacturingOrder : IManufacturingOrderService
    {
    }

    public partial interface IManufacturingOrderItems
    {
        /// <summary>The quantity of the line booked as residual (U_ResidualQty of DORBEFEN_MOR3).</summary>
        double U_ResidualQty { get; set; }
    }

    public partial class ManufacturingOrderItems
    {
        public double U_ResidualQty { get { return Get<double>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrderRoutingOperations
    {
        /// <summary>The name of the operation (its code's name in the operations master data).</summary>
        string OperationName { get; }
    }

    public partial class ManufacturingOrderRoutingOperations
    {
        public string OperationName { get { return Tools.ItemUtils.Technology.GetOperationName(MasterBean.Token, U_OprCode); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    using CylaLia.ProcessForce.API.Tools;

    // Written from the order screen, whose header item (11) is picked in its list, and from the order's bill
    // (U_BOMCode), which fills the order.
    public partial class ManufacturingOrder
    {
        /// <summary>
        /// An item set on the order in place of another (the screen clears the code before it sets the one picked): the
        /// order takes the item's name and default revision and the item's bill of that revision, which fills its lines.
        /// The first item set on a new order (the API's callers, which give the rest themselves) and the item of the
        /// order's bill (set by the bill) take nothing.
        /// </summary>
        private void TakeItem(string oldCode, string itemCode)
        {
            if (oldCode == null || string.IsNullOrEmpty(itemCode) || itemCode == oldCode
                || (!string.IsNullOrEmpty(U_BOMCode) && itemCode == QueryManager.ExecuteSimpleQuery<string>(Token, "@DORBEFEN_OBOM", "U_ItemCode", "Code", U_BOMCode)))
                return;
            U_Description = QueryManager.ExecuteSimpleQuery<string>(Token, "OITM", "ItemName", "ItemCode", itemCode);
            U_Revision = ItemUtils.ItemDetails.GetDefaultRevision(Token, itemCode).Code;
            using (var rs = new CTRecordset(Token))
            {
                rs.DoQuery("SELECT \"Code\" FROM \"@DORBEFEN_OBOM\" WHERE \"U_ItemCode\" = @p0 AND \"U_Revision\" = @p1", itemCode, U_Revision ?? string.Empty);
                if (rs.RecordCount > 0)
                    U_BOMCode = Convert.ToString(rs.Fields.Item(0).Value);
            }
        }
    }

    public partial class ManufacturingOrderItems
    {
        /// <summary>
        /// The item of a saved order's line is not changed while a purchase order line is based on it (POR1's order,
        /// item type IT and line number, as the subcontracting report joins them).
        /// </summary>
        private void CheckPurchaseOrder(string itemCode)
        {
            int docEntry = ((ManufacturingOrder)MasterBean).DocEntry;
            if (docEntry == 0 || U_LineNum == 0 || itemCode == U_ItemCode)
            {
                return;
            }
            using (var rs = new CTRecordset(MasterBean.Token))
            {
                rs.DoQuery("SELECT T0.\"DocNum\" FROM \"OPOR\" T0 INNER JOIN \"POR1\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" " +
                    "WHERE T1.\"U_DocEntry\" = @p0 AND T1.\"U_ItemType\" = @p1 AND T1.\"U_LineNum\" = @p2", docEntry, "IT", U_LineNum);
                if (rs.RecordCount > 0)
                {
                    throw new PurchaseOrderRelatedItemException(string.Format("The item of line {0} cannot be changed: the purchase order {1} is based on it.", U_LineNum, rs.Fields.Item(0).Value));
                }
            }
        }
    }
}
