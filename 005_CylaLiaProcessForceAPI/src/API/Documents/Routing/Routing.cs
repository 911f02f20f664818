using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Routing
{
    [UDOObject(ObjectTypes.Routing, ObjectTypes.DORBEFEN_Routing, ObjectTypes.OperationRouting, ObjectTypes.RoutingHeader, ObjectTypes.DORBEFEN_ORTG, ObjectTypes.diRouting, ObjectTypes.etRouting)]
    public partial class Routing : UDOBean, IRouting
    {
        private readonly RoutingOperations operations;
        private readonly RoutingOperationProperties operationProperties;
        private readonly RoutingOperationResources operationResources;
        private readonly RoutingOperationResourceProperties operationResourceProperties;
        private readonly RoutingRelations relations;

        public Routing(string token) : base(token)
        {
            operations = RegisterChild(new RoutingOperations(this), "Operations");
            operationProperties = RegisterChild(new RoutingOperationProperties(this), "OperationProperties");
            operationResources = RegisterChild(new RoutingOperationResources(this), "OperationResources");
            operationResourceProperties = RegisterChild(new RoutingOperationResourceProperties(this), "OperationResourceProperties");
            relations = RegisterChild(new RoutingRelations(this), "Relations");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_Routing"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ORTG"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Active { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        public IRoutingOperations Operations
        {
            get { return operations; }
        }

        public IRoutingOperationProperties OperationProperties
        {
            get { return operationProperties; }
        }

        public IRoutingOperationResources OperationResources
        {
            get { return operationResources; }
        }

        public IRoutingOperationResourceProperties OperationResourceProperties
        {
            get { return operationResourceProperties; }
        }

        public IRoutingRelations Relations
        {
            get { return relations; }
        }
    }

    public partial class RoutingOperations : ChildBeans<IRoutingOperations>, IRoutingOperations
    {
        public RoutingOperations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_RTG1"; }
        }

        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); TakeOperation(value); } }
        public int U_OprSequence { get { return Get<int>(); } set { Set(value); } }
        public int U_OprOverlayId { get { return Get<int>(); } set { Set(value); } }
        public string U_OprOverlayCode { get { return Get<string>(); } set { Set(value); } }
        public double U_OprOverlayQty { get { return Get<double>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_IgnoreYield { get { return Get<string>(); } set { Set(value); } }
        public string U_HasRelations { get { return Get<string>(); } set { Set(value); } }
        public string U_RelationType { get { return Get<string>(); } set { Set(value); } }
        public string U_TestProtocolNo { get { return Get<string>(); } set { Set(value); } }
        int IRoutingOperations.U_LineNum { get { return Get<int>("LineId"); } set { Set(value, "LineId"); } }
        string IRoutingOperations.DS_OprName { get { return Tools.ItemUtils.Technology.GetOperationName(MasterBean.Token, U_OprCode); } }

        /// <summary>The routing screen's operations matrix: its name column, which no column of the table binds, shows each line's operation name.</summary>
        protected internal override void ShowNames(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Matrix matrix;
            try { matrix = (SAPbouiCOM.Matrix)form.Items.Item("rtgOprMtx").Specific; }
            catch (Exception) { return; }
            for (int row = 1; row <= matrix.RowCount && row <= Count; row++)
                ((SAPbouiCOM.EditText)matrix.Columns.Item("oprNamCol").Cells.Item(row).Specific).Value = ((IRoutingOperations)Childs[row - 1]).DS_OprName ?? string.Empty;
        }

        /// <summary>
        /// A line given an operation (the screen's pick) is the routing's: it takes the routing's code and, when it has
        /// none yet, the routing's next operation number (the key its properties and resources name) and the sequence
        /// ten after the last one.
        /// </summary>
        private void TakeOperation(string operationCode)
        {
            var line = (RoutingOperations)CurrentChild;
            if (string.IsNullOrEmpty(operationCode) || line == null) return;
            var others = Childs.Cast<RoutingOperations>().Where(p => p != line).ToList();
            line.U_RtgCode = ((Routing)MasterBean).U_RtgCode;
            if (line.U_RtgOprCode == 0) line.U_RtgOprCode = others.Select(p => p.U_RtgOprCode).DefaultIfEmpty(0).Max() + 1;
            if (line.U_OprSequence == 0) line.U_OprSequence = others.Select(p => p.U_OprSequence).DefaultIfEmpty(0).Max() + 10;
        }
    }

    public class RoutingOperationProperties : ChildBeans<IRoutingOperationProperties>, IRoutingOperationProperties
    {
        public RoutingOperationProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_RTG2"; }
        }

        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
        public Enumerators.ConditionType U_PrpConType { get { return Get<Enumerators.ConditionType>(); } set { Set(value); } }
        public double U_PrpConValue { get { return Get<double>(); } set { Set(value); } }
        public double U_PrpConValueTo { get { return Get<double>(); } set { Set(value); } }
        public string U_UnitOfMeasure { get { return Get<string>(); } set { Set(value); } }
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        int IRoutingOperationProperties.U_LineID { get { return Get<int>("LineId"); } set { Set(value, "LineId"); } }
    }

    public class RoutingOperationResources : ChildBeans<IRoutingOperationResources>, IRoutingOperationResources
    {
        public RoutingOperationResources(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_RTG3"; }
        }

        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public int U_RtgOprRscCode { get { return Get<int>(); } set { Set(value); } }
        public string U_RscCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IsDefault { get { return Get<string>(); } set { Set(value); } }
        public double U_QueueTime { get { return Get<double>(); } set { Set(value); } }
        public double U_SetupTime { get { return Get<double>(); } set { Set(value); } }
        public double U_RunTime { get { return Get<double>(); } set { Set(value); } }
        public double U_StockTime { get { return Get<double>(); } set { Set(value); } }
        public string U_QueueRate { get { return Get<string>(); } set { Set(value); } }
        public string U_SetupRate { get { return Get<string>(); } set { Set(value); } }
        public string U_RunRate { get { return Get<string>(); } set { Set(value); } }
        public string U_StockRate { get { return Get<string>(); } set { Set(value); } }
        public string U_HasCycles { get { return Get<string>(); } set { Set(value); } }
        public double U_CycleCap { get { return Get<double>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_MachineCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RscType { get { return Get<string>(); } set { Set(value); } }
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
        public string U_Project { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
        int IRoutingOperationResources.U_LineNum { get { return Get<int>("LineId"); } set { Set(value, "LineId"); } }
    }

    public class RoutingOperationResourceProperties : ChildBeans<IRoutingOperationResourceProperties>, IRoutingOperationResourceProperties
    {
        public RoutingOperationResourceProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_RTG4"; }
        }

        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public int U_RtgOprRscCode { get { return Get<int>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
        public Enumerators.ConditionType U_PrpConType { get { return Get<Enumerators.ConditionType>(); } set { Set(value); } }
        public double U_PrpConValue { get { return Get<double>(); } set { Set(value); } }
        public double U_PrpConValueTo { get { return Get<double>(); } set { Set(value); } }
        public string U_UnitOfMeasure { get { return Get<string>(); } set { Set(value); } }
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        int IRoutingOperationResourceProperties.U_LineID { get { return Get<int>("LineId"); } set { Set(value, "LineId"); } }
    }

    public partial class RoutingRelations : ChildBeans<IRoutingRelations>, IRoutingRelations
    {
        public RoutingRelations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_RTG5"; }
        }

        public int U_BaseLine { get { return Get<int>(); } set { Set(value); } }
        public string U_POprLine { get { return Get<string>(); } set { Set(value); } }
    }
}
