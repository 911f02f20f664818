/*
 * Keeps a manufacturing order form in step with its data: it reads the order's saved status, and
 * it refills the resource grid whenever the operation selection changes. GetMORStatus loads the
 * order from the form to get its DocEntry, then maps the stored two-letter status code to an enum
 * value. OperationMatrixSelectionChanging first writes the grid's edits back to @DORBEFEN_MOR16.
 * It then reloads the grid with the rows of the single selected operation and passes the result on
 * to set the state of the issue cell. The form's LoadedL user data source makes sure an empty
 * resource row is added only once per form.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.Model.Infos;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Interfaces;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Extensions;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.UI.Modules.CommonForms;
using CylaLia.ProcessForce.UI.Modules.ManufacturingOrder.Abstraction;
using CylaLia.ProcessForce.UI.MatrixTools;
using CylaLia.ProcessForce.UI.Modules.ManufacturingOrder.Warehousing;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.UI.Modules.CommonForms.ValidationForm;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI.Data;
using CylaLia.ProcessForce.UI.Modules.CommonForms.ConvertFromResoruceToItem;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Collections;
using CylaLia.ProcessForce.API.AddOnCommon;
using CylaLia.ProcessForce.BarcodeControl;
using CylaLia.ProcessForce.BarcodeControl.Services;
using CylaLia.ProcessForce.API.Forms.Warehousing.Management.TransferRequest;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        #region GetMORStatus

        /// <summary>
        /// Returns None when no row is found, when the stored status is empty, or when the code is
        /// not one of the seven listed below.
        /// </summary>
        private static ManufacturingOrderStatus GetMORStatus(Form frm)
        {
            var status = ManufacturingOrderStatus.None;

            // The document is filled from the form only to get DocEntry, which is the key for the
            // status query.
            IManufacturingOrder mor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
            ((UIUDOBean)(mor)).LoadFromForm(frm);
            var queryManager = new QueryManager
            {
                SimpleTableName = "@DORBEFEN_OMOR"
            };
            // The single result field is read below as field 0, and DocEntry is the only where
            // field, filled by the one parameter passed to ExecuteSimpleParameters.
            queryManager.SetSimpleResultFields(new[] { "U_Status" });
            queryManager.SetSimpleWhereFields(new[] { "DocEntry" });
            // The using block disposes the recordset on every path, including the early returns.
            using (var rec = queryManager.ExecuteSimpleParameters(string.Empty, mor.DocEntry))
            {
                if (rec.RecordCount == 0)
                {
                    return status;
                }

                var statusRes = (string)rec.Fields.Item(0).Value.ToString();

                if (string.IsNullOrEmpty(statusRes))
                {
                    return status;
                }

                // For example, "RL" sets ReleasedForProduction; any other code reaches default and
                // leaves the status as None.
                switch (statusRes)
                {
                    case "NS":
                        status = ManufacturingOrderStatus.NotStarted;
                        break;
                    case "SC":
                        status = ManufacturingOrderStatus.Scheduled;
                        break;
                    case "RL":
                        status = ManufacturingOrderStatus.ReleasedForProduction;
                        break;
                    case "ST":
                        status = ManufacturingOrderStatus.Started;
                        break;
                    case "FI":
                        status = ManufacturingOrderStatus.Finished;
                        break;
                    case "CL":
                        status = ManufacturingOrderStatus.Closed;
                        break;
                    case "NO":
                        status = ManufacturingOrderStatus.NotOrdered;
                        break;
                    default:
                        break;
                }

            }
            return status;
        }
        #endregion


        #region OperationMatrix
        /// <summary>
        /// Selecting an operation row shows only that operation's resources in the OprRscGrd grid.
        /// The form stays frozen while the grid is rebuilt, and the finally block unfreezes it even
        /// when an exception is thrown.
        /// </summary>
        internal static void OperationMatrixSelectionChanging(Form form, bool SaveCurentValues = true)
        {
            try
            {
                form.Freeze(true);
                // This runs only on the first call for a form: an empty resource row is added to
                // the document and written back to the form. Setting LoadedL to "Y" makes later
                // calls skip this step.
                if (!form.DataSources.UserDataSources.Item("LoadedL").Value.Equals("Y"))
                {
                    IManufacturingOrder mor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                    ((UIUDOBean)(mor)).LoadFromForm(form);
                    mor.AddEmptyRowToResources();
                    ((UIUDOBean)(mor)).LoadToForm(form);
                    form.DataSources.UserDataSources.Item("LoadedL").Value = "Y";
                }

                var ds = form.DataSources as DataSource;

                var dbDataSources = ds.DBDataSources;

                // Operation rows come from the Operation matrix, current operation data from
                // @DORBEFEN_MOR12, and resource quantities from @DORBEFEN_MOR16. These three
                // columns are the key used to copy grid rows back.
                var matrix = (form.Items.Item("Operation").Specific as Matrix);
                var selectedOperationRows = UITools.GetSelectedRowsFromMatrix(matrix);
                var dt = ds.DataTables.Item("OprRscGrdDT");
                var dbQuantitiesCurrent = dbDataSources.Item("@DORBEFEN_MOR12");
                var dbQuantitiesOld = dbDataSources.Item("@DORBEFEN_MOR16");
                var dtQtantity = new List<string>(new[] { "U_RtgCode", "U_OprCode", "U_RtgOprCode" });

                // The grid still shows the previously selected operation, so its edits are written
                // back to @DORBEFEN_MOR16 before the grid is cleared and refilled. Passing false
                // throws those edits away.
                if (SaveCurentValues)
                {
                    DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt, dbQuantitiesOld, dtQtantity);
                }

                // Only a single selected row refills the grid. With no selection or several
                // selected rows, the grid table is just emptied.
                if (selectedOperationRows.Length == 1)
                {
                    var U_RtgCode = "";
                    var U_RtgOprCode = "";
                    var U_OprCode = "";
                    try
                    {
                        // The routing columns are hidden, so they are shown only long enough to
                        // read the cells. Any failure while reading is swallowed and leaves the
                        // codes empty, which sends the code to the data source fallback below.
                        matrix.Columns.Item("U_RtgCode").Visible = true;
                        matrix.Columns.Item("RtgOprCode").Visible = true;
                        U_RtgCode = (matrix.GetCellSpecific("U_RtgCode", selectedOperationRows[0]) as EditText).Value.ToString();
                        U_RtgOprCode = (matrix.GetCellSpecific("RtgOprCode", selectedOperationRows[0]) as EditText).Value.ToString();
                        U_OprCode = (matrix.GetCellSpecific("U_OprCode", selectedOperationRows[0]) as EditText).Value.ToString();
                        matrix.Columns.Item("U_RtgCode").Visible = false;
                        matrix.Columns.Item("RtgOprCode").Visible = false;
                    }
                    catch
                    {

                    }

                    var queryValuesSubfilter = new Dictionary<string, string>();

                    // The grid table is emptied first so that rows from the previously selected
                    // operation are not mixed in.
                    dt.Rows.Clear();

                    var offset = dbQuantitiesCurrent.Offset;

                    // This fallback uses the @DORBEFEN_MOR12 row at the same position. Matrix rows
                    // start at 1 and data source rows at 0, so the selected row 3 reads offset 2.
                    // The fallback is taken when either routing code from the cells is empty.
                    if (string.IsNullOrEmpty(U_RtgCode) || string.IsNullOrEmpty(U_RtgOprCode))
                    {
                        queryValuesSubfilter.Add("U_RtgCode", dbQuantitiesCurrent.GetValue("U_RtgCode", selectedOperationRows[0] - 1).Trim());
                        queryValuesSubfilter.Add("U_RtgOprCode", dbQuantitiesCurrent.GetValue("U_RtgOprCode", selectedOperationRows[0] - 1).Trim());
                        queryValuesSubfilter.Add("U_OprCode", dbQuantitiesCurrent.GetValue("U_OprCode", selectedOperationRows[0] - 1).Trim());
                    }
                    else
                    {
                        queryValuesSubfilter.Add("U_RtgCode", U_RtgCode);
                        queryValuesSubfilter.Add("U_RtgOprCode", U_RtgOprCode);
                        queryValuesSubfilter.Add("U_OprCode", U_OprCode);
                    }
                    var opStatus = dbQuantitiesCurrent.GetValue("U_Status", selectedOperationRows[0] - 1).Trim();

                    // The resource rows are copied from @DORBEFEN_MOR16, keeping only those whose
                    // three routing keys match the subfilter. The result is used for both the grid
                    // display and the issue-cell state.
                    var copyDataTableToDBDataSource =
                    DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(
                        dt, // dataTable
                        dbQuantitiesOld, // dataDBSource
                        queryValuesSubfilter, // subFilter
                        FillDynamiclyResourceGrid // method to dynamic filling columns
                        );
                    
                    // The filtered result is passed both to the grid's visual setup and to the
                    // issue-cell check.
                    var grid = (form.Items.Item("OprRscGrd").Specific as Grid);
                    VisualisationResourceGrid(form, grid, copyDataTableToDBDataSource);
                    //visualization if operation contains form any header
                    EnableDisableResourceIssueType(form, int.TryParse(queryValuesSubfilter["U_RtgOprCode"], out int rtgOprCode) ? rtgOprCode : 0, copyDataTableToDBDataSource);

                }
                else
                {
                    dt.Rows.Clear();
                }
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, and the finally block still unfreezes the
                // form.
                throw;
            }
            finally
            {
                form.Freeze(false);
            }
        }
        #endregion

        #region EnableDisableResourceType
        /// <summary>
        /// Uses the order document to decide whether the operation has a header quantity, and
        /// enables or disables the resource issue cell from that result.
        /// </summary>
        public static void EnableDisableResourceIssueType(Form frm, int rtgOprCode, IManufacturingOrder mor)
        {
            try
            {

                EnableResourceIssueCell(frm, OperationHasHeaderQuentity(frm, rtgOprCode, mor));

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This overload does not use the XML document: the header-quantity check gets only the
        /// form and the routing operation code, and its result sets the issue cell.
        /// </summary>
        public static void EnableDisableResourceIssueType(Form frm, int rtgOprCode, XDocument mor)
        {
            try
            {
                EnableResourceIssueCell(frm, OperationHasHeaderQuentity(frm, rtgOprCode));

            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
