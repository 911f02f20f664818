using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Operation
{
    [UDOObject(ObjectTypes.Operation, ObjectTypes.otOperation, ObjectTypes.oOperation, ObjectTypes.DORBEFEN_OOPR, ObjectTypes.DORBEFEN_Operation)]
    public class Operation : UDOBean, IOperation, IUIOperation
    {
        private readonly OperationProperties operationProperties;
        private readonly OperationResources operationResources;
        private readonly OperationResourceProperties operationResourceProperties;

        public Operation(string token) : base(token)
        {
            operationProperties = RegisterChild(new OperationProperties(this), "OperationProperties");
            operationResources = RegisterChild(new OperationResources(this), "OperationResources");
            operationResourceProperties = RegisterChild(new OperationResourceProperties(this), "OperationResourceProperties");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_Operation"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OOPR"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OprName { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_IgnoreYield { get { return Get<string>(); } set { Set(value); } }
        public string U_TestProtocolNo { get { return Get<string>(); } set { Set(value); } }

        public IOperationProperties OperationProperties
        {
            get { return operationProperties; }
        }

        public IOperationResources OperationResources
        {
            get { return operationResources; }
        }

        public IOperationResourceProperties OperationResourceProperties
        {
            get { return operationResourceProperties; }
        }

        // The object's load writes only its data sources; a combo box bound to a user data source keeps its selection.
        public void LoadToFormWithoutComboBoxes(SAPbouiCOM.Form form)
        {
            LoadToForm(form);
        }
    }

    public class OperationProperties : ChildBeans<IOperationProperties>, IOperationProperties
    {
        public OperationProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_OPR1"; }
        }

        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
        public API.Enumerators.ConditionType U_PrpConType { get { return Get<API.Enumerators.ConditionType>(); } set { Set(value); } }
        public double U_PrpConValue { get { return Get<double>(); } set { Set(value); } }
        public double U_PrpConValueTo { get { return Get<double>(); } set { Set(value); } }
        public string U_UnitOfMeasure { get { return Get<string>(); } set { Set(value); } }
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }

    public class OperationResources : ChildBeans<IOperationResources>, IOperationResources
    {
        public OperationResources(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_OPR2"; }
        }

        /// <summary>A resource line saved takes the next resource number of its operation (U_OprRscCode, unique with the operation's code).</summary>
        protected internal override void NumberLines()
        {
            base.NumberLines();
            NumberLines("U_OprRscCode");
        }

        public int U_OprRscCode { get { return Get<int>(); } set { Set(value); } }
        public string U_RscCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IsDefault { get { return Get<string>(); } set { Set(value); } }
        public double U_QueueTime { get { return Get<double>(); } set { Set(value); } }
        public double U_SetupTime { get { return Get<double>(); } set { Set(value); } }
        public double U_RunTime { get { return Get<double>(); } set { Set(value); } }
        public double U_StockTime { get { return Get<double>(); } set { Set(value); } }
        public string U_QueueRate { get { return Get<string>(); } set { Set(value); } }
        public string U_SetupRate { get { return Get<string>(); } set { Set(value); } }
        public string U_RunRate { get { return Get<string>(); } set { Set(value); } }
        public string U_StockRate { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public API.Enumerators.YesNoType U_HasCycles { get { return Get<API.Enumerators.YesNoType>(); } set { Set(value); } }
        public double U_CycleCap { get { return Get<double>(); } set { Set(value); } }
        public string U_RscType { get { return Get<string>(); } set { Set(value); } }
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
        public string U_MachineCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Project { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
    }

    public class OperationResourceProperties : ChildBeans<IOperationResourceProperties>, IOperationResourceProperties
    {
        public OperationResourceProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_OPR3"; }
        }

        public int U_OprRscCode { get { return Get<int>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_PrpConType { get { return Get<string>(); } set { Set(value); } }
        public double U_PrpConValue { get { return Get<double>(); } set { Set(value); } }
        public double U_PrpConValueTo { get { return Get<double>(); } set { Set(value); } }
        public string U_UnitOfMeasure { get { return Get<string>(); } set { Set(value); } }
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
