using System.Linq;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.UI.Tools.DataTables;
using DataTable = CylaLia.ProcessForce.API.UI.Tools.DataTables.DataTable;
using SAPbouiCOM;
using ItemUtils = CylaLia.Core.DI.Tools.ItemUtils;

namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    public partial interface IUIBillOfMaterial
    {
        /// <summary>
        /// Fills the technology screen's tables of components that may still be bound to the routing
        /// operation (routing code, routing operation code): inputs (items, phantoms) in OBInptDT,
        /// outputs (co-products, scraps) in OBOutDT; the components already bound to it are left out.
        /// </summary>
        void LoadInOutItems(Form form, string rtgCode, int rtgOprCode);
    }

    public partial interface IBillOfMaterialItems
    {
        string DS_ItemName { get; }
        // Read by the technology screen's operation overlay list; no table of 001 declares the
        // field, so it reads empty.
        System.DateTime U_RevDate { get; set; }
    }

    public partial interface IBillOfMaterialCoProducts
    {
        string DS_ItemName { get; }
    }

    public partial interface IBillOfMaterialScraps
    {
        string DS_ItemName { get; }
    }

    public partial interface IBillOfMaterialPhantoms
    {
        string DS_ItemName { get; }
    }

    public partial interface IBillOfMaterialRoutingOperations
    {
        int U_OprOverlayId { get; set; }
        double U_OprOverlayQty { get; set; }
        YesNoType U_HasRelations { get; set; }
        OperationRelationType U_RelationType { get; set; }
        string U_PhantomBOMCode { get; set; }
    }

    // The bill's routing operation is the operation the relations screen edits (its context menu hands it over).
    public partial interface IBillOfMaterialRoutingOperations : CylaLia.ProcessForce.API.Common.RoutingOperationRelations.IBaseOperationRelation
    {
    }

    public partial interface IBillOfMaterialRoutingOperationInputOutput
    {
        YesNoType U_InTimeCalc { get; set; }
        // Read by the technology screen's operation overlay list (phantom lines); no table of 001
        // declares the field, so it reads empty.
        string U_LineType { get; set; }
    }

    public partial interface IBillOfMaterialRoutingOperationResourceProperties
    {
        string U_OprCode { get; set; }
        int U_RtOpRscCode { get; set; }
        string U_WordCode { get; set; }
    }

    public partial interface IBillOfMaterialRoutingOperationProperties
    {
        string U_WordCode { get; set; }
    }

    public partial interface IBillOfMaterialRoutingOperationInputOutputProperties
    {
        string U_WordCode { get; set; }
    }

    public partial class BillOfMaterial
    {
        /// <summary>Set by the technology screen while an update writes the object back to it.</summary>
        public bool WithoutComBoBox { get; set; }

        public void LoadInOutItems(Form form, string rtgCode, int rtgOprCode)
        {
            var bound = RoutingsOperationInputOutput
                .Where(p => p.IsRowFilled() && p.U_BaseLine != 0 && p.U_RtgCode == rtgCode && p.U_RtgOprCode == rtgOprCode)
                .Select(p => p.U_ItemType + ":" + p.U_BaseLine).ToList();

            var inputs = Items.Where(p => !string.IsNullOrEmpty(p.U_ItemCode) && !bound.Contains(ManufacturingComponentType.Item + ":" + p.U_LineNum))
                .Select(p => new DataTableRow("IT", p.U_ItemCode, p.DS_ItemName, p.U_Sequence, p.U_LineNum))
                .Concat(Phantoms.Where(p => !string.IsNullOrEmpty(p.U_ItemCode) && !bound.Contains(ManufacturingComponentType.Phantom + ":" + p.U_LineNum))
                .Select(p => new DataTableRow("PH", p.U_ItemCode, p.DS_ItemName, p.U_Sequence, p.U_LineNum)));
            var outputs = CoProducts.Where(p => !string.IsNullOrEmpty(p.U_ItemCode) && !bound.Contains(ManufacturingComponentType.CoProduct + ":" + p.U_LineNum))
                .Select(p => new DataTableRow("CP", p.U_ItemCode, p.DS_ItemName, p.U_Sequence, p.U_LineNum))
                .Concat(Scraps.Where(p => !string.IsNullOrEmpty(p.U_ItemCode) && !bound.Contains(ManufacturingComponentType.Scrap + ":" + p.U_LineNum))
                .Select(p => new DataTableRow("SC", p.U_ItemCode, p.DS_ItemName, p.U_Sequence, p.U_LineNum)));

            form.DataSources.DataTables.Item("OBInptDT").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, new DataTable { Rows = inputs.ToArray() }.Toxml());
            form.DataSources.DataTables.Item("OBOutDT").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, new DataTable { Rows = outputs.ToArray() }.Toxml());
        }
    }

    public partial class BillOfMaterialItems
    {
        public string DS_ItemName { get { return ItemUtils.GetItemName(MasterBean.Token, U_ItemCode); } }
        public System.DateTime U_RevDate { get { return Get<System.DateTime>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialCoProducts
    {
        public string DS_ItemName { get { return ItemUtils.GetItemName(MasterBean.Token, U_ItemCode); } }
    }

    public partial class BillOfMaterialScraps
    {
        public string DS_ItemName { get { return ItemUtils.GetItemName(MasterBean.Token, U_ItemCode); } }
    }

    public partial class BillOfMaterialPhantoms
    {
        public string DS_ItemName { get { return ItemUtils.GetItemName(MasterBean.Token, U_ItemCode); } }
    }

    public partial class BillOfMaterialRoutingOperations
    {
        public double U_OprOverlayQty { get { return Get<double>(); } set { Set(value); } }
        public string U_PhantomBOMCode { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutingOperationInputOutput
    {
        public YesNoType U_InTimeCalc { get { return Get<YesNoType>(); } set { Set(value); } }
        public string U_LineType { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutingOperationResourceProperties
    {
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtOpRscCode { get { return Get<int>(); } set { Set(value); } }
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutingOperationProperties
    {
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutingOperationInputOutputProperties
    {
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutings
    {
        /// <summary>The name of the routing the technology screen's routing list picked (shown beside its code; not stored).</summary>
        public string RtgName { get; set; }
    }
}
