/*
 * Sets up the cost roll-up form when it opens, filling its controls with data before the user sees
 * it. InitializeForm runs a fixed chain of helpers: it fills the item group combo box, loads
 * warehouses and cost categories into form data tables, binds two matrices to those tables and
 * shows the coproduct and scrap check boxes. Each data table is filled before its matrix is bound,
 * because the matrix copies rows from the table when it loads. Any helper failure is reported on
 * the status bar, and the form is still made visible and unfrozen. A background thread then keeps
 * the form from being smaller than its XML layout.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Tools;
using ItemUtils = CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Threading;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostRollUp
{
    /// <summary>
    /// A class for the form initialization.
    /// </summary>
    [LoadForm(domTypeEx: "DORBEFEN_CostRollUp", xmlFile: "UI/Forms/Custom/Costing/CostRollUp/DORBEFEN_CostRollUpForm.xml", menuAs: new string[] { "DORBEFEN_CRUP" }, ProcessForceLicencePermission: RequiredLicenceType.CorporateProfessionalCostingExtension,
        InventoryLicencePermission: RequiredLicenceType.NotRestricted)]
    #region LogAspect
    [Log(AttributePriority = 2)]
    #endregion
    internal class CostRollUpForm : AbstractFormInitializer
    {
        #region Constructors

        /// <summary>
        /// A constructor of the class.
        /// <param name="application">An instance of SAPbouiCOM.Application to create the form in.</param>
        /// </summary>
        public CostRollUpForm(SAPbouiCOM.Application application) : base(application)
        {

        }
        #endregion
        /// <summary>
        /// Initializes the form.
        /// </summary>
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // A null form or a form of another type is left untouched; the finally block below is
            // not reached, so such a form is never made visible here.
            if (form == null || form.TypeEx != FormTypeEx)
                return;
            try
            {
                // Freezing stops the form from redrawing during the many control changes; the
                // finally block always unfreezes it.
                form.Freeze(true);
                InitializeItemGroupsComboBox(form);
                // Each data table must be filled before the matching matrix call, since
                // LoadFromDataSourceEx copies only rows that already exist.
                InitializeWarehousesDataTable(form);
                InitializeWarehousesMatrix(form);
                InitializeCostCategoriesDataTable(form);
                InitializeCostCategoriesMatrix(form);
                InitializeCoproductScrapCheckBoxes(form);

                // These defaults are written after the helpers so the form opens with the
                // properties selector on its ignore text and both flags off.
                form.DataSources.UserDataSources.Item("PrpDesc").ValueEx = Translation.GetTranslatedMessage("DORBEFEN_ItemPropertiesSelector_Ignore");
                form.DataSources.UserDataSources.Item("OverStr").ValueEx = "N";
                form.DataSources.UserDataSources.Item("UseBtSize").ValueEx = "N";
                // The resize runs on its own thread after a 10 ms pause, so InitializeForm returns
                // without waiting for it.
                new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(10);
                        form.Freeze(true);
                        // Each size is kept at no less than the XML size: a height of 300 against
                        // an original 450 becomes 450, while 600 stays 600.
                        var height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        var width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(width, height);
                    }
                    catch { }
                    finally
                    {
                        // Errors in the resize are dropped by the empty catch, but this still
                        // unfreezes the form so it can redraw.
                        form.Freeze(false);
                    }
                }).Start();
            }
            catch (Exception ex)
            {
                // Helper errors arrive here as wrapped exceptions, so ex.Message is the helper's
                // own text, such as the warehouses message.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs even after an error, so a partly set up form is still shown and unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Initializes the item groups related to the form's SAPbouiCOM.ComboBox object.<b/>
        /// Matches the code of an item group with its description.
        /// </summary>
        /// <param name="form">The form all objects belong to.</param>
        /// <exception cref="Exception">Thrown when form SAPbouiCOM.ComboBox initialization is failed.</exception>
        private void InitializeItemGroupsComboBox(SAPbouiCOM.Form form)
        {
            // Each helper repeats the form type check, so it also does nothing when called for
            // another form.
            if (form.TypeEx != FormTypeEx)
                return;
            var items = form.Items;
            var itmGrpCmbItem = items.Item("ItmGrpCmb");
            var itmGrpCmbComboBox = itmGrpCmbItem.Specific as SAPbouiCOM.ComboBox;
            var validValues = itmGrpCmbComboBox.ValidValues;
            try
            {
                // Each item group becomes a combo entry whose value is its code and whose shown
                // text is its description.
                foreach (var itemGroup in ItemUtils.GetItemGroups(""))
                    itmGrpCmbComboBox.ValidValues.Add(itemGroup.Code, itemGroup.Description);
                // Selects the entry whose value is "-1" by value rather than by index.
                itmGrpCmbComboBox.Select("-1", SAPbouiCOM.BoSearchKey.psk_ByValue);
                // Only descriptions are shown in the closed combo box, not the group codes.
                itmGrpCmbComboBox.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
            }
            catch (Exception ex)
            {
                // Wrapping keeps the original exception as the inner exception for
                // ExceptionHandler.
                throw new Exception("Item groups related SAPbouiCOM.ComboBox object initialization failed.", ex);
            }
            finally
            {
                // The COM objects are released in reverse order of how they were obtained, and on
                // both success and failure.
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(itmGrpCmbComboBox);
                Memory.ReleaseComObject(itmGrpCmbItem);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Initializes the warehouses related to the form's SAPbouiCOM.DataTable object.
        /// </summary>
        /// <param name="form">The form all objects belong to.</param>
        /// <exception cref="Exception">Thrown when form SAPbouiCOM.DataTable initialization is failed.</exception>
        private void InitializeWarehousesDataTable(SAPbouiCOM.Form form)
        {
            if (form.TypeEx != FormTypeEx)
                return;
            // When warehouse management is off, the table stays empty and the matrix is disabled
            // in InitializeWarehousesMatrix.
            if (!ItemCostingTools.GetItemCostWarehouseManagementState())
                return;
            var dataSources = form.DataSources;
            var dataTables = dataSources.DataTables;
            var warehousesDataTable = dataTables.Item("Warehouses");
            var warehousesDataRows = warehousesDataTable.Rows;
            try
            {
                // Only non-drop-ship warehouses are listed, and every one starts selected.
                foreach (var warehouse in ItemUtils.GetNonDropShipWarehouses(""))
                {
                    warehousesDataRows.Add();
                    // Count after Add is the new row's 1-based number: the first pass gives Count
                    // 1, so row index 0 gets RowNo 1.
                    var rowAmount = warehousesDataRows.Count;
                    warehousesDataTable.SetValue("RowNo", rowAmount - 1, rowAmount);
                    warehousesDataTable.SetValue("Choose", rowAmount - 1, "Y");
                    warehousesDataTable.SetValue("Code", rowAmount - 1, warehouse.Code);
                    warehousesDataTable.SetValue("Name", rowAmount - 1, warehouse.Description);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Warehouses related SAPbouiCOM.DataTable object initialization failed.", ex);
            }
            finally
            {
                Memory.ReleaseComObject(warehousesDataRows);
                Memory.ReleaseComObject(warehousesDataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Initializes the form's SAPbouiCOM.Matrix object related to its warehouses.
        /// </summary>
        /// <param name="form">The form all objects belong to.</param>
        /// <exception cref="Exception">Thrown when form SAPbouiCOM.Matrix initialization is failed.</exception>
        private void InitializeWarehousesMatrix(SAPbouiCOM.Form form)
        {
            if (form.TypeEx != FormTypeEx)
                return;
            if (!ItemCostingTools.GetItemCostWarehouseManagementState())
            {
                // The matrix is disabled and left unbound, so no warehouse can be picked.
                form.Items.Item("WhsMtx").Enabled = false;
                return;
            }
            var warehousesMatrix = form.Items.Item("WhsMtx").Specific as SAPbouiCOM.Matrix;
            // Each matrix column is bound to the data table column with the same name; the table
            // must already hold its rows.
            warehousesMatrix.Columns.Item("RowNo").DataBind.Bind("Warehouses", "RowNo");
            warehousesMatrix.Columns.Item("Choose").DataBind.Bind("Warehouses", "Choose");
            warehousesMatrix.Columns.Item("Code").DataBind.Bind("Warehouses", "Code");
            warehousesMatrix.Columns.Item("Name").DataBind.Bind("Warehouses", "Name");
            // Copies the data table rows into the matrix so they are displayed.
            warehousesMatrix.LoadFromDataSourceEx();
        }

        /// <summary>
        /// Initializes the cost categories related to the form's SAPbouiCOM.DataTable object.
        /// </summary>
        /// <param name="form">The form all objects belong to.</param>
        /// <exception cref="Exception">Thrown when form SAPbouiCOM.DataTable initialization is failed.</exception>
        private void InitializeCostCategoriesDataTable(SAPbouiCOM.Form form)
        {
            if (form.TypeEx != FormTypeEx)
                return;
            var dataSources = form.DataSources;
            var dataTables = dataSources.DataTables;
            var costCtgDataTable = dataTables.Item("CostCtg");
            var costCtgDataRows = costCtgDataTable.Rows;
            try
            {
                // Reads the cost category table, returning only its key code, cost code and cost
                // name columns.
                var managerQuery = new QueryManager
                {
                    SimpleTableName = "@DORBEFEN_OCCT",
                };
                managerQuery.SetSimpleResultFields(new string[] {
                    "Code",
                    "U_CostCode",
                    "U_CostName",
                });
                // The query filters on the U_Active and U_Default columns, using the parameters
                // passed when it runs.
                managerQuery.SetSimpleWhereFields(new string[] { "U_Active", "U_Default" });
                // The using block disposes the recordset on every path, including the early
                // return.
                using (var recordset = managerQuery.ExecuteSimpleParameters("", "Y", "N"))
                {
                    var recordAmount = recordset.RecordCount;
                    // With no records the table stays empty; the return passes through finally, so
                    // the COM objects are still released.
                    if (recordAmount == 0)
                        return;
                    for (int i=0;i<recordAmount;i++)
                    {
                        costCtgDataRows.Add();
                        var rowAmount = costCtgDataRows.Count;
                        costCtgDataTable.SetValue("RowNo", rowAmount - 1, rowAmount);
                        costCtgDataTable.SetValue("Choose", rowAmount - 1, "Y");
                        // TableCode keeps the record's own Code key, while the Code column shows
                        // U_CostCode.
                        costCtgDataTable.SetValue("TableCode", rowAmount - 1, recordset.Fields.Item("Code").Value);
                        costCtgDataTable.SetValue("Code", rowAmount - 1, recordset.Fields.Item("U_CostCode").Value);
                        costCtgDataTable.SetValue("Name", rowAmount - 1, recordset.Fields.Item("U_CostName").Value);
                        // Without this step every row would be filled from the first record.
                        recordset.MoveNext();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Cost categories related SAPbouiCOM.DataTable object initialization failed.", ex);
            }
            finally
            {
                Memory.ReleaseComObject(costCtgDataRows);
                Memory.ReleaseComObject(costCtgDataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Initializes the form's SAPbouiCOM.Matrix object related to its cost categories.
        /// </summary>
        /// <param name="form">The form all objects belong to.</param>
        /// <exception cref="Exception">Thrown when form SAPbouiCOM.Matrix initialization is failed.</exception>
        private void InitializeCostCategoriesMatrix(SAPbouiCOM.Form form)
        {
            if (form.TypeEx != FormTypeEx)
                return;
            // Binds the same five columns that InitializeCostCategoriesDataTable fills, then loads
            // them for display.
            var costCtgMatrix = form.Items.Item("CostMtx").Specific as SAPbouiCOM.Matrix;
            costCtgMatrix.Columns.Item("RowNo").DataBind.Bind("CostCtg", "RowNo");
            costCtgMatrix.Columns.Item("Choose").DataBind.Bind("CostCtg", "Choose");
            costCtgMatrix.Columns.Item("TableCode").DataBind.Bind("CostCtg", "TableCode");
            costCtgMatrix.Columns.Item("Code").DataBind.Bind("CostCtg", "Code");
            costCtgMatrix.Columns.Item("Name").DataBind.Bind("CostCtg", "Name");
            costCtgMatrix.LoadFromDataSourceEx();
        }
        
        /// <summary>
        /// Initializes the form's SAPbouiCOM.CheckBox objects related to coproducts and scrap costing.
        /// </summary>
        /// <param name="form">The form all objects belong to.</param>
        /// <exception cref="Exception">Thrown when form SAPbouiCOM.CheckBox initialization is failed.</exception>
        private void InitializeCoproductScrapCheckBoxes(SAPbouiCOM.Form form)
        {
            // Unlike the other helpers, this one has no form type check and no catch, so its
            // exceptions reach InitializeForm unwrapped.
            var items = form.Items;
            var cprCheckBoxItem = items.Item("CprCostCbx");
            var scrCheckBoxItem = items.Item("ScrCostCbx");

            try
            {
                // Both check boxes share this single flag, so they are always shown or hidden
                // together.
                var coproductCostingScrapCostingCheckBoxesVisibility = true;
                cprCheckBoxItem.Visible = coproductCostingScrapCostingCheckBoxesVisibility;
                scrCheckBoxItem.Visible = coproductCostingScrapCostingCheckBoxesVisibility;
            }
            finally
            {
                // The finally releases the check box items and the items collection even if
                // setting visibility throws.
                Memory.ReleaseComObject(scrCheckBoxItem);
                Memory.ReleaseComObject(cprCheckBoxItem);
                Memory.ReleaseComObject(items);
            }
        }

        // Nested classes that group the form's warehouse and cost category controls by name; none
        // of them declares members.
        internal class Controls
        {
            #region Warehouses
            internal class Warehouses
            {
                #region Columns
                internal class Columns
                {
                }
                #endregion
            }
            #endregion
            #region CostCategories
            internal class CostCategories
            {
                #region Columns
                internal class Columns
                {
                }
                #endregion
            }
            #endregion
        }
        #region DataSources
        // Nested classes grouping the form's user data sources and data tables by name; they
        // declare no members.
        internal class DataSources
        {
            #region UserDataSources
            internal class UserDataSources
            {
            }
            #endregion
            #region DataTables
            internal class DataTables
            {
                #region Warehouses
                internal class Warehouses
                {
                    #region Columns
                    internal class Columns
                    {
                    }
                    #endregion
                }
                #endregion
                #region CostCategories
                internal class CostCategories
                {
                    #region Columns
                    internal class Columns
                    {
                    }
                    #endregion
                }
                #endregion
            }
            #endregion
        }
        #endregion
        #region ChooseFromLists
        // Placeholder grouping for the form's choose-from lists; it declares no members.
        internal class ChooseFromLists
        {
        }
        #endregion
    }
}
