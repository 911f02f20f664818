using System.Linq;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderOperationBind
{
    using System;
    using SAPbouiCOM;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Tools.Converters;
    using System.Collections.Generic;

    /// <summary>
    /// The attribute ties this class to the form type and XML layout path and lists the Production
    /// and ProcessForce licence types.
    /// </summary>
    [LoadForm("DORBEFEN_MOOBREP", "UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindAllOperationForComponentForm.xml", new string[] { "DORBEFEN_MOOBREP" },
        RequiredLicenceType.Production, RequiredLicenceType.ProcessForce)]
    public class ManufacturingOrderOperationBindAllOperationForComponentForm : AbstractFormInitializer
    {
        public ManufacturingOrderOperationBindAllOperationForComponentForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        static readonly string query = string.Empty;

        // Runs once the form exists; prepares default grid settings that FillTheForm may later
        // change.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                var LinesBindDt = form.DataSources.DataTables.Item("Data");
                var oItem = form.Items.Item("OprGrid");
                Grid oGrid = (Grid)oItem.Specific;

                // Totals start on here; the filtering FillTheForm overloads may switch them off
                // when rows span several routings.
                var col = ((EditTextColumn)oGrid.Columns.Item("Quantity"));
                col.ColumnSetting.SumType = BoColumnSumType.bst_Auto;
                col = ((EditTextColumn)oGrid.Columns.Item("Ratio"));
                col.ColumnSetting.SumType = BoColumnSumType.bst_Auto;

                // Makes the operations grid the matrix the form's settings apply to.
                form.Settings.MatrixUID = oItem.UniqueID;

                // Seeds the table with a single row; FillTheForm clears all rows before adding its
                // own.
                LinesBindDt.Rows.Add(1);

                // Shows the component header labels and fields, which display the user data source
                // values FillTheForm sets.
                form.Items.Item("CTypeLbl").Visible = true;
                form.Items.Item("CTypeET").Visible = true;
                form.Items.Item("CLineLbl").Visible = true;
                form.Items.Item("CLineET").Visible = true;
                form.Items.Item("CCodeLbl").Visible = true;
                form.Items.Item("CCodeET").Visible = true;
                form.Items.Item("CQtyLbl").Visible = true;
                form.Items.Item("CQtyET").Visible = true;
            }
            catch (Exception ex)
            {
                // Errors are logged and shown to the user but not rethrown, so form loading
                // continues.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        // Shows the manufacturing order rows for one component line, optionally limited to one
        // routing.
        public static bool FillTheForm(Form form, IManufacturingOrder udo, ManufacturingComponentType componentType, decimal componentFullQuantity, int baseLine, string routingCode)
        {
            // An empty code or "0" disables the routing filter, so routingCode "0" lists the
            // component's rows for every routing.
            bool routingIsNotSelected = string.IsNullOrEmpty(routingCode) || routingCode == "0";
            // Keeps rows whose item type and base line match the component and, when a routing was
            // given, whose routing code matches too.
            var inputOutputRows = udo.RoutingOperationInputOutput
                .Where(x => x.U_ItemType == componentType && x.U_BaseLine == baseLine && (routingIsNotSelected || x.U_RtgCode == routingCode)).ToList();
            // Returns false before freezing or changing the form.
            if (inputOutputRows == null || inputOutputRows.Count == 0)
            {
                return false;
            }

            try
            {
                form.Freeze(true);

                var userDataSources = form.DataSources.UserDataSources;

                // The filter fixes type and base line for all rows, so the first row supplies the
                // header values, including the item code.
                userDataSources.Item("CompType").Value = inputOutputRows[0].U_ItemType.ToString();
                userDataSources.Item("CompLine").Value = inputOutputRows[0].U_BaseLine.ToString();
                userDataSources.Item("CompCode").Value = inputOutputRows[0].U_ItemCode;
                // The decimal quantity is converted to double and then formatted for the UI field.
                userDataSources.Item("TotalQty").ValueEx = DoubleConverter.Converter.ConvertToUIDot((double)componentFullQuantity);

                Grid oGrid = (Grid)form.Items.Item("OprGrid").Specific;
                var LinesBind = oGrid.DataTable;
                // Clearing first makes each call replace the grid contents instead of appending to
                // them.
                LinesBind.Rows.Clear();
                // Counts only rows actually written, so grid indices stay contiguous: filled,
                // unfilled, filled rows land at indices 0 and 1.
                var currentLine = 0;

                foreach (var inputOutputLine in inputOutputRows)
                {
                    // Rows that are not filled are skipped and get no grid row.
                    if ((inputOutputLine as ManufacturingOrderRoutingOperationInputOutput).IsRowFilled())
                    {
                        // Finds the routing operation with the same routing code and routing
                        // operation code; the first match wins.
                        var operation = udo.RoutingOperations.FirstOrDefault(x => x.U_RtgCode == inputOutputLine.U_RtgCode && x.U_RtgOprCode == inputOutputLine.U_RtgOprCode);

                        LinesBind.Rows.Add(1);
                        LinesBind.SetValue("Routing", currentLine, inputOutputLine.U_RtgCode);
                        LinesBind.SetValue("RtgOprCode", currentLine, inputOutputLine.U_RtgOprCode);
                        LinesBind.SetValue("OprCode", currentLine, inputOutputLine.U_OprCode);
                        LinesBind.SetValue("Quantity", currentLine, inputOutputLine.U_Quantity);
                        LinesBind.SetValue("Ratio", currentLine, inputOutputLine.U_Ratio);
                        LinesBind.SetValue("Direct", currentLine, inputOutputLine.U_Direction.ToString());
                        LinesBind.SetValue("IOOPRCode", currentLine, inputOutputLine.U_IOOprCode);
                        // Without a matching operation, Sequence and OprLine keep the new row's
                        // default values.
                        if (operation != null)
                        {
                            LinesBind.SetValue("Sequence", currentLine, operation.U_OprSequence);
                            LinesBind.SetValue("OprLine", currentLine, operation.U_LineNum);
                        }
                        currentLine++;
                    }
                }

                // Counts distinct routing codes over all filtered rows, including unfilled ones:
                // R1, R1 gives true, while R1, R2 gives false.
                var oneRouting = inputOutputRows.Select(x => x.U_RtgCode).Distinct().Count() == 1;

                var quantityCol = ((EditTextColumn)oGrid.Columns.Item("Quantity"));
                // With several routings, Quantity and Ratio become read-only and lose their
                // totals; with one routing, both are editable and summed.
                quantityCol.Editable = oneRouting;
                quantityCol.ColumnSetting.SumType = oneRouting ? BoColumnSumType.bst_Auto : BoColumnSumType.bst_None;

                var ratioCol = ((EditTextColumn)oGrid.Columns.Item("Ratio"));
                ratioCol.Editable = oneRouting;
                ratioCol.ColumnSetting.SumType = oneRouting ? BoColumnSumType.bst_Auto : BoColumnSumType.bst_None;

                // Groups the grid rows at the first collapse level.
                oGrid.CollapseLevel = 1;

                return true;
            }
            catch (Exception ex)
            {
                // The error is registered with a dialog and the caller sees false.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return false;
            }
            finally
            {
                // Always unfreezes, so the form redraws even after a failure.
                form.Freeze(false);
            }
        }

        // Bill of materials version of the filtering overload; the filter, header values, row
        // building and column locking match the manufacturing order one.
        public static bool FillTheForm(Form form, IBillOfMaterial udo, ManufacturingComponentType componentType, decimal componentFullQuantity, int baseLine, string routingCode)
        {
            // An empty code or "0" means every routing of the component line is listed.
            bool routingIsNotSelected = string.IsNullOrEmpty(routingCode) || routingCode == "0";
            var inputOutputRows = udo.RoutingsOperationInputOutput
                .Where(x => x.U_ItemType == componentType && x.U_BaseLine == baseLine && (routingIsNotSelected || x.U_RtgCode == routingCode))
                .ToList();
            // With no matching rows, returns false and leaves the form as it was.
            if (inputOutputRows == null || inputOutputRows.Count == 0)
            {
                return false;
            }

            try
            {
                form.Freeze(true);

                var userDataSources = form.DataSources.UserDataSources;

                userDataSources.Item("CompType").Value = inputOutputRows[0].U_ItemType.ToString();
                userDataSources.Item("CompLine").Value = inputOutputRows[0].U_BaseLine.ToString();
                userDataSources.Item("CompCode").Value = inputOutputRows[0].U_ItemCode;
                // Converts the decimal total to double for the UI dot format.
                userDataSources.Item("TotalQty").ValueEx = DoubleConverter.Converter.ConvertToUIDot((double)componentFullQuantity);

                Grid oGrid = (Grid)form.Items.Item("OprGrid").Specific;
                var LinesBind = oGrid.DataTable;
                // Drops earlier rows so the grid shows only this component's operations.
                LinesBind.Rows.Clear();
                var currentLine = 0;

                foreach (var inputOutputLine in inputOutputRows)
                {
                    // Unfilled bill of materials rows are skipped without using a grid index.
                    if ((inputOutputLine as BillOfMaterialRoutingOperationInputOutput).IsRowFilled())
                    {
                        // Matches on both routing code and routing operation code to get sequence
                        // and line number.
                        var operation = udo.RoutingOperations.FirstOrDefault(x => x.U_RtgCode == inputOutputLine.U_RtgCode && x.U_RtgOprCode == inputOutputLine.U_RtgOprCode);

                        LinesBind.Rows.Add(1);
                        LinesBind.SetValue("Routing", currentLine, inputOutputLine.U_RtgCode);
                        LinesBind.SetValue("RtgOprCode", currentLine, inputOutputLine.U_RtgOprCode);
                        LinesBind.SetValue("OprCode", currentLine, inputOutputLine.U_OprCode);
                        LinesBind.SetValue("Quantity", currentLine, inputOutputLine.U_Quantity);
                        LinesBind.SetValue("Ratio", currentLine, inputOutputLine.U_Ratio);
                        LinesBind.SetValue("Direct", currentLine, inputOutputLine.U_Direction.ToString());
                        LinesBind.SetValue("IOOPRCode", currentLine, inputOutputLine.U_IOOprCode);
                        if (operation != null)
                        {
                            LinesBind.SetValue("Sequence", currentLine, operation.U_OprSequence);
                            LinesBind.SetValue("OprLine", currentLine, operation.U_LineNum);
                        }
                        currentLine++;
                    }
                }

                // Quantity and Ratio stay editable and summed only when exactly one distinct
                // routing code is present.
                var oneRouting = inputOutputRows.Select(x => x.U_RtgCode).Distinct().Count() == 1;

                var quantityCol = ((EditTextColumn)oGrid.Columns.Item("Quantity"));
                quantityCol.Editable = oneRouting;
                quantityCol.ColumnSetting.SumType = oneRouting ? BoColumnSumType.bst_Auto : BoColumnSumType.bst_None;

                var ratioCol = ((EditTextColumn)oGrid.Columns.Item("Ratio"));
                ratioCol.Editable = oneRouting;
                ratioCol.ColumnSetting.SumType = oneRouting ? BoColumnSumType.bst_Auto : BoColumnSumType.bst_None;

                // Grid rows are grouped at the first level, as in the manufacturing order
                // overload.
                oGrid.CollapseLevel = 1;

                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return false;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        // Takes input/output rows already chosen by the caller; no filtering is done, and the
        // total is already a double.
        public static bool FillTheForm(Form form, IManufacturingOrder udo,
                                       List<IManufacturingOrderRoutingOperationInputOutput> inputOutputItems,
                                       double componentFullQuantity)
        {
            // A null or empty list returns false without touching the form.
            if (inputOutputItems == null || inputOutputItems.Count == 0)
            {
                return false;
            }

            try
            {
                form.Freeze(true);
                UserDataSources uds = form.DataSources.UserDataSources;
                // Header values come from the first item, so the caller's list should belong to a
                // single component.
                uds.Item("CompType").Value = inputOutputItems[0].U_ItemType.ToString();
                uds.Item("CompLine").Value = inputOutputItems[0].U_BaseLine.ToString();
                uds.Item("CompCode").Value = inputOutputItems[0].U_ItemCode;
                uds.Item("TotalQty").ValueEx = DoubleConverter.Converter.ConvertToUIDot(componentFullQuantity);

                // The grid's own data table is filled, reached through the OprGrid item.
                DataTable dt = (form.Items.Item("OprGrid").Specific as Grid).DataTable;
                dt.Rows.Clear();

                int rowIndex = 0;
                foreach (var inputOutputLine in inputOutputItems)
                {
                    // Only filled rows are written; rowIndex advances just for them.
                    if ((inputOutputLine as ManufacturingOrderRoutingOperationInputOutput).IsRowFilled())
                    {
                        // A missing operation leaves Sequence and OprLine at their defaults for
                        // that row.
                        IManufacturingOrderRoutingOperations operations = udo.RoutingOperations.FirstOrDefault(x =>
                            (x.U_RtgCode == inputOutputLine.U_RtgCode) && (x.U_RtgOprCode == inputOutputLine.U_RtgOprCode));

                        dt.Rows.Add(1);
                        dt.SetValue("Routing", rowIndex, inputOutputLine.U_RtgCode);
                        dt.SetValue("RtgOprCode", rowIndex, inputOutputLine.U_RtgOprCode);
                        dt.SetValue("OprCode", rowIndex, inputOutputLine.U_OprCode);
                        dt.SetValue("Quantity", rowIndex, inputOutputLine.U_Quantity);
                        dt.SetValue("Ratio", rowIndex, inputOutputLine.U_Ratio);
                        dt.SetValue("Direct", rowIndex, inputOutputLine.U_Direction.ToString());
                        dt.SetValue("IOOPRCode", rowIndex, inputOutputLine.U_IOOprCode);
                        // Column editability, totals and grouping are not set here, so whatever an
                        // earlier call or InitializeForm left stays in effect.
                        if (operations != null)
                        {
                            dt.SetValue("Sequence", rowIndex, operations.U_OprSequence);
                            dt.SetValue("OprLine", rowIndex, operations.U_LineNum);
                        }
                        rowIndex++;
                    }
                }
            }
            catch (Exception exception)
            {
                // Failures are registered with a dialog and reported as false.
                ExceptionHandler.RegisterError(exception.Message, showDialog: true, ex: exception);
                return false;
            }
            finally
            {
                form.Freeze(false);
            }

            // Reached only when no exception was caught; true even if every row was unfilled and
            // the grid is empty.
            return true;
        }

        // Bill of materials counterpart of the list overload; it works the same way over bill of
        // materials rows.
        public static bool FillTheForm(Form form, IBillOfMaterial udo,
                                       List<IBillOfMaterialRoutingOperationInputOutput> inputOutputItems,
                                       double componentFullQuantity)
        {
            // Returns false for a null or empty list before freezing the form.
            if (inputOutputItems == null || inputOutputItems.Count == 0)
            {
                return false;
            }

            try
            {
                form.Freeze(true);
                UserDataSources uds = form.DataSources.UserDataSources;
                uds.Item("CompType").Value = inputOutputItems[0].U_ItemType.ToString();
                uds.Item("CompLine").Value = inputOutputItems[0].U_BaseLine.ToString();
                uds.Item("CompCode").Value = inputOutputItems[0].U_ItemCode;
                uds.Item("TotalQty").ValueEx = DoubleConverter.Converter.ConvertToUIDot(componentFullQuantity);

                DataTable dt = (form.Items.Item("OprGrid").Specific as Grid).DataTable;
                dt.Rows.Clear();

                int rowIndex = 0;
                foreach (var inputOutputLine in inputOutputItems)
                {
                    // Each item is cast to the bill of materials row type to check whether it is
                    // filled.
                    if ((inputOutputLine as BillOfMaterialRoutingOperationInputOutput).IsRowFilled())
                    {
                        // The first operation with matching routing and routing operation codes
                        // supplies sequence and line number.
                        IBillOfMaterialRoutingOperations operations =
                            udo.RoutingOperations.FirstOrDefault(x => (x.U_RtgCode == inputOutputLine.U_RtgCode) && (x.U_RtgOprCode == inputOutputLine.U_RtgOprCode));

                        dt.Rows.Add(1);
                        dt.SetValue("Routing", rowIndex, inputOutputLine.U_RtgCode);
                        dt.SetValue("RtgOprCode", rowIndex, inputOutputLine.U_RtgOprCode);
                        dt.SetValue("OprCode", rowIndex, inputOutputLine.U_OprCode);
                        dt.SetValue("Quantity", rowIndex, inputOutputLine.U_Quantity);
                        dt.SetValue("Ratio", rowIndex, inputOutputLine.U_Ratio);
                        dt.SetValue("Direct", rowIndex, inputOutputLine.U_Direction.ToString());
                        dt.SetValue("IOOPRCode", rowIndex, inputOutputLine.U_IOOprCode);
                        if (operations != null)
                        {
                            dt.SetValue("Sequence", rowIndex, operations.U_OprSequence);
                            dt.SetValue("OprLine", rowIndex, operations.U_LineNum);
                        }
                        rowIndex++;
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.RegisterError(exception.Message, showDialog: true, ex: exception);
                return false;
            }
            finally
            {
                // Unfreezes in every case, including after a caught exception.
                form.Freeze(false);
            }

            return true;
        }
    }
}
