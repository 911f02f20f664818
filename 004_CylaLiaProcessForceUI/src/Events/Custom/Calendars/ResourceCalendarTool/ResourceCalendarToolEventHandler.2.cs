/*
 * Handles UI events for one form type: the user picks a calendar template and fills a matrix of
 * resources, and the update button passes the template key and the checked resource codes to a
 * ResourceCalendarUpdater. The matrix is backed by the "Resources" data table, which is the shared
 * state; handlers flush the matrix into it, edit the table, then reload the matrix.
 * Choose-from-list results fill rows and keep a trailing empty row, and the picker handler gives
 * that last row a multi-select list. The update runs only after ValidateData passes, and errors
 * are registered and shown on the status bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar.Updater;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendarTool
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent and the helpers compare
    /// against.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCalTool")]
    internal class ResourceCalendarToolEventHandler : ApplicationItemEvent
    {
        public ResourceCalendarToolEventHandler()
            : base() { }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The template link opens the template master data form by the stored database
                // key, not the displayed code; bubbling is turned off even when no template is
                // chosen.
                if (itemEvent.ItemUID == "TmpCodLnk")
                {
                    var tmpCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("TmpDbCode").ValueEx;
                    if (!string.IsNullOrEmpty(tmpCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_CLTMP", tmpCode, ObjectTypes.CalendarTemplate, false);
                    }
                    this.SetBubbleEvent(false);
                }

                // Row 0 is the column header, so clicking the IsChecked header toggles the whole
                // column.
                if (itemEvent.ItemUID == "Resources"
                    && itemEvent.ColUID == "IsChecked" && itemEvent.Row == 0)
                {
                    var form = itemEvent.CurrentForm;
                    var matrixDt = form.DataSources.DataTables.Item("Resources");
                    var matrix = form.Items.Item("Resources").Specific as SAPbouiCOM.Matrix;
                    // Flushing first puts on-screen checkbox edits into the data table, so
                    // GetCheckingStatus sees the current state.
                    matrix.FlushToDataSource();

                    // If every row is checked, all are cleared; otherwise all are set. Example:
                    // rows Y, N, Y give false, so all three become Y. The trailing empty row is
                    // also checked, but GetResources and ValidateData skip rows with no RscCode.
                    if (GetCheckingStatus(matrixDt, "IsChecked"))
                    {
                        for (int i = 0; i < matrixDt.Rows.Count; i++)
                        {
                            matrixDt.SetValue("IsChecked", i, "N");
                        }
                    }
                    else
                    {
                        for (int i = 0; i < matrixDt.Rows.Count; i++)
                        {
                            matrixDt.SetValue("IsChecked", i, "Y");
                        }
                    }
                    matrix.LoadFromDataSourceEx(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // ValidateData runs first and stops the update when no template or no checked
                // resource with a code is present.
                if (itemEvent.ItemUID == "UpdateBtn" && ValidateData(FormUID))
                {
                    var form = itemEvent.CurrentForm;
                    var tmpDbCode = form.DataSources.UserDataSources.Item("TmpDbCode").ValueEx;

                    try
                    {
                        // The form is frozen during the update and the matrix reload; the finally
                        // block unfreezes it even if the updater throws.
                        form.Freeze(true);
                        ResourceCalendarUpdater updater =
                            new ResourceCalendarUpdater(string.Empty, tmpDbCode, this.GetResources(FormUID));
                        // Update returns false on a handled failure, whose text is read from
                        // ErrorMessage; thrown exceptions go to the inner catch instead.
                        if (updater.Update())
                            StatusBarTools.DisplayMessage("DORBEFEN_ResourceCalendarTool_UpdateHasFinished");
                        else
                            StatusBarTools.DisplayMessage("DORBEFEN_ResourceCalendarTool_UpdateHasFailedError", updater.ErrorMessage);

                        // All checkboxes are cleared after the update, whether it succeeded or
                        // failed.
                        var matrixDt = form.DataSources.DataTables.Item("Resources");
                        for (int i = 0; i < matrixDt.Rows.Count; i++)
                        {
                            matrixDt.SetValue("IsChecked", i, "N");
                        }
                        var matrix = form.Items.Item("Resources").Specific as SAPbouiCOM.Matrix;
                        matrix.LoadFromDataSourceEx(false);
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ResourceCalendarTool_UpdateHasFailedException", ex.Message);
                    }
                    finally { form.Freeze(false); }
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "Resources" && itemEvent.ColUID == "RscCode")
                {
                    var dt = itemEvent.CurrentForm.DataSources.DataTables.Item("Resources");
                    // Matrix rows are 1-based and data table rows 0-based, so clicking matrix row
                    // 3 of a 3-row table reads index 2.
                    if (dt.Rows.Count >= itemEvent.Row)
                    {
                        // The link opens the resource by its database key (RscDbCode), not by the
                        // RscCode shown in the clicked column.
                        string id = dt.GetValue("RscDbCode", itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(id))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_12", id, ObjectTypes.Resource, false);
                        }
                    }
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "Resources" && itemEvent.ColUID == "RscCode")
            {
                var matrixDt = form.DataSources.DataTables.Item("Resources");
                var matrix = form.Items.Item("Resources").Specific as SAPbouiCOM.Matrix;
                matrix.FlushToDataSource();

                var column = matrix.Columns.Item("RscCode");
                // The last matrix row is the empty trailing row, so it gets the multi-select list,
                // which can append several resources. Example: with 4 table rows, the picker on
                // row 4 uses CFL_ResourceMulti, and on row 2 CFL_Resource, which replaces only
                // that row.
                if (itemEvent.Row == matrixDt.Rows.Count)
                {
                    column.ChooseFromListUID = "CFL_ResourceMulti";
                }
                else
                {
                    column.ChooseFromListUID = "CFL_Resource";
                }
                column.ChooseFromListAlias = "U_RscCode";
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cfl = itemEvent.CFL_Event;

            // Nothing happens when the list was cancelled or returned no rows.
            if (cfl != null && cfl.SelectedObjects != null && cfl.SelectedObjects.Rows.Count > 0)
            {
                try
                {
                    if (cfl.ChooseFromListUID == "CFL_CalendarTemplate")
                    {
                        // The template's database key goes into TmpDbCode, which the link button,
                        // ValidateData and the updater read; the other two fields take its code
                        // and name.
                        form.DataSources.UserDataSources.Item("TmpDbCode").ValueEx = cfl.SelectedObjects.GetValue("Code", 0);
                        form.DataSources.UserDataSources.Item("TmpCode").ValueEx = cfl.SelectedObjects.GetValue("U_TemplateCode", 0);
                        form.DataSources.UserDataSources.Item("TmpName").ValueEx = cfl.SelectedObjects.GetValue("U_TemplateName", 0);
                    }
                    else if (cfl.ChooseFromListUID == "CFL_Resource"
                        || cfl.ChooseFromListUID == "CFL_ResourceMulti")
                    {
                        var matrix = form.Items.Item("Resources").Specific as SAPbouiCOM.Matrix;
                        matrix.FlushToDataSource();

                        var matrixDt = form.DataSources.DataTables.Item("Resources");
                        // Selected objects are written starting at the clicked row, one table row
                        // each, and every written row is checked.
                        for (int i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                        {
                            matrixDt.SetValue("IsChecked", itemEvent.Row - 1 + i, "Y");
                            matrixDt.SetValue("RscDbCode", itemEvent.Row - 1 + i, cfl.SelectedObjects.GetValue("Code", i));
                            matrixDt.SetValue("RscCode", itemEvent.Row - 1 + i, cfl.SelectedObjects.GetValue("U_RscCode", i));
                            matrixDt.SetValue("RscName", itemEvent.Row - 1 + i, cfl.SelectedObjects.GetValue("U_RscName", i));
                            // A group lookup failure throws out of this loop, and the outer catch
                            // registers it; rows written before it stay in the table but are not
                            // reloaded into the matrix.
                            matrixDt.SetValue("RscGrpName", itemEvent.Row - 1 + i, this.GetResourceGroupName(cfl.SelectedObjects.GetValue("U_RscGrpCode", i)));
                            // When the row being written is the last one, a new row is appended
                            // and numbered, so a blank trailing row always remains. Example: Row 3
                            // in a 3-row table with 2 selections: i=0 fills index 2 and adds index
                            // 3 with RowNo 4; i=1 fills index 3 and adds index 4 with RowNo 5.
                            if (itemEvent.Row + i == matrixDt.Rows.Count)
                            {
                                matrixDt.Rows.Add(1);
                                matrixDt.SetValue("RowNo", itemEvent.Row + i, itemEvent.Row + 1 + i);
                            }
                        }
                        matrix.LoadFromDataSourceEx(false);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage(ex.Message);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from the resource calendar tool form are routed to this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_RscCalTool";
        }

        /// <summary>
        /// Returns an empty string without a lookup when the resource has no group code, and wraps
        /// a lookup failure in an exception whose message names the failure.
        /// </summary>
        private string GetResourceGroupName(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return "";
            }

            try
            {
                return ItemUtils.Technology.GetResourceGroupName(string.Empty, code);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Resource Name could not be retrieved: {0}", ex.Message), ex);
            }
        }

        /// <summary>
        /// Collects the RscCode values of checked rows, skipping rows with an empty code such as
        /// the trailing row; any other form type gives an empty list.
        /// </summary>
        private List<string> GetResources(string formUid)
        {
            var form = ConnectionHolder.Application.Forms.Item(formUid);

            if (form.TypeEx != "DORBEFEN_RscCalTool")
            {
                return new List<string>();
            }

            var matrix = form.Items.Item("Resources").Specific as SAPbouiCOM.Matrix;
            matrix.FlushToDataSource();

            var matrixDt = form.DataSources.DataTables.Item("Resources");
            var dbCodes = new List<string>();
            for (int i = 0; i < matrixDt.Rows.Count; i++)
            {
                if (matrixDt.GetValue("IsChecked", i) == "Y")
                {
                    string rscCode = matrixDt.GetValue("RscCode", i);
                    if (!string.IsNullOrEmpty(rscCode))
                    {
                        dbCodes.Add(rscCode);
                    }
                }
            }
            return dbCodes;
        }

        /// <summary>
        /// Returns false for a foreign form, for no selected template, or for no checked row with a
        /// resource code, and shows a status message in the last two cases.
        /// </summary>
        private bool ValidateData(string formUid)
        {
            var form = ConnectionHolder.Application.Forms.Item(formUid);

            if (form.TypeEx != "DORBEFEN_RscCalTool")
            {
                return false;
            }

            var tmpDbCode = form.DataSources.UserDataSources.Item("TmpDbCode").ValueEx;
            if (string.IsNullOrEmpty(tmpDbCode))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_ResourceCalendarTool_NoTemplateIsSelectedError");
                this.SetBubbleEvent(false);
                return false;
            }

            var matrix = form.Items.Item("Resources").Specific as SAPbouiCOM.Matrix;
            matrix.FlushToDataSource();

            var matrixDt = form.DataSources.DataTables.Item("Resources");
            // Counts rows using the same rule as GetResources, so a true result means the updater
            // receives at least one code.
            var counter = 0;
            for (int i = 0; i < matrixDt.Rows.Count; i++)
            {
                if (matrixDt.GetValue("IsChecked", i) == "Y")
                {
                    var rscCode = matrixDt.GetValue("RscCode", i);
                    if (!string.IsNullOrEmpty(rscCode))
                    {
                        counter++;
                    }
                }
            }
            if (counter == 0)
            {
                StatusBarTools.DisplayMessage("DORBEFEN_ResourceCalendarTool_NoResourcesAreSelectedError");
                this.SetBubbleEvent(false);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when every row holds a non-empty value other than "N", so a single
        /// blank or "N" row gives false; an empty table gives true.
        /// </summary>
        private bool GetCheckingStatus(SAPbouiCOM.DataTable data, string checkingColumn)
        {
            var result = true;
            for (int i = 0; i < data.Rows.Count; i++)
            {
                string status = data.GetValue(checkingColumn, i).ToString();
                if (string.IsNullOrEmpty(status) || status == "N")
                {
                    result = false;
                    break;
                }
            }
            return result;
        }
    }
}
