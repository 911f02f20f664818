/*
 * Builds the cost roll-over form. With the form frozen, it fills the item group combo, the
 * Warehouses data table, the matrix bound to that table, and the from and to cost category combos,
 * then sets defaults for two user data sources. Each helper returns at once for a form whose
 * TypeEx differs from FormTypeEx, wraps its own failure in a new exception that InitializeForm
 * catches and reports, and releases the COM objects it fetched. Warehouse rows are loaded only
 * when ItemCostingTools reports warehouse management as on; otherwise the matrix is disabled.
 * Last, a background thread grows the form to at least its original XML size.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.Queries.CostingQueries;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostRollOver
{
    #region CostRollOverForm.cs
    /// <summary>
    /// Opens for form type DORBEFEN_CostRollOver and needs both the CostRollOver and
    /// CostCompatibilityList licence types.
    /// </summary>
    [LoadForm("DORBEFEN_CostRollOver", @"UI/Forms/Custom/Costing/CostRollOver/DORBEFEN_CostRollOverForm.xml", new string[] { "DORBEFEN_CROV" }, RequiredLicenceType.CostRollOver, RequiredLicenceType.CostCompatibilityList)]
    internal class CostRollOverForm : AbstractFormInitializer
    {
        public CostRollOverForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                this.InitializeItemGroupsComboBox(form);
                // The data table must be filled before the matrix is bound and loaded from it, or
                // the matrix would show no rows.
                this.InitializeWarehousesDataTable(form);
                this.InitializeWarehousesMatrix(form);
                this.InitializeCostCategoryComboBoxes(form);
                // PrpDesc gets the text translated from the DORBEFEN_ItemPropertiesSelector_Ignore
                // key, and RollRscCst gets "Y".
                form.DataSources.UserDataSources.Item(DataSources.UserDataSources.PrpDesc).ValueEx = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemPropertiesSelector_Ignore");
                form.DataSources.UserDataSources.Item(DataSources.UserDataSources.RollRscCst).ValueEx = "Y";
                // The resize runs on its own thread after a 10 ms sleep, independently of the
                // finally block below. Each side is raised to the larger of its current size and
                // its original XML size: a height of 400 against an originalXmlHeight of 500
                // becomes 500, while a width of 800 against an originalXmlWidth of 600 stays 800.
                new System.Threading.Thread(() =>
                {
                    try
                    {
                        System.Threading.Thread.Sleep(10);
                        form.Freeze(true);
                        var heightCorrect = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        var widthCorrect = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(widthCorrect, heightCorrect);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Errors in the thread are swallowed, but this finally still undoes the
                        // thread's own freeze.
                        form.Freeze(false);
                    }
                }).Start();
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, exception: exception);
            }
            finally
            {
                // Runs on success and on failure, so the form is shown and unfrozen even when a
                // helper threw.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        private void InitializeItemGroupsComboBox(Form form)
        {
            if (form.TypeEx != FormTypeEx) return;

            Items items = form.Items;
            Item itemGroupComboBoxControl = items.Item(Controls.ItmGrpCmb);
            ComboBox itemGroupsComboBox =
                itemGroupComboBoxControl.Specific as ComboBox;
            ValidValues validValues = itemGroupsComboBox.ValidValues;

            try
            {
                // Each item group's Code becomes the combo value and its Description the displayed
                // text.
                foreach (var itemGroupContainer in ItemUtils.GetItemGroups(""))
                {
                    itemGroupsComboBox.ValidValues.Add(itemGroupContainer.Code, itemGroupContainer.Description);
                }

                // The selection is made by value, so the entry whose value is "-1" is chosen
                // wherever it sits in the list.
                itemGroupsComboBox.Select("-1", BoSearchKey.psk_ByValue);
                itemGroupsComboBox.ExpandType = BoExpandType.et_DescriptionOnly;

            }
            catch (Exception exception)
            {
                // The original exception is kept as the inner exception; InitializeForm catches
                // this wrapper and reports its message.
                throw new Exception("Item groups related SAPbouiCOM.ComboBox object initialization failed.", exception);
            }
            finally
            {
                // Released in reverse order of fetching, inside finally so the objects are freed
                // even when filling fails.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(validValues);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemGroupsComboBox);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemGroupComboBoxControl);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        private void InitializeWarehousesDataTable(Form form)
        {
            if (form.TypeEx != FormTypeEx) return;
            // With warehouse management off, the table stays empty and the matrix is disabled
            // further below.
            if (!ItemCostingTools.GetItemCostWarehouseManagementState()) return;

            DataSource dataSource = form.DataSources;
            DataTables dataTables = dataSource.DataTables;
            DataTable warehousesDataTable = dataTables.Item("Warehouses");
            DataRows dataRows = warehousesDataTable.Rows;

            try
            {
                foreach (var warehouse in ItemUtils.GetNonDropShipWarehouses(""))
                {
                    // Add(1) appends one row, so Count equals the new row's 1-based number. For
                    // the third warehouse, Count is 3, the values go to row index 2, and RowNo is
                    // 3.
                    dataRows.Add(1);
                    int addedElementIndex = dataRows.Count;
                    warehousesDataTable.SetValue("RowNo", addedElementIndex - 1, addedElementIndex);
                    // Every warehouse starts out chosen.
                    warehousesDataTable.SetValue(Controls.Warehouses.Columns.Choose, addedElementIndex - 1, "Y");
                    warehousesDataTable.SetValue(Controls.Warehouses.Columns.Code, addedElementIndex - 1, warehouse.Code);
                    warehousesDataTable.SetValue(Controls.Warehouses.Columns.Name, addedElementIndex - 1, warehouse.Description);
                }

            }
            catch (Exception exception)
            {
                throw new Exception("Warehouses related SAPbouiCOM.DataTable object initialization failed.", exception);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(warehousesDataTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
            }
        }

        private void InitializeWarehousesMatrix(Form form)
        {
            if (form.TypeEx != FormTypeEx) return;
            if (!ItemCostingTools.GetItemCostWarehouseManagementState())
            {
                // The matrix is left unbound and disabled, which matches the empty data table.
                form.Items.Item(Controls.WarehousesMatrix).Enabled = false;
                return;
            }

            Matrix warehousesMatrix = form.Items.Item(Controls.WarehousesMatrix).Specific as Matrix;
            // Each matrix column is bound to the Warehouses data table column of the same name
            // before the rows are copied in.
            warehousesMatrix.Columns.Item( Controls.Warehouses.Columns.RowNo).DataBind.Bind("Warehouses", "RowNo");
            warehousesMatrix.Columns.Item( Controls.Warehouses.Columns.Choose).DataBind.Bind("Warehouses", "Choose");
            warehousesMatrix.Columns.Item( Controls.Warehouses.Columns.Code).DataBind.Bind("Warehouses", "Code");
            warehousesMatrix.Columns.Item( Controls.Warehouses.Columns.Name).DataBind.Bind("Warehouses", "Name");
            // Copies the data table rows filled by InitializeWarehousesDataTable into the matrix.
            warehousesMatrix.LoadFromDataSourceEx(false);
        }

        private void InitializeCostCategoryComboBoxes(Form form)
        {
            if (form.TypeEx != FormTypeEx) return;

            Items items = form.Items;

            Item costCategoryFromComboBoxControl = items.Item(Controls.FromCostCategoryCombo);
            ComboBox costCategoryFromComboBox =
                costCategoryFromComboBoxControl.Specific as ComboBox;
            ValidValues costCategoryFromValidValues = costCategoryFromComboBox.ValidValues;

            Item costCategoryToComboBoxControl = items.Item(Controls.ToCostCategoryCombo);
            ComboBox costCategoryToComboBox =
                costCategoryToComboBoxControl.Specific as ComboBox;
            ValidValues costCategoryToValidValues = costCategoryToComboBox.ValidValues;

            CostingBaseQueries costingBaseQueries = new CostingBaseQueries();

            try
            {
                // Each active category is added to both combos, so the from and to lists offer the
                // same choices.
                foreach (var costCategory in costingBaseQueries.GetActiveCostCategories(""))
                {
                    costCategoryFromValidValues.Add(costCategory.Code, costCategory.Description);
                    costCategoryToValidValues.Add(costCategory.Code, costCategory.Description);
                }

                // Both combos start on the entry whose value is "000".
                costCategoryFromComboBox.Select("000", BoSearchKey.psk_ByValue);
                costCategoryToComboBox.Select("000", BoSearchKey.psk_ByValue);
                // The dropdowns show only descriptions, not codes.
                costCategoryFromComboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                costCategoryToComboBox.ExpandType = BoExpandType.et_DescriptionOnly;

            }
            catch (Exception exception)
            {
                throw new Exception("Cost categories related SAPbouiCOM.ComboBox objects initialization failed.", exception);
            }
            finally
            {
                // Both combos' objects and the shared Items collection are released whether or not
                // filling succeeded.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(costCategoryToValidValues);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(costCategoryToComboBox);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(costCategoryToComboBoxControl);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(costCategoryFromValidValues);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(costCategoryFromComboBox);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(costCategoryFromComboBoxControl);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        // Item UIDs of the form's controls. The Warehouses column names serve both as matrix
        // column UIDs and, in SetValue, as data table column names.
        internal class Controls
        {
            internal const string ItmGrpCmb = "ItmGrpCmb";
            internal const string WarehousesMatrix = "WhsMtx";
            internal const string FromCostCategoryCombo = "FrCatCmb";
            internal const string ToCostCategoryCombo = "ToCatCmb";

            internal class Warehouses
            {
                internal class Columns
                {
                    internal const string RowNo = "RowNo";
                    internal const string Choose = "Choose";
                    internal const string Code = "Code";
                    internal const string Name = "Name";
                }
            }
        }

        // UIDs of the user data sources that InitializeForm fills with defaults.
        internal class DataSources
        {
            internal class UserDataSources
            {
                internal const string PrpDesc = "PrpDesc";
                internal const string RollRscCst = "RollRscCst";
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
    #endregion CostRollOverForm.cs
}
