/*
 * Initialises the costed bill of materials form. The BOM held in the field billOfMaterialsUdo is
 * stored in FormDataHolder under a key built from the form's UniqueID, then read back through
 * GetBillOfMaterials. That BOM fills the header fields, the total costs and the component grid.
 * The cost-category combo box is filled from CostingTools and set to category "000". All of this
 * runs with the form frozen, and the form is unfrozen and shown even if a step throws.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using CylaLia.Core.DI;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Accessors;
    using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
    using CylaLia.ProcessForce.API.Documents.BillOfMaterials.Components;
    using CylaLia.ProcessForce.API.Documents.BillOfMaterials.Operations;
    using CylaLia.ProcessForce.API.Documents.Costing;
    using CylaLia.ProcessForce.API.Tools;
    using SAPbouiCOM;

    /// <summary>
    /// Opens for form type DORBEFEN_CostedBOMForm; requires the costing licence as well as the base
    /// licence.
    /// </summary>
    [global::CylaLia.Core.UI.Attributes.LoadForm(
        @"UI\Forms\Custom\CostedBillOfMaterials\CostedBillOfMaterials.xml",
        new[] { "DORBEFEN_CostedBOMForm" },
        global::CylaLia.Core.UI.Attributes.RequiredLicenceType.CostingAdvanced,
        global::CylaLia.Core.UI.Attributes.RequiredLicenceType.ProcessForce)]
    public partial class CostedBillOfMaterialsForm : AbstractFormInitializer
    {
        public CostedBillOfMaterialsForm(Application application) : base(application)
        {
            // The constructor only stores this query template; its {0} placeholder takes an item
            // code.
            this.itemUnitOfMeasureQuery = @"SELECT ""InvntryUom"" FROM ""OITM"" WHERE ""ItemCode"" = N'{0}'";
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                // The key includes form.UniqueID, so each open form instance keeps its own BOM.
                // GetBillOfMaterials rebuilds the same key, so this call must come before it.
                FormDataHolder.SetResource(
                    FormConsts.UdoType,
                    FormConsts.SourceUdoResourceKey + form.UniqueID,
                    billOfMaterialsUdo);

                // Each new form starts with the cost-categories-initialized flag set to false
                // under its own UniqueID.
                FormDataHolder.SetResource(form.UniqueID,FormConsts.CostCategoriesInitializedResourceKey, false);

                var billOfMaterial = GetBillOfMaterials(form.UniqueID);

                SetBillOfMaterialsData(billOfMaterial, form);
                var costCategoriesCollection = CostingTools.GetCustomCostCategoriesWithNames(string.Empty);
                SetCostCategories(form, costCategoriesCollection);

                var gridControl = form.Items.Item("data").Specific as Grid;

                // The column must be an EditTextColumn. Otherwise the as cast in SetLinkedButton
                // yields null and setting LinkedObjectType throws NullReferenceException.
                SetLinkedButton(gridControl, "itemCode","4");
                
                SetLinkedButton(gridControl, "whsCode","64");
                
                var dataTable = gridControl.DataTable;

                // The grid's data table is serialized without its column definitions. Its root
                // element holds the Rows element that the data manager fills in the next step.
                var xmlDocNew = XDocument.Parse(dataTable.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly));
                var formData = xmlDocNew.Root;

                CostedBillOfMaterialsDataManager
                    .LoadBillOfMaterialsComponents(formData.Element("Rows"),billOfMaterial, FormConsts.OSPP001TabCodeKey);

                // Only this reload copies the changed XML tree back into the grid. Edits made to
                // formData by LoadBillOfMaterialsComponents do not appear until it runs.
                dataTable.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, formData.ToString());
            }
            finally
            {
                form.Freeze(false);
                // The form is made visible only after it is unfrozen, and this happens on failure
                // too.
                form.Visible = true;
            }
        }
        
        private static string GetRoutingName(string rtgCode)
        {
            return ItemUtils.Technology.GetRoutingName(string.Empty, rtgCode);
        }

        private static string GetItemName(string itemCode)
        {
            return CylaLia.Core.DI.Tools.ItemUtils.GetItemName(string.Empty, itemCode);
        }

        private  string GetItemUnitOfMeasure(string itemCode)
        {
            return CylaLia.Core.DI.Tools.ItemUtils.GetItemUnitOfMesure(string.Empty, itemCode);
        }

        private void SetLinkedButton(Grid grid, string columnName,string objectType)
        {
            var itmColumn = grid.Columns.Item(columnName) as EditTextColumn;
            itmColumn.LinkedObjectType = objectType;
        }

        // Copies the BOM's item, description, warehouse and revision into the form's user data
        // sources. It looks up the revision name from the item code and revision. Total costs are
        // computed for category "000" and written to the form by the data manager.
        private void SetBillOfMaterialsData(IBillOfMaterial sourceUdo, Form form)
        {
            form.DataSources.UserDataSources.Item("itm").ValueEx = sourceUdo.U_ItemCode;
            
            form.DataSources.UserDataSources.Item("itmName").ValueEx = sourceUdo.U_Description;
            form.DataSources.UserDataSources.Item("WHS").ValueEx = sourceUdo.U_WhsCode;
            
            form.DataSources.UserDataSources.Item("rev").ValueEx = sourceUdo.U_Revision;
            var revisionNameUserDataSource = form.DataSources.UserDataSources.Item("revName");
            var revisionName = GetRevisionName(sourceUdo.U_ItemCode, sourceUdo.U_Revision);
            revisionNameUserDataSource.ValueEx = revisionName;
            
            var totalCosts = CostedBillOfMaterialsDataManager
                    .GetBillOfMaterialsTotalCosts(sourceUdo, FormConsts.OSPP001TabCodeKey);
            CostedBillOfMaterialsDataManager.SetBillOfMaterialsTotalCosts(form, totalCosts);
        }

        private string GetRevisionName(string itemCode,string revisionCode )
        {
            return ItemUtils.ItemDetails.GetRevisionName(string.Empty,itemCode,revisionCode);
        }
        


        // Adds each tuple's first value as the combo value and its second as the description, then
        // selects category "000".
        private  void SetCostCategories(Form form, List<Tuple<string, string>> costCategories)
        {
            var costCategoryComboBox = form.Items.Item("costCat").Specific as ComboBox;
            foreach (var costCategory in costCategories)
                costCategoryComboBox.ValidValues.Add(costCategory.Item1, costCategory.Item2);
            SelectDefaultCategory(costCategoryComboBox);
        }

        private void SetRoutings(Form form, List<Tuple<string, string>> routingsCollection)
        {
            var rtgCodeComboBox = form.Items.Item("rtgCode").Specific as ComboBox;
            foreach (var costCategory in routingsCollection)
                rtgCodeComboBox.ValidValues.Add(costCategory.Item1, costCategory.Item2);
            SelectDefaultRouting(rtgCodeComboBox);
        }

        private  void SelectDefaultRouting(ComboBox rtgCodeComboBox)
        {
            // Selects the first valid value by position, whatever its code.
            rtgCodeComboBox.Select(0, BoSearchKey.psk_Index);
        }

        private  void SelectDefaultCategory(ComboBox costCategoryComboBox)
        {
            // Selects by value, so the combo box must already hold an entry with the value "000".
            costCategoryComboBox.Select(FormConsts.OSPP001TabCodeKey, BoSearchKey.psk_ByValue);
        }
        

        // Returns null when no resource is stored under the form's key, or when the stored object
        // is not an IBillOfMaterial.
        public static IBillOfMaterial GetBillOfMaterials(string formUid)
        {
            return FormDataHolder.GetResource(
                FormConsts.UdoType,
                FormConsts.SourceUdoResourceKey + formUid) as IBillOfMaterial;
        }

        // Resource keys and codes shared by the initialization steps. UdoType and
        // SourceUdoResourceKey must match between the store in InitializeForm and the lookup in
        // GetBillOfMaterials.
        internal class FormConsts
        {
            public const string UdoType = "DORBEFEN_CostedBOM";

            public const string SourceUdoResourceKey = "billOfMaterialsUdo";

            public const string OSPP001TabCodeKey = "000";

            public const string CostCategoriesInitializedResourceKey = "CostCategoryInitialized";
        }
    }
}
