/*
 * Sets up the cost roll-over form in a fixed order. It fills the item group combo box, then the
 * warehouse data table and its matrix, then the from and to cost category combo boxes, and last it
 * seeds two user data sources. The warehouse table must be filled before the matrix is bound and
 * loaded, because loading copies whatever rows the table holds at that moment. Warehouse rows are
 * added only when item cost warehouse management is on; otherwise the matrix is disabled and stays
 * empty. Each helper rewraps its failure with a message naming the control, and InitializeForm
 * reports it on the status bar.
 */
using System;
using System.Collections.Generic;

using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

using CylaLia.ProcessForce.API.Queries.CostingQueries;
using CylaLia.ProcessForce.API.Queries.ItemizationQueries;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting;

using CylaLia.Core.Translations;

using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;

using CylaLia.ProcessForce.UI.Forms.Static;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostRollOver
{
    /// <summary>
    /// Registers this initializer for form type DORBEFEN_CROV, only with the cost accounting licence.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Costing/CostRollOver/DORBEFEN_CostRollOverForm.xml", new string[] { "DORBEFEN_CROV" }, RequiredLicenceType.CostAccounting)]
    internal class CostRollOverForm : AbstractFormInitializer
    {
        public CostRollOverForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing stops the screen from redrawing after every combo box and matrix
                // change; the finally block undoes it.
                form.Freeze(true);
                
                InitializeItemGroupsComboBox(form);

                InitializeWarehousesDataTable(form);

                InitializeWarehousesMatrix(form);

                InitializeCostCategoryComboBoxes(form);

                // PrpDesc starts with the translated ignore text of the item properties selector,
                // and RollRscCst starts as Y.
                form.DataSources.UserDataSources.Item("PrpDesc").ValueEx = Translation.GetTranslatedMessage("DORBEFEN_ItemPropertiesSelector_Ignore");
                form.DataSources.UserDataSources.Item("RollRscCst").ValueEx = "Y";
            }
            catch (Exception exception)
            {
                // Any helper failure lands here, so later helpers are skipped, but the form is
                // still shown by the finally block.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Visible = true;

                form.Freeze(false);
            }
        }

        // Returns at once for a form whose TypeEx differs from this initializer's; the COM objects
        // taken before the try are released in the finally block whether filling succeeds or
        // fails.
        private void InitializeItemGroupsComboBox(SAPbouiCOM.Form form)
        {
            if (form.TypeEx != FormTypeEx)
                return;

            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("ItmGrpCmb");
            SAPbouiCOM.ComboBox comboBox = item.Specific as SAPbouiCOM.ComboBox;
            SAPbouiCOM.ValidValues validValues = comboBox.ValidValues;

            try
            {
                List<CodeDescriptionContainer> itemGroups = ItemUtils.GetItemGroups("");
                foreach (CodeDescriptionContainer itemGroup in itemGroups)
                {
                    // One entry per item group, with the code as value and the description as
                    // display text.
                    comboBox.ValidValues.Add(itemGroup.Code, itemGroup.Description);
                }

                // The initial selection is looked up by value, so the box starts on the entry
                // whose value is -1, not on the first group.
                comboBox.Select("-1", SAPbouiCOM.BoSearchKey.psk_ByValue);

                // Description-only display shows group names rather than codes in the box.
                comboBox.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
            }
            catch (Exception exception)
            {
                // The original exception is kept as the inner exception, so its details survive
                // the rewrap.
                throw new Exception("Item groups related SAPbouiCOM.ComboBox object initialization failed.", exception);
            }
            finally
            {
                // Release runs in the reverse order of acquisition, from the innermost object out
                // to the Items collection.
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(comboBox);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        private void InitializeWarehousesDataTable(SAPbouiCOM.Form form)
        {
            if (form.TypeEx != FormTypeEx)
                return;

            // With warehouse management off the table is left empty, and
            // InitializeWarehousesMatrix repeats this check to disable the matrix.
            if (!ItemCostingTools.GetItemCostWarehouseManagementState())
                return;

            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
            SAPbouiCOM.DataTable dataTable = dataTables.Item("Warehouses");
            SAPbouiCOM.DataRows dataRows = dataTable.Rows;

            try
            {
                List<CodeDescriptionContainer> warehouses = ItemUtils.GetNonDropShipWarehouses("");
                foreach (CodeDescriptionContainer warehouse in warehouses)
                {
                    // After Add, Count is the new row's 1-based number: for the third warehouse
                    // Count is 3, so values go to index 2 and RowNo shows 3; every warehouse
                    // starts with Choose set to Y.
                    dataRows.Add();
                    int rowIndex = dataRows.Count;

                    dataTable.SetValue("RowNo", rowIndex - 1, rowIndex);
                    dataTable.SetValue("Choose", rowIndex - 1, "Y");
                    dataTable.SetValue("Code", rowIndex - 1, warehouse.Code);
                    dataTable.SetValue("Name", rowIndex - 1, warehouse.Description);
                }
            }
            catch (Exception exception)
            {
                throw new Exception("Warehouses related SAPbouiCOM.DataTable object initialization failed.", exception);
            }
            finally
            {
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
            }
        }

        // Binds the four matrix columns to the same-named Warehouses columns and loads them, so it
        // must run after the table is filled.
        private void InitializeWarehousesMatrix(SAPbouiCOM.Form form)
        {
            if (form.TypeEx != FormTypeEx)
                return;

            if (!ItemCostingTools.GetItemCostWarehouseManagementState())
            {
                // The matrix is disabled rather than hidden, so it stays on screen empty.
                form.Items.Item("WhsMtx").Enabled = false;
                return;
            }

            SAPbouiCOM.Matrix matrix = form.Items.Item("WhsMtx").Specific as SAPbouiCOM.Matrix;
            matrix.Columns.Item("RowNo").DataBind.Bind("Warehouses", "RowNo");
            matrix.Columns.Item("Choose").DataBind.Bind("Warehouses", "Choose");
            matrix.Columns.Item("Code").DataBind.Bind("Warehouses", "Code");
            matrix.Columns.Item("Name").DataBind.Bind("Warehouses", "Name");
            matrix.LoadFromDataSourceEx(false);
        }

        // Both combo boxes get the same list of active cost categories, so any category can be
        // chosen on either side.
        private void InitializeCostCategoryComboBoxes(SAPbouiCOM.Form form)
        {
            if (form.TypeEx != FormTypeEx)
                return;

            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item fromCategoryItem = items.Item("FrCatCmb");
            SAPbouiCOM.ComboBox fromCategoryComboBox = fromCategoryItem.Specific as SAPbouiCOM.ComboBox;
            SAPbouiCOM.ValidValues fromCategoryValidValues = fromCategoryComboBox.ValidValues;
            SAPbouiCOM.Item toCategoryItem = items.Item("ToCatCmb");
            SAPbouiCOM.ComboBox toCategoryComboBox = toCategoryItem.Specific as SAPbouiCOM.ComboBox;
            SAPbouiCOM.ValidValues toCategoryValidValues = toCategoryComboBox.ValidValues;

            try
            {
                CostingBaseQueries query = new CostingBaseQueries();
                List<CodeDescriptionContainer> costCategories = query.GetActiveCostCategories("");

                foreach (CodeDescriptionContainer costCategory in costCategories)
                {
                    fromCategoryValidValues.Add(costCategory.Code, costCategory.Description);
                    toCategoryValidValues.Add(costCategory.Code, costCategory.Description);
                }

                // Both boxes start on the entry whose value is 000, found by value rather than by
                // position.
                fromCategoryComboBox.Select("000", SAPbouiCOM.BoSearchKey.psk_ByValue);
                toCategoryComboBox.Select("000", SAPbouiCOM.BoSearchKey.psk_ByValue);

                fromCategoryComboBox.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                toCategoryComboBox.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
            }
            catch (Exception exception)
            {
                throw new Exception("Cost categories related SAPbouiCOM.ComboBox objects initialization failed.", exception);
            }
            finally
            {
                // All seven COM objects are released even when loading fails, from the to side
                // back to the shared Items collection.
                Memory.ReleaseComObject(toCategoryValidValues);
                Memory.ReleaseComObject(toCategoryComboBox);
                Memory.ReleaseComObject(toCategoryItem);
                Memory.ReleaseComObject(fromCategoryValidValues);
                Memory.ReleaseComObject(fromCategoryComboBox);
                Memory.ReleaseComObject(fromCategoryItem);
                Memory.ReleaseComObject(items);
            }
        }

        internal class Controls
        {
            internal class Warehouses
            {
                internal class Columns
                {
                }
            }
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }

            internal class DataTables
            {
                internal class Warehouses
                {
                    internal class Columns
                    {
                    }
                }
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
