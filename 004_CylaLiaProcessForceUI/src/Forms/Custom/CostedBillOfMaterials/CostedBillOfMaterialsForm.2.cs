/*
 * Builds the costed bill of materials form. It stores the form's bill of materials object in
 * FormDataHolder under a key built from the form's unique ID, then reads it back. That object
 * fills the header data sources and total costs and supplies the component rows for the "data"
 * grid. The cost category combo is filled and set to "000", the same category value the data
 * manager gets for totals and components.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials
{
    [LoadForm("UI\\Forms\\Custom\\CostedBillOfMaterials\\CostedBillOfMaterials.xml", new string[] { "DORBEFEN_CostedBOMForm" }, (RequiredLicenceType)1024, (RequiredLicenceType)1)]
    public class CostedBillOfMaterialsForm : AbstractFormInitializer
    {
        public CostedBillOfMaterialsForm(Application application) : base(application)
        {
            // Query whose {0} slot takes an item code and selects that item's InvntryUom column
            // from OITM.
            itemUnitOfMeasureQuery = "SELECT \"InvntryUom\" FROM \"OITM\" WHERE \"ItemCode\" = N'{0}'";
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing holds back redraws while items change; the finally block unfreezes and
                // shows the form even if a step throws.
                form.Freeze(true);

                // The key includes the form's UniqueID so each open form keeps its own object;
                // GetBillOfMaterials must build the same key to find it.
                FormDataHolder.SetResource("DORBEFEN_CostedBOM", $"billOfMaterialsUdo{form.UniqueID}", billOfMaterialsUdo);
                // Stores this flag as false under the form's own ID at each initialization.
                FormDataHolder.SetResource(form.UniqueID, "CostCategoryInitialized", false);

                var biillOfMaterialsUdo = GetBillOfMaterials(form.UniqueID);
                SetBillOfMaterialsData(biillOfMaterialsUdo, form);

                var costCategoriesCollection = CostingTools.GetCustomCostCategoriesWithNames(string.Empty);
                SetCostCategories(form, costCategoriesCollection);


                var grid = form.Items.Item("data").Specific as Grid;
                // Sets the linked object type on each column, "4" for item codes and "64" for
                // warehouse codes.
                SetLinkedButton(grid, "itemCode", "4");
                SetLinkedButton(grid, "whsCode", "64");

                var dataTable = grid.DataTable;
                // Only the data rows are serialized, then parsed so the data manager can work on
                // the Rows element as XML.
                XElement dataTableXml = XDocument.Parse(dataTable.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly)).Root;
                CostedBillOfMaterialsDataManager.LoadBillOfMaterialsComponents(dataTableXml.Element("Rows"), biillOfMaterialsUdo, "000");
                // The edited XML must be loaded back, since changes to the parsed copy do not
                // reach the grid by themselves.
                dataTable.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, dataTableXml.ToString());

            }
            finally
            {
                form.Freeze(false);
                form.Visible = true;
            }
        }

        static string GetRoutingName(string rtgCode)
        {
            return Technology.GetRoutingName("", rtgCode);
        }

        static string GetItemName(string itemCode)
        {
            return Core.DI.Tools.ItemUtils.GetItemName("", itemCode);
        }

        string GetItemUnitOfMeasure(string itemCode)
        {
            return Core.DI.Tools.ItemUtils.GetItemUnitOfMesure("", itemCode);
        }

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
            // Totals are computed for category "000", the same value SelectDefaultCategory picks
            // in the combo.
            var billOfMaterialsTotalCosts = CostedBillOfMaterialsDataManager.GetBillOfMaterialsTotalCosts(sourceUdo, "000");

            CostedBillOfMaterialsDataManager.SetBillOfMaterialsTotalCosts(form, billOfMaterialsTotalCosts);
        }

        string GetRevisionName(string itemCode, string revisionCode)
        {
            return ItemDetails.GetRevisionName("", itemCode, revisionCode);
        }

        void SetCostCategories(Form form, List<Tuple<string, string>> costCategories)
        {
            var costCategoryComboBox = form.Items.Item("costCat").Specific as ComboBox;
            foreach (var pair in costCategories)
            {
                costCategoryComboBox.ValidValues.Add(pair.Item1, pair.Item2);
            }

            // Selection comes after all values are added, because selecting "000" by value needs
            // it among ValidValues.
            SelectDefaultCategory(costCategoryComboBox);
        }

        void SetRoutings(Form form, List<Tuple<string, string>> routingsCollection)
        {
            var rtgCodeComboBox = form.Items.Item("rtgCode").Specific as ComboBox;
            foreach (var pair in routingsCollection)
            {
                rtgCodeComboBox.ValidValues.Add(pair.Item1, pair.Item2);
            }

            SelectDefaultRouting(rtgCodeComboBox);
        }

        void SelectDefaultRouting(ComboBox rtgCodeComboBox)
        {
            // Picks the first entry by position, unlike the category combo, which selects by
            // value.
            rtgCodeComboBox.Select(0, BoSearchKey.psk_Index);
        }

        void SelectDefaultCategory(ComboBox costCategoryComboBox)
        {
            costCategoryComboBox.Select("000", BoSearchKey.psk_ByValue);
        }

        public static IBillOfMaterial GetBillOfMaterials(string formUid)
        {
            // The "as" cast yields null when nothing of type IBillOfMaterial is stored under this
            // key.
            return FormDataHolder.GetResource("DORBEFEN_CostedBOM", $"billOfMaterialsUdo{formUid}") as IBillOfMaterial;
        }
    }
}
