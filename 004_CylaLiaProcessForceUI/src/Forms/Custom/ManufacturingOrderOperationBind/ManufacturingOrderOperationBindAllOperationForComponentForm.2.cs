/*
 * Sets up a dialog that lists every routing operation one component is bound to. InitializeForm
 * turns on automatic totals for Quantity and Ratio in OprGrid, adds one row to "Data" and shows
 * the component header fields. It reports its errors in a dialog instead of throwing them. The two
 * static FillTheForm overloads, one for a manufacturing order and one for a bill of materials, do
 * the same work. They write the component header and total quantity into user data sources, then
 * rebuild the grid with one row per filled input/output line, adding the operation's sequence and
 * line number when a matching routing operation exists. Both return false on empty input or on an
 * error.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools.Converters;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderOperationBind
{
    [LoadForm("UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindAllOperationForComponentForm.xml", new string[] { "DORBEFEN_MOOBREP" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Base)]
    public class ManufacturingOrderOperationBindAllOperationForComponentForm : AbstractFormInitializer
    {
        public ManufacturingOrderOperationBindAllOperationForComponentForm(Application application) : base(application)
        {
        }
        public override void InitializeForm(Form form)
        {
            try
            {
                DataTable dt = form.DataSources.DataTables.Item("Data");

                Item oprGridItem = form.Items.Item("OprGrid");
                Grid oprGrid = oprGridItem.Specific as Grid;

                (oprGrid.Columns.Item("Quantity") as EditTextColumn).ColumnSetting.SumType = BoColumnSumType.bst_Auto;
                (oprGrid.Columns.Item("Ratio") as EditTextColumn).ColumnSetting.SumType = BoColumnSumType.bst_Auto;

                // Binds the form settings to the operation grid.
                form.Settings.MatrixUID = "OprGrid";

                dt.Rows.Add(1);
                // The component header labels and edit boxes are made visible here.
                form.Items.Item("CTypeLbl").Visible = true;
                form.Items.Item("CTypeET").Visible = true;
                form.Items.Item("CLineLbl").Visible = true;
                form.Items.Item("CLineET").Visible = true;
                form.Items.Item("CCodeLbl").Visible = true;
                form.Items.Item("CCodeET").Visible = true;
                form.Items.Item("CQtyLbl").Visible = true;
                form.Items.Item("CQtyET").Visible = true;
            }
            catch (Exception e)
            {
                // The error is shown and not rethrown, so the form may stay partly configured.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, showDialog: true, ex: e);
            }
        }
        // Returns false without touching the form when the list is null or empty. The header
        // fields are taken from element 0 only, whether or not that line passes the filled check
        // below.
        public static bool FillTheForm(Form form, IManufacturingOrder udo,
                                       List<IManufacturingOrderRoutingOperationInputOutput> inputOutputItems,
                                       double componentFullQuantity)
        {
            if (inputOutputItems == null || inputOutputItems.Count == 0)
            {
                return false;
            }

            try
            {
                // From here on, the finally block unfreezes the form on every path, including the
                // error path.
                form.Freeze(true);
                UserDataSources uds = form.DataSources.UserDataSources;
                uds.Item("CompType").Value = inputOutputItems[0].U_ItemType.ToString();
                uds.Item("CompLine").Value = inputOutputItems[0].U_BaseLine.ToString();
                uds.Item("CompCode").Value = inputOutputItems[0].U_ItemCode;
                // The total quantity is written through ValueEx as a string in the UI dot format.
                uds.Item("TotalQty").ValueEx = DoubleConverter.Converter.ConvertToUIDot(componentFullQuantity);

                DataTable dt = (form.Items.Item("OprGrid").Specific as Grid).DataTable;
                // Any rows from a previous fill are discarded before the rebuild.
                dt.Rows.Clear();

                // rowIndex counts only the lines written, not the loop position. For example,
                // lines [filled, unfilled, filled] produce grid rows 0 and 1.
                int rowIndex = 0;
                foreach (var inputOutputLine in inputOutputItems)
                {
                    if ((inputOutputLine as ManufacturingOrderRoutingOperationInputOutput).IsRowFilled())
                    {
                        // Picks the first routing operation whose routing code and routing
                        // operation code both equal the line's, or null if none does.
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
                        // With no match, Sequence and OprLine keep the defaults of the new row.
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
                // Rows written before the failure stay in the grid, and false is returned.
                ExceptionHandler.RegisterError(exception.Message, showDialog: true, ex: exception);
                return false;
            }
            finally
            {
                form.Freeze(false);
            }

            return true;
        }

        // Same steps as the manufacturing order overload, but the lines and routing operations
        // come from a bill of materials.
        public static bool FillTheForm(Form form, IBillOfMaterial udo,
                                       List<IBillOfMaterialRoutingOperationInputOutput> inputOutputItems,
                                       double componentFullQuantity)
        {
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
                    // Lines that fail the filled check get no grid row and do not advance
                    // rowIndex.
                    if ((inputOutputLine as BillOfMaterialRoutingOperationInputOutput).IsRowFilled())
                    {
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
                // The partial grid stays as written, and the caller gets false.
                return false;
            }
            finally
            {
                form.Freeze(false);
            }

            return true;
        }
    }
}
