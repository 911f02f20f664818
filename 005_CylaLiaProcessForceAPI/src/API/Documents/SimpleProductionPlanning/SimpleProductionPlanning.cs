using System;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.SimpleProductionPlanning
{
    // A judgement: 001's tables (SimpleProductionPlanningTable, SimpleProductionPlanningOperationsTable) give no
    // names; they are read from their archive tables (DORBEFEN_ASPP, DORBEFEN_ASPP1), as the bill of materials'
    // are, and the object's code is its screen's form type, as the bill of materials' is.
    [UDOObject(ObjectTypes.PF_SimpleProdPlan)]
    public class SimpleProductionPlanning : UDOBean, ISimpleProductionPlanning
    {
        private readonly SimpleProductionPlanningOperations operations;

        public SimpleProductionPlanning(string token) : base(token)
        {
            operations = RegisterChild(new SimpleProductionPlanningOperations(this), "Operations");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_SimpleProdPlan"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OSPP"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_SppRscCode { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_SppDate { get { return Get<DateTime>(); } set { Set(value); } }

        public ISimpleProductionPlanningOperations Operations
        {
            get { return operations; }
        }
    }

    public class SimpleProductionPlanningOperations : ChildBeans<ISimpleProductionPlanningOperations>, ISimpleProductionPlanningOperations
    {
        public SimpleProductionPlanningOperations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_SPP1"; }
        }

        public int U_MorDocEntry { get { return Get<int>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
    }
}
