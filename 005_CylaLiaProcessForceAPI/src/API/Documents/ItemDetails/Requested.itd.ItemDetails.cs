using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.ItemDetails
{
    // The members the item details screen's data handler reads: the batch traceability, batch
    // creation and costing inheritance flags of the header (table DORBEFEN_OIDT), the planning and
    // inventory data of a revision (DORBEFEN_IDT1), the inventory lines per warehouse
    // (DORBEFEN_IDT13) and the check of the countries of origin.
    public partial interface IItemDetails
    {
        YesNoType U_Inherit { get; set; }
        YesNoType U_InheritSerial { get; set; }
        YesNoType U_InheritBatch { get; set; }
        YesNoType U_InheritQueue { get; set; }
        YesNoType U_InheritStatus { get; set; }
        YesNoType U_InheritFromItmGrp { get; set; }
        YesNoType U_BatchCreate { get; set; }
        YesNoType U_InhCstTpFromItmGrp { get; set; }
        IItemDetailsInventoryLines InventoryLines { get; }
    }

    public partial interface IItemDetailsRevisions
    {
        YesNoType U_ForcePrimaryDemand { get; set; }
        YesNoType U_UseItmPerPurchUnit { get; set; }
        string U_PlanningMethod { get; set; }
        string U_ProcurementMethod { get; set; }
        int U_OrderInterval { get; set; }
        double U_OrderMultiple { get; set; }
        int U_LeadTime { get; set; }
        int U_ToleranceDays { get; set; }
        string U_ILeadTime { get; set; }
        double U_MinOrderQty { get; set; }
        double U_MaxOrderQty { get; set; }
        int U_InternalLeadTimeTransfer { get; set; }
        int U_PlanerI { get; set; }
        int U_PlanerII { get; set; }
        YesNoType U_ManagInvByWhs { get; set; }
        double U_MinStock { get; set; }
        double U_MaxStock { get; set; }
        double U_ReqStock { get; set; }
    }

    /// <summary>The item's stock limits per revision and warehouse; as a collection, the current line.</summary>
    public interface IItemDetailsInventoryLines : IUDOChildBean, IEnumerable<IItemDetailsInventoryLines>
    {
        string U_WhsCode { get; set; }
        double U_MinStock { get; set; }
        double U_MaxStock { get; set; }
        double U_ReqStock { get; set; }
        /// <summary>The warehouse's name (OWHS).</summary>
        string DS_WhsName { get; }
    }

    public partial class ItemDetails
    {
        private ItemDetailsInventoryLines inventoryLines;

        public YesNoType U_Inherit { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_InheritSerial { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_InheritBatch { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_InheritQueue { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_InheritStatus { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_InheritFromItmGrp { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_BatchCreate { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_InhCstTpFromItmGrp { get { return Get<YesNoType>(); } set { Set(value); } }

        public IItemDetailsInventoryLines InventoryLines
        {
            get { return inventoryLines; }
        }
    }

    public partial class ItemDetailsRevisions
    {
        public YesNoType U_ForcePrimaryDemand { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_UseItmPerPurchUnit { get { return Get<YesNoType>(); } set { Set(value); } }
        public string U_PlanningMethod { get { return Get<string>(); } set { Set(value); } }
        public string U_ProcurementMethod { get { return Get<string>(); } set { Set(value); } }
        public int U_OrderInterval { get { return Get<int>(); } set { Set(value); } }
        public double U_OrderMultiple { get { return Get<double>(); } set { Set(value); } }
        public int U_LeadTime { get { return Get<int>(); } set { Set(value); } }
        public int U_ToleranceDays { get { return Get<int>(); } set { Set(value); } }
        public string U_ILeadTime { get { return Get<string>(); } set { Set(value); } }
        public double U_MinOrderQty { get { return Get<double>(); } set { Set(value); } }
        public double U_MaxOrderQty { get { return Get<double>(); } set { Set(value); } }
        public int U_InternalLeadTimeTransfer { get { return Get<int>(); } set { Set(value); } }
        public int U_PlanerI { get { return Get<int>(); } set { Set(value); } }
        public int U_PlanerII { get { return Get<int>(); } set { Set(value); } }
        public YesNoType U_ManagInvByWhs { get { return Get<YesNoType>(); } set { Set(value); } }
        public double U_MinStock { get { return Get<double>(); } set { Set(value); } }
        public double U_MaxStock { get { return Get<double>(); } set { Set(value); } }
        public double U_ReqStock { get { return Get<double>(); } set { Set(value); } }
    }

    public class ItemDetailsInventoryLines : ChildBeans<IItemDetailsInventoryLines>, IItemDetailsInventoryLines
    {
        public ItemDetailsInventoryLines(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IDT13"; }
        }

        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public double U_MinStock { get { return Get<double>(); } set { Set(value); } }
        public double U_MaxStock { get { return Get<double>(); } set { Set(value); } }
        public double U_ReqStock { get { return Get<double>(); } set { Set(value); } }

        public string DS_WhsName
        {
            get { return QueryManager.ExecuteSimpleQuery<string>(MasterBean.Token, "OWHS", "WhsName", "WhsCode", U_WhsCode); }
        }
    }

    public partial class ItemDetailsOrigins
    {
        /// <summary>Throws when a country of origin is given more than once.</summary>
        public void Validate()
        {
            var seen = new HashSet<string>();
            foreach (var origin in this.Where(p => ((ChildBeans)p).IsRowFilled()))
            {
                if (!seen.Add(origin.U_CountryCode))
                {
                    throw new System.Exception(string.Format("The country of origin {0} is given more than once.", origin.U_CountryCode));
                }
            }
        }
    }
}
