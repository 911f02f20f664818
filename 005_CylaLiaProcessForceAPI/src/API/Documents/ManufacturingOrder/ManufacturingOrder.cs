using System;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;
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
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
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
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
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
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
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
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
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
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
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
