/*
 * Restores a routing form's selections and detail tables after a refresh, and finds a property
 * line inside a routing object. Each restore method freezes the form and re-selects what was
 * chosen before: an operation matrix row, an operation combobox value, or a resource grid row. It
 * then clears the matching form data table and refills it from a DB data source through this
 * partial class's Fill methods. Exceptions are caught and discarded, and the form is unfrozen in
 * finally. The lookup walks the object's property lines by moving its current line.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Routing;
using System;
using System.Linq;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    partial class RoutingHelper
    {
        /// <summary>
        /// Linear scan that returns the index of the first line where all four keys match, or -1
        /// when the object is null or nothing matches.
        /// </summary>
        public static int GetOperationResourcePropertyRowNo(IRouting rtgUdo, string rtgCode, int rtgOprCode, int rtgOprRscCode, string prpCode)
        {
            if (rtgUdo == null)
                return -1;

            for (int i = 0; i < rtgUdo.OperationResourceProperties.Count; i++)
            {
                // The U_ fields read whichever line is current, so the cursor is left on the
                // matched line or on the last line checked.
                rtgUdo.OperationResourceProperties.SetCurrentLine(i);
                if (rtgUdo.OperationResourceProperties.U_RtgCode == rtgCode
                    && rtgUdo.OperationResourceProperties.U_RtgOprCode == rtgOprCode
                    && rtgUdo.OperationResourceProperties.U_RtgOprRscCode == rtgOprRscCode
                    && rtgUdo.OperationResourceProperties.U_PrpCode == prpCode)
                    return i;
            }
            return -1;
        }

        public static void RestoreOperationPropertiesState(SAPbouiCOM.Form form,
            string routingCode, int routingOperationCode, int selectedRow)
        {
            // A row of -1 means no operation row was selected, so the form is left untouched.
            if (selectedRow != -1)
            {
                try
                {
                    form.Freeze(true);
                    DataTable oprPrpDT = form.DataSources.DataTables.Item("OprPrpDT");
                    // The table is emptied before FillOperationPropertiesDataTable adds rows for
                    // the selected routing operation.
                    oprPrpDT.Rows.Clear();
                    SAPbouiCOM.DBDataSource oprPrpSource = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");

                    (form.Items.Item("rtgOprMtx").Specific as SAPbouiCOM.Matrix).SelectRow(selectedRow, true, false);

                    //Restore properties
                    FillOperationPropertiesDataTable(routingCode, routingOperationCode, oprPrpSource, oprPrpDT);
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Runs whether or not the select or fill throws, so a discarded exception does
                    // not leave the form frozen.
                    form.Freeze(false);
                }
            }
        }

        public static void RestoreOperationResourcesState(SAPbouiCOM.Form form, string selectedComboboxIndex)
        {
            // A null or empty value means no operation was chosen, and nothing is restored.
            if (!string.IsNullOrEmpty(selectedComboboxIndex))
            {
                try
                {
                    form.Freeze(true);

                    //Restore state of Select Operation
                    (form.Items.Item("rtgOprCbx").Specific as SAPbouiCOM.ComboBox).Select(selectedComboboxIndex, SAPbouiCOM.BoSearchKey.psk_ByValue);
                }
                catch (Exception)
                {
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public static void RestoreOperationResourcePropertiesState(SAPbouiCOM.Form form,
            string routingCode, int routingOperationCode, int routingOperationResourceCode,
            string selectedComboboxIndex, int selectedRow)
        {
            // Both the combobox value and the resource grid row are required; if either is
            // missing, nothing is restored.
            if (!string.IsNullOrEmpty(selectedComboboxIndex) && selectedRow != -1)
            {
                try
                {
                    form.Freeze(true);

                    //Restore state of Select Operation
                    (form.Items.Item("rtgOprCbx").Specific as SAPbouiCOM.ComboBox).Select(selectedComboboxIndex, SAPbouiCOM.BoSearchKey.psk_ByValue);
                    DataTable oprRscPrpDT = form.DataSources.DataTables.Item("OprRPrDT");
                    // The table is emptied before FillOperationResourcePropertiesDataTable adds
                    // rows for the selected operation resource.
                    oprRscPrpDT.Rows.Clear();
                    SAPbouiCOM.DBDataSource oprRscPrpSource = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                    SAPbouiCOM.Grid oprGrd = form.Items.Item("rtgRscGrd").Specific as SAPbouiCOM.Grid;

                    // The grid is switched to single selection before selectedRow is added to its
                    // selected rows.
                    oprGrd.SelectionMode = BoMatrixSelect.ms_Single;
                    oprGrd.Rows.SelectedRows.Add(selectedRow);

                    //Restore state of OperationResources
                    FillOperationResourcePropertiesDataTable(routingCode, routingOperationCode, routingOperationResourceCode, oprRscPrpSource, oprRscPrpDT);
                }
                catch (Exception)
                {
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }
    }
}
