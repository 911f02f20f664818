/*
 * Fills a costed bill-of-materials form in the SAP Business One UI. On initialization it stores
 * the form's bill of materials, copies its header fields and total costs into user data sources,
 * fills the cost-category combo box and loads component rows into the grid. The grid table is
 * round-tripped through XML so the data manager can add rows for cost category "000" before the
 * table is reloaded. GetBillOfMaterials reads back the object that InitializeForm stored for a
 * form UID.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Factories;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.Queries;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials.Components;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials.Resource;
using CylaLia.ProcessForce.API.Documents.Costing;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials
{
    [LoadForm("DORBEFEN_CostedBOM", "UI\\Forms\\Custom\\CostedBillOfMaterials\\CostedBillOfMaterials.xml", new[]
        {
            "DORBEFEN_CostedBOMForm"
        }, RequiredLicenceType.ProcessForceCostAccounting, RequiredLicenceType.FullLicence)]
public partial class CostedBillOfMaterialsForm : AbstractFormInitializer
    {
        public CostedBillOfMaterialsForm(Application application)
            : base(application)
        {
        }
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops redraws while many items change; the finally block unfreezes and
                // shows the form even if loading throws.
                form.Freeze(true);

                // The key includes the form UID so each open form keeps its own object.
                // GetBillOfMaterials rebuilds the same key, so form "F_12" maps to
                // "billOfMaterialsUdoF_12".
                FormDataHolder.SetResource("DORBEFEN_CostedBOM", $"billOfMaterialsUdo{form.UniqueID}", billOfMaterialsUdo);
                // This flag is stored under the form's own UID rather than the
                // "DORBEFEN_CostedBOM" key, so it is scoped to this form instance and starts as
                // false.
                FormDataHolder.SetResource(form.UniqueID, "CostCategoryInitialized", false);
                var billofMaterialUdo = GetBillOfMaterials(form.UniqueID);

                SetBillOfMaterialsData(billofMaterialUdo, form);

                List<Tuple<string, string>> costCategories = CostingTools.GetCustomCostCategoriesWithNames(string.Empty);
                SetCostCategories(form, costCategories);

                Grid grid = form.Items.Item("data").Specific as Grid;
                SetLinkedButton(grid, "itemCode", "4");
                SetLinkedButton(grid, "whsCode", "64");

                DataTable dataTable = grid.DataTable;
                // Only the data is serialized and parsed, so component rows can be added to the
                // "Rows" element as plain XML.
                XElement bomXml = XDocument.Parse(dataTable.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly)).Root;
                // "000" is the same category that SelectDefaultCategory preselects, so the grid
                // and the combo box start out on the same category.
                CostedBillOfMaterialsDataManager.LoadBillOfMaterialsComponents(bomXml.Element("Rows"), billofMaterialUdo, "000");
                // The modified XML is reloaded with the same data-only option that was used to
                // serialize it.
                dataTable.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, bomXml.ToString());
            }
            finally
            {
                form.Freeze(false);
                form.Visible = true;
            }
        }

        // The object type code is assigned directly to the column's LinkedObjectType, which sets
        // the column's link target.
        private void SetLinkedButton(Grid grid, string columnName, string objectType)
        {
            (grid.Columns.Item(columnName) as EditTextColumn).LinkedObjectType = objectType;
        }

        private void SetBillOfMaterialsData(IBillOfMaterial sourceUdo, Form form)
        {
            form.DataSources.UserDataSources.Item("itm").ValueEx = sourceUdo.U_ItemCode;
            form.DataSources.UserDataSources.Item("itmName").ValueEx = sourceUdo.U_Description;
            form.DataSources.UserDataSources.Item("WHS").ValueEx = sourceUdo.U_WhsCode;
            form.DataSources.UserDataSources.Item("rev").ValueEx = sourceUdo.U_Revision;
            form.DataSources.UserDataSources.Item("revName").ValueEx = GetRevisionName(sourceUdo.U_ItemCode, sourceUdo.U_Revision);
            // Totals are computed for category "000", the same default category used for the grid
            // rows.
            ProductCostsDto totalCosts = CostedBillOfMaterialsDataManager.GetBillOfMaterialsTotalCosts(sourceUdo, "000");
            CostedBillOfMaterialsDataManager.SetBillOfMaterialsTotalCosts(form, totalCosts);
        }

        private string GetRevisionName(string itemCode, string revisionCode)
        {
            return CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetRevisionName("", itemCode, revisionCode);
        }

        private void SetCostCategories(Form form, List<Tuple<string, string>> costCategories)
        {
            ComboBox costCategoryComboBox = (form.Items.Item("costCat").Specific as ComboBox);
            foreach (var category in costCategories)
            {
                // Item1 becomes the stored value and Item2 the text shown in the combo box.
                costCategoryComboBox.ValidValues.Add(category.Item1, category.Item2);
            }
            SelectDefaultCategory(costCategoryComboBox);
        }

        private void SelectDefaultRouting(ComboBox rtgCodeComboBox)
        {
            rtgCodeComboBox.Select(0, BoSearchKey.psk_Index);
        }

        private void SelectDefaultCategory(ComboBox costCategoryComboBox)
        {
            costCategoryComboBox.Select("000", BoSearchKey.psk_ByValue);
        }

        public static IBillOfMaterial GetBillOfMaterials(string formUid)
        {
            IBillOfMaterial sourceUdo;
            // The `as` cast returns null when nothing is stored under the key or the stored object
            // is not an IBillOfMaterial.
            sourceUdo = FormDataHolder.GetResource("DORBEFEN_CostedBOM", $"billOfMaterialsUdo{formUid}") as IBillOfMaterial;
            return sourceUdo;
        }
    }
}
