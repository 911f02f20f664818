using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting
{
    [UDOObject(ObjectTypes.ResourceCosting, ObjectTypes.RESOURCE_COSTING, ObjectTypes.ProcessForce_ResourceCosting, ObjectTypes.Resource_Costing, ObjectTypes.otProdTool_Resource_Costing)]
    public partial class ResourceCosting : UDOBean, IResourceCosting
    {
        private readonly ResourceCostingCosts costs;
        private readonly ResourceCostingOverheadCosts overheadCosts;

        public ResourceCosting(string token) : base(token)
        {
            costs = RegisterChild(new ResourceCostingCosts(this), "Costs");
            overheadCosts = RegisterChild(new ResourceCostingOverheadCosts(this), "OverheadCosts");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_RscCost"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ORCT"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_RscCode { get { return Get<string>(); } set { Set(value); } }
        public string U_CostCategoryCode { get { return Get<string>(); } set { Set(value); } }

        public IResourceCostingCosts Costs
        {
            get { return costs; }
        }

        public IResourceCostingOverheadCosts OverheadCosts
        {
            get { return overheadCosts; }
        }
    }

    public class ResourceCostingCosts : ChildBeans<IResourceCostingCosts>, IResourceCostingCosts
    {
        public ResourceCostingCosts(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_RCT1"; }
        }

        public string U_CostType { get { return Get<string>(); } set { Set(value); } }
        public double U_FixOH { get { return Get<double>(); } set { Set(value); } }
        public double U_FixOHPrct { get { return Get<double>(); } set { Set(value); } }
        public double U_FixOHOther { get { return Get<double>(); } set { Set(value); } }
        public double U_FixOHSubTotal { get { return Get<double>(); } set { Set(value); } }
        public double U_VarOH { get { return Get<double>(); } set { Set(value); } }
        public double U_VarOHPrct { get { return Get<double>(); } set { Set(value); } }
        public double U_VarOHOther { get { return Get<double>(); } set { Set(value); } }
        public double U_VarOHSubTotal { get { return Get<double>(); } set { Set(value); } }
        public double U_Total { get { return Get<double>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }

    public class ResourceCostingOverheadCosts : ChildBeans<IResourceCostingOverheadCosts>, IResourceCostingOverheadCosts
    {
        public ResourceCostingOverheadCosts(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_RCT2"; }
        }

        public CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting.ResourceTimeType U_ResourceTimeType { get { return Get<CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting.ResourceTimeType>(); } set { Set(value); } }
        public string U_OverheadTypeCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OverheadTypeName { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting.OverheadType U_OverheadType { get { return Get<CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting.OverheadType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting.OverheadSubtype U_OverheadSubtype { get { return Get<CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting.OverheadSubtype>(); } set { Set(value); } }
        public double U_Value { get { return Get<double>(); } set { Set(value); } }
    }
}
