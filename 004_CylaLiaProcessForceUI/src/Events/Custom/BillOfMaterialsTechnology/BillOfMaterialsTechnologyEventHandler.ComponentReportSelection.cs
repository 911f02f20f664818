/*
 * Opens a component report form listing all operations for a BOM component, and writes an
 * operation picked in a data selector back into the technology grid. The report form is loaded,
 * marked as BOM-based and filled, then given resources keyed by its unique ID so later handlers
 * can find the parent form, BOM object, grid and edited row. When a selection finishes on the
 * technology form, the chosen operation's code, line and phantom BOM code go into the edited grid
 * row, and the overlay sequence is recomputed.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderOperationBind;
using CylaLia.ProcessForce.UI.Forms.Custom.UdoSupport.Grid;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Failures are reported through ExceptionHandler and not rethrown, so the caller cannot
        /// tell whether the form opened.
        /// </summary>
        private static void OpenAllOperationsForComponentReport(string parentFormId, decimal fullQuantity, string gridId, int dtrow, IBillOfMaterial udo, int ioOprCode, int baseLine, ManufacturingComponentType manufacturingComponentType, string routingCode)
        {
            try
            {
                var form = FormDispatcher.Dispatch("DORBEFEN_MOOBREP").LoadForm(null);
                form.DataSources.UserDataSources.Item("MOorBOM").Value = "BOM";
                ManufacturingOrderOperationBindAllOperationForComponentForm.FillTheForm(form, udo, manufacturingComponentType, fullQuantity, baseLine, routingCode);
                // Resources are keyed by the new form's UniqueID, so they can only be set after
                // LoadForm has created the form.
                FormDataHolder.SetResource(form.UniqueID, "parentForm", parentFormId);
                FormDataHolder.SetResource(form.UniqueID, "BOM", udo);
                FormDataHolder.SetResource(form.UniqueID, "gridId", gridId);
                FormDataHolder.SetResource(form.UniqueID, "editedRowGrid", dtrow);
                FormDataHolder.SetResource(form.UniqueID, "ioOprCode", ioOprCode);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs.MasterFormTypeEx == "DORBEFEN_OBOMTech")
            {
                // Only the first selection entry is used; an entry with no value leaves the form
                // untouched.
                var selectedRows = evargs.Values.FirstOrDefault();
                if (selectedRows.Value != null)
                {
                    var sboapplication = ConnectionHolder.Application;
                    var form = sboapplication.Forms.Item(FormUID);
                    try
                    {
                        form.Freeze(true);
                        // Switching from OK to update mode makes the client treat the grid edit as
                        // a change to save.
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        var ioCode = selectedRows.Value["U_OprCode"];
                        var ioLine = selectedRows.Value["U_LineNum"];
                        var ioOperationType = selectedRows.Value["U_PhantomBOMCode"];

                        var grid = (Grid)form.Items.Item(evargs.ItemUID).Specific;
                        // The event row is a grid row, so it is mapped to its data table row
                        // before writing.
                        var dtRow = grid.GetDataTableRowIndex(evargs.Row);
                        grid.DataTable.SetValue("U_OprOverlayCode", dtRow, ioCode);
                        grid.DataTable.SetValue("U_OprOverlayId", dtRow, ioLine);
                        grid.DataTable.SetValue("U_PhantomBOMCode", dtRow, ioOperationType);
                        // Recomputes the overlay sequence from the whole data table, which now
                        // holds this row's new overlay values.
                        FillDynamiclyOperationOverlaySequence(grid.DataTable);
                    }
                    finally
                    {
                        // Unfreezing in finally keeps the form from staying frozen if any step
                        // throws.
                        form.Freeze(false);
                    }
                }
            }
        }
    }
}
