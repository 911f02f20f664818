/*
 * Sets up the cost roll-up form. It fills the item group combo box, builds the warehouse and cost
 * category tables and loads each into its matrix, shows or hides three check boxes, and seeds
 * three user data sources. InitializeForm does nothing for a null form or one of another type, and
 * most helpers repeat the type check. Each table is filled before its matrix is bound and loaded,
 * since loading copies the rows present at that time. Cost category rows come straight from the
 * @DORBEFEN_OCCT table, leaving out default categories. Helper failures are rewrapped with a
 * message naming the control and then reported on the status bar.
 */
using System;
using System.Collections.Generic;

using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;

using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using CylaLia.ProcessForce.API.Queries.ItemizationQueries;
using CylaLia.ProcessForce.API.Queries.SchedulingQueries;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostRollUp
{
    /// <summary>
    /// Registers this initializer for form type DORBEFEN_CRUP, loaded from the given XML and only with
    /// the cost accounting licence.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Costing/CostRollUp/DORBEFEN_CostRollUpForm.xml", new string[] { "DORBEFEN_CRUP" }, RequiredLicenceType.CostAccounting)]
    internal class CostRollUpForm : AbstractFormInitializer
    {
        public CostRollUpForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // A null form or a foreign form type is skipped without freezing or showing anything.
            if (form != null && form.TypeEx == FormTypeEx)
            {
                try
                {   
                    // Freezing batches the many control updates into one redraw; the finally block
                    // always unfreezes.
                    form.Freeze(true);
                    
                    InitializeItemGroupsComboBox(form);

                    InitializeWarehousesDataTable(form);
                    InitializeWarehousesMatrix(form);

                    InitializeCostCategoriesDataTable(form);
                    InitializeCostCategoriesMatrix(form);

                    InitializeCoproductScrapCheckBoxes(form);

                    form.DataSources.UserDataSources.Item("PrpDesc").ValueEx = Translation.GetTranslatedMessage("DORBEFEN_ItemPropertiesSelector_Ignore");
                    // OverStr and UseBtSize both start as N.
                    form.DataSources.UserDataSources.Item("OverStr").ValueEx = "N";
                    form.DataSources.UserDataSources.Item("UseBtSize").ValueEx = "N";
                }
                catch (Exception exception)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exception.Message);
                    ExceptionHandler.RegisterError(exception.Message, true, exception);
                }
                finally
                {
                    form.Visible = true;
                    form.Freeze(false);
                }
            }
        }

        // Same steps as in the roll-over form: one valid value per item group, the initial
        // selection by value -1, description-only display, and COM release in the finally block.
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
                    comboBox.ValidValues.Add(itemGroup.Code, itemGroup.Description);
                }

                // The box starts on the entry whose value is -1, found by value, not on the first
                // group.
                comboBox.Select("-1", SAPbouiCOM.BoSearchKey.psk_ByValue);

                comboBox.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
            }
            catch (Exception exception)
            {
                throw new Exception("Item groups related SAPbouiCOM.ComboBox object initialization failed.", exception);
            }
            finally
            {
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

            // With warehouse management off no rows are added, and InitializeWarehousesMatrix
            // disables the matrix for the same condition.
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
                    // Count after Add is the new row's 1-based number: the second warehouse goes
                    // to index 1 and shows RowNo 2, with Choose set to Y.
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

        private void InitializeWarehousesMatrix(SAPbouiCOM.Form form)
        {
            if (form.TypeEx != FormTypeEx)
                return;

            // The matrix stays visible but disabled and empty.
            if (!ItemCostingTools.GetItemCostWarehouseManagementState())
            {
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

        // Reads Code, U_CostCode and U_CostName from @DORBEFEN_OCCT for rows whose U_Default
        // equals the parameter N, so default categories never appear in the matrix.
        private void InitializeCostCategoriesDataTable(SAPbouiCOM.Form form)
        {
            if (form.TypeEx != FormTypeEx)
                return;

            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
            SAPbouiCOM.DataTable dataTable = dataTables.Item("CostCtg");
            SAPbouiCOM.DataRows dataRows = dataTable.Rows;

            try
            {
                QueryManager query = new QueryManager();
                query.SimpleTableName = "@DORBEFEN_OCCT";
                query.SetSimpleResultFields(new string[] { "Code", "U_CostCode", "U_CostName" });
                query.SetSimpleWhereFields(new string[] { "U_Default" });

                // The using block disposes the recordset on every exit, including the early return
                // for an empty result.
                using (CTRecordset recordset = query.ExecuteSimpleParameters("", new object[] { "N" }) as CTRecordset)
                {
                    int recordCount = recordset.RecordCount;

                    // With no records the method returns and leaves the table empty; the finally
                    // block still releases the COM objects.
                    if (recordCount == 0)
                        return;

                    // The loop is bounded by RecordCount and advances with MoveNext after each
                    // row, so it reads each record once, in query order.
                    for (int i = 0; i < recordCount; i++)
                    {
                        dataRows.Add();
                        int rowIndex = dataRows.Count;

                        // TableCode holds the table key Code, while the visible Code column shows
                        // U_CostCode: a record with key 5 and cost code X puts 5 in TableCode and
                        // X in Code.
                        dataTable.SetValue("RowNo", rowIndex - 1, rowIndex);
                        dataTable.SetValue("Choose", rowIndex - 1, "Y");
                        dataTable.SetValue("TableCode", rowIndex - 1, recordset.Fields.Item("Code").Value);
                        dataTable.SetValue("Code", rowIndex - 1, recordset.Fields.Item("U_CostCode").Value);
                        dataTable.SetValue("Name", rowIndex - 1, recordset.Fields.Item("U_CostName").Value);

                        recordset.MoveNext();
                    }
                }
            }
            catch (Exception exception)
            {
                throw new Exception("Cost categories related SAPbouiCOM.DataTable object initialization failed.", exception);
            }
            finally
            {
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
            }
        }

        // Unlike the warehouse matrix, this one has no warehouse-management check, so it is always
        // bound and loaded.
        private void InitializeCostCategoriesMatrix(SAPbouiCOM.Form form)
        {
            if (form.TypeEx != FormTypeEx)
                return;

            SAPbouiCOM.Matrix matrix = form.Items.Item("CostMtx").Specific as SAPbouiCOM.Matrix;
            matrix.Columns.Item("RowNo").DataBind.Bind("CostCtg", "RowNo");
            matrix.Columns.Item("Choose").DataBind.Bind("CostCtg", "Choose");
            matrix.Columns.Item("TableCode").DataBind.Bind("CostCtg", "TableCode");
            matrix.Columns.Item("Code").DataBind.Bind("CostCtg", "Code");
            matrix.Columns.Item("Name").DataBind.Bind("CostCtg", "Name");
            matrix.LoadFromDataSourceEx(false);
        }

        // Shows CprCostCbx, ScrCostCbx and ClcCBOMCbx only when dynamic costing is enabled and
        // hides them otherwise. There is no catch here, so a failure reaches InitializeForm's
        // handler unwrapped.
        private void InitializeCoproductScrapCheckBoxes(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("CprCostCbx");
            SAPbouiCOM.Item item2 = items.Item("ScrCostCbx");
            SAPbouiCOM.Item item3 = items.Item("ClcCBOMCbx");

            try
            {
                bool enabled = DynamicCostingDataManager.IsDynamicCostingEnabled("");

                item.Visible = enabled;
                item2.Visible = enabled;
                item3.Visible = enabled;
            }
            finally
            {
                // The three items and the Items collection are released even if the dynamic
                // costing check throws.
                Memory.ReleaseComObject(item3);
                Memory.ReleaseComObject(item2);
                Memory.ReleaseComObject(item);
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

            internal class CostCategories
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

                internal class CostCategories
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
