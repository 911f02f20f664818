using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting
{
    /// <summary>
    /// A costing of a resource has a cost line for each time of the resource, by cost type: queue (QT), setup (ST),
    /// run (RT) and stock (TT) time, as the roll-up and the costed orders read them; a costing of a resource gets them
    /// when it is shown or saved without them. Each line's overhead percentage costs, subtotals and total are worked
    /// out from its hour rate and overheads. The screen shows the resource's name beside its code (ORCTRscNm); its
    /// handlers read the costing with what was typed into the cost lines (their refresh after an edit writes it back).
    /// </summary>
    [UDOObject(ObjectTypes.ResourceCosting, ObjectTypes.RESOURCE_COSTING, ObjectTypes.ProcessForce_ResourceCosting, ObjectTypes.Resource_Costing, ObjectTypes.otProdTool_Resource_Costing)]
    public partial class ResourceCosting : UDOBean, IResourceCosting, UIUDOBean
    {
        private static readonly string[] CostTypes = { "QT", "ST", "RT", "TT" };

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

        void UIUDOBean.LoadFromForm(Form form)
        {
            LoadFromForm(form, true);
        }

        void UIUDOBean.LoadToForm(Form form)
        {
            CompleteCosts();
            LoadToForm(form);
            form.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.IsNullOrEmpty(U_RscCode) ? string.Empty
                : QueryManager.ExecuteSimpleQuery<string>(Token, "@DORBEFEN_ORSC", "U_RscName", "U_RscCode", U_RscCode) ?? string.Empty;
        }

        /// <summary>Before a save (from the screen) the costing is completed as it is shown.</summary>
        protected override bool Validate()
        {
            CompleteCosts();
            return true;
        }

        public override int Add()
        {
            CompleteCosts();
            return base.Add();
        }

        /// <summary>Adds the cost lines a costing of a resource lacks and works out each line's overhead costs and totals.</summary>
        private void CompleteCosts()
        {
            if (!string.IsNullOrEmpty(U_RscCode) && costs.Count == 0)
            {
                foreach (string costType in CostTypes)
                {
                    costs.Add();
                    costs.U_CostType = costType;
                }
            }
            foreach (IResourceCostingCosts line in costs)
            {
                line.U_FixOHPrctCost = line.U_HourRate * line.U_FixOHPrct / 100.0;
                line.U_VarOHPrctCost = line.U_HourRate * line.U_VarOHPrct / 100.0;
                line.U_FixOHSubTotal = line.U_FixOH + line.U_FixOHOther + line.U_FixOHPrctCost;
                line.U_VarOHSubTotal = line.U_VarOH + line.U_VarOHOther + line.U_VarOHPrctCost;
                line.U_Total = line.U_HourRate + line.U_FixOHSubTotal + line.U_VarOHSubTotal;
            }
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
        public double U_HourRate { get { return Get<double>(); } set { Set(value); } }
        public double U_FixOH { get { return Get<double>(); } set { Set(value); } }
        public double U_FixOHPrct { get { return Get<double>(); } set { Set(value); } }
        public double U_FixOHPrctCost { get { return Get<double>(); } set { Set(value); } }
        public double U_FixOHOther { get { return Get<double>(); } set { Set(value); } }
        public double U_FixOHSubTotal { get { return Get<double>(); } set { Set(value); } }
        public double U_VarOH { get { return Get<double>(); } set { Set(value); } }
        public double U_VarOHPrct { get { return Get<double>(); } set { Set(value); } }
        public double U_VarOHPrctCost { get { return Get<double>(); } set { Set(value); } }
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

namespace CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting
{
    public partial interface IResourceCosting
    {
        /// <summary>The key (Code) of the resource's master data record (@DORBEFEN_ORSC of U_RscCode).</summary>
        string DS_ResourceTableCode { get; }

        /// <summary>The key (Code) of the cost category's record (@DORBEFEN_OCCT of U_CostCategoryCode).</summary>
        string DS_CostCategoryTableCode { get; }
    }

    public partial class ResourceCosting
    {
        // The screen's record search joins the resource and the cost category the same way:
        // U_RscCode of the resource, U_CostCode of the cost category.
        public string DS_ResourceTableCode
        {
            get { return string.IsNullOrEmpty(U_RscCode) ? string.Empty : Tools.ItemUtils.Technology.GetResourceCode(Token, U_RscCode) ?? string.Empty; }
        }

        public string DS_CostCategoryTableCode
        {
            get { return string.IsNullOrEmpty(U_CostCategoryCode) ? string.Empty : QueryManager.ExecuteSimpleQuery<string>(Token, "@DORBEFEN_OCCT", "Code", "U_CostCode", U_CostCategoryCode) ?? string.Empty; }
        }
    }
}
