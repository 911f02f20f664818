/*
 * Handles events of the resource calendar tool form, where the user picks one calendar template
 * and a list of resources and then applies the template to the checked resources. Choose-from-list
 * selections fill the template user data sources and the "Resources" data table. The header
 * checkbox toggles all rows, and pressing UpdateBtn validates the form, collects the checked
 * resource codes and passes them, with the template's database code, to ResourceCalendarUpdater.
 * Handlers call FlushToDataSource before reading the table and LoadFromDataSourceEx after writing
 * it, so the matrix and the table stay in step.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar.Updater;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendarTool
{
    /// <summary>
    /// The same form type string is checked in HandleEvent, GetResources and ValidateData.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCalTool")]
    class ResourceCalendarToolEventHandler : ApplicationItemEvent
    {
        public ResourceCalendarToolEventHandler() : base()
        {
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Bubbling is cancelled even when no template is chosen, so the default link
                // behaviour never runs for this button.
                if (itemEvent.ItemUID == "TmpCodLnk")
                {
                    string templateCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("TmpDbCode").ValueEx;
                    if (!string.IsNullOrEmpty(templateCode)) FormOpener.OpenMasterDataForm("DORBEFEN_CLTMP", templateCode, API.Core.ObjectTypes.ResourceCalendar, false);
                    SetBubbleEvent(false);
                }

                // Row 0 is the column title, so a click on the IsChecked header toggles the whole
                // column.
                if (itemEvent.ItemUID == "Resources"
                    && itemEvent.ColUID == "IsChecked"
                    && itemEvent.Row == 0)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    DataTable results = form.DataSources.DataTables.Item("Resources");
                    Matrix matrix = form.Items.Item("Resources").Specific as Matrix;
                    // Flushing first puts checkbox changes made in the matrix into the table
                    // before GetCheckingStatus reads them.
                    matrix.FlushToDataSource();

                    // If every row is already checked, all rows are cleared; otherwise all are
                    // checked. For example, rows Y, N, Y give false, so all three become Y.
                    if (GetCheckingStatus(results, "IsChecked"))
                    {
                        for (int i = 0; i < results.Rows.Count; i++)
                        {
                            results.SetValue("IsChecked", i, "N");
                        }
                    }
                    else
                    {
                        for (int i = 0; i < results.Rows.Count; i++)
                        {
                            results.SetValue("IsChecked", i, "Y");
                        }
                    }
                    matrix.LoadFromDataSourceEx(false);
                }
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage(ex.Message);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // ValidateData shows its own status bar message when it fails, so nothing more is
                // shown here.
                if (itemEvent.ItemUID == "UpdateBtn" && ValidateData(FormUID))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    string templateCode = form.DataSources.UserDataSources.Item("TmpDbCode").ValueEx;

                    try
                    {
                        // Freezing stops redraws during the update and the table rewrite, and the
                        // finally block unfreezes the form even if the update throws.
                        form.Freeze(true);

                        // GetResources flushes the matrix again and returns only checked rows that
                        // have a non-empty RscCode.
                        ResourceCalendarUpdater updater = new ResourceCalendarUpdater("", templateCode, GetResources(FormUID));
                        if (updater.Update())
                            Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ResourceCalendarTool_UpdateHasFinished");
                        else
                            Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ResourceCalendarTool_UpdateHasFailedError", updater.ErrorMessage);
                        //Reset resource selection matrix
                        var res = form.DataSources.DataTables.Item("Resources");                        
                        // Every row is unchecked after the update, whether it succeeded or failed;
                        // only an exception skips this reset.
                        for (int i = 0; i < res.Rows.Count; i++)
                        {
                            res.SetValue("IsChecked", i, "N");
                        }

                        Matrix matrix = form.Items.Item("Resources").Specific as Matrix;
                        matrix.LoadFromDataSourceEx(false);
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from the update are shown on the status bar here and do not
                        // reach the outer catch that registers errors.
                        Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ResourceCalendarTool_UpdateHasFailedException", ex.Message);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// The link arrow in the RscCode column opens the resource master data form for that row.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "Resources"
                    && itemEvent.ColUID == "RscCode")
                {
                    DataTable data = itemEvent.CurrentForm.DataSources.DataTables.Item("Resources");

                    // Matrix rows are 1-based and table rows 0-based, so matrix row 3 reads table
                    // index 2; the check keeps Row - 1 inside the table.
                    if (data.Rows.Count >= itemEvent.Row)
                    {
                        string resourceDbCode = data.GetValue("RscDbCode", itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(resourceDbCode)) FormOpener.OpenMasterDataForm("DORBEFEN_12", resourceDbCode, API.Core.ObjectTypes.Resource, false);
                    }

                    // Bubbling is cancelled whether or not a form was opened.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage(ex.Message);
            }
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "Resources"
                && itemEvent.ColUID == "RscCode")
            {
                DataTable data = form.DataSources.DataTables.Item("Resources");

                Matrix mtx = form.Items.Item("Resources").Specific as Matrix;
                mtx.FlushToDataSource();
                Column column = mtx.Columns.Item("RscCode");
                // On the last row, which is the row for new entries, the multi-select list is used
                // so several resources can be added at once; on any other row a single-select list
                // replaces just that row.
                if (itemEvent.Row == data.Rows.Count)
                    column.ChooseFromListUID = "CFL_ResourceMulti";
                else
                    column.ChooseFromListUID = "CFL_Resource";
                column.ChooseFromListAlias = "U_RscCode";
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            ChooseFromListEvent CFL_Event = itemEvent.CFL_Event;
            // A cancelled or empty selection leaves the form unchanged.
            if (CFL_Event != null && CFL_Event.SelectedObjects != null && CFL_Event.SelectedObjects.Rows.Count > 0)
            {
                try
                {
                    if (CFL_Event.ChooseFromListUID == "CFL_CalendarTemplate")
                    {
                        // Code is stored as TmpDbCode, which the link button, ValidateData and the
                        // updater read; TmpCode and TmpName are stored alongside it.
                        form.DataSources.UserDataSources.Item("TmpDbCode").ValueEx = CFL_Event.SelectedObjects.GetValue("Code", 0);
                        form.DataSources.UserDataSources.Item("TmpCode").ValueEx = CFL_Event.SelectedObjects.GetValue("U_TemplateCode", 0);
                        form.DataSources.UserDataSources.Item("TmpName").ValueEx = CFL_Event.SelectedObjects.GetValue("U_TemplateName", 0);
                    }
                    else if (CFL_Event.ChooseFromListUID == "CFL_Resource" || CFL_Event.ChooseFromListUID == "CFL_ResourceMulti")
                    {
                        Matrix matrix = form.Items.Item("Resources").Specific as Matrix;
                        matrix.FlushToDataSource();

                        DataTable results = form.DataSources.DataTables.Item("Resources");
                        // Selected object i goes to table index Row - 1 + i. For example, two
                        // resources picked on row 3 of a 3-row table: i=0 fills index 2, and since
                        // 3 equals the row count, a row is added with RowNo 4; i=1 fills index 3,
                        // 4 equals the new count, so another row is added with RowNo 5, leaving a
                        // trailing empty row.
                        for (int i = 0; i < CFL_Event.SelectedObjects.Rows.Count; i++)
                        {
                            results.SetValue("IsChecked", itemEvent.Row - 1 + i, "Y");
                            results.SetValue("RscDbCode", itemEvent.Row - 1 + i, CFL_Event.SelectedObjects.GetValue("Code", i));
                            results.SetValue("RscCode", itemEvent.Row - 1 + i, CFL_Event.SelectedObjects.GetValue("U_RscCode", i));
                            results.SetValue("RscName", itemEvent.Row - 1 + i, CFL_Event.SelectedObjects.GetValue("U_RscName", i));
                            // If the group lookup throws, rows already written stay in the table,
                            // but the catch skips LoadFromDataSourceEx, so the matrix is not
                            // refreshed.
                            results.SetValue("RscGrpName", itemEvent.Row - 1 + i, GetResourceGroupName(CFL_Event.SelectedObjects.GetValue("U_RscGrpCode", i)));

                            if (itemEvent.Row + i == results.Rows.Count)
                            {
                                results.Rows.Add();
                                // RowNo holds the 1-based matrix row number of the newly added
                                // row.
                                results.SetValue("RowNo", itemEvent.Row + i, itemEvent.Row + 1 + i);
                            }
                        }

                        matrix.LoadFromDataSourceEx(false);
                    }
                }
                catch (Exception er)
                {
                    Core.Exceptions.ExceptionHandler.RegisterError(er.Message, true, er);
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage(er.Message);
                }
            }
        }

        /// <summary>
        /// Only events from the resource calendar tool form type reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_RscCalTool";
        }

        #region Private methods

        /// <summary>
        /// An empty code returns an empty string without a lookup; lookup failures are rethrown
        /// with a prefixed message and the original as inner exception.
        /// </summary>
        private string GetResourceGroupName(string code)
        {
            if (string.IsNullOrEmpty(code))
                return "";

            try
            {
                return API.Tools.ItemUtils.Technology.GetResourceGroupName("", code);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Resource Name could not be retrieved: {0}", ex.Message), ex);
            }
        }

        private List<string> GetResources(string formUid)
        {
            // The form is fetched by UID from the application, and any other form type yields an
            // empty list.
            SAPbouiCOM.Form form = Core.Connection.ConnectionHolder.Application.Forms.Item(formUid);

            if (form.TypeEx.Equals("DORBEFEN_RscCalTool", StringComparison.Ordinal) == false)
                return new List<string>();

            Matrix matrix = form.Items.Item("Resources").Specific as Matrix;
            matrix.FlushToDataSource();
            DataTable results = form.DataSources.DataTables.Item("Resources");

            List<string> resources = new List<string>();
            for (int i = 0; i < results.Rows.Count; i++)
            {
                // Only the exact value "Y" counts, and rows with no code, such as the trailing
                // empty row, are skipped.
                if (results.GetValue("IsChecked", i) == "Y")
                {
                    string value = results.GetValue("RscCode", i);
                    if (!string.IsNullOrEmpty(value))
                        resources.Add(value);
                }
            }

            return resources;
        }

        /// <summary>
        /// Each failing check shows a status bar message, calls SetBubbleEvent(false) and returns
        /// false; the form type check fails silently.
        /// </summary>
        private bool ValidateData(string formUid)
        {
            SAPbouiCOM.Form form = Core.Connection.ConnectionHolder.Application.Forms.Item(formUid);

            if (form.TypeEx.Equals("DORBEFEN_RscCalTool", StringComparison.Ordinal) == false)
                return false;

            string templateCode = form.DataSources.UserDataSources.Item("TmpDbCode").ValueEx;

            if (string.IsNullOrEmpty(templateCode))
            {
                Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ResourceCalendarTool_NoTemplateIsSelectedError");
                SetBubbleEvent(false);
                return false;
            }

            Matrix matrix = form.Items.Item("Resources").Specific as Matrix;
            matrix.FlushToDataSource();
            DataTable results = form.DataSources.DataTables.Item("Resources");

            // This count uses the same rule as GetResources, so a true result means the updater
            // receives at least one resource code.
            int selectedResources = 0;
            for (int i = 0; i < results.Rows.Count; i++)
            {
                if (results.GetValue("IsChecked", i) == "Y")
                {
                    if (!string.IsNullOrEmpty(results.GetValue("RscCode", i)))
                    {
                        selectedResources++;
                    }
                }
            }

            if (selectedResources == 0)
            {
                Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ResourceCalendarTool_NoResourcesAreSelectedError");
                SetBubbleEvent(false);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only if no row holds an empty value or "N"; an empty table returns true,
        /// and the loop stops at the first unchecked row.
        /// </summary>
        private bool GetCheckingStatus(DataTable data, string checkingColumn)
        {
            bool checkingStatus = true;
            for (int i = 0; i < data.Rows.Count; i++)
            {
                string value = data.GetValue(checkingColumn, i).ToString();
                if (string.IsNullOrEmpty(value) || value == "N")
                {
                    checkingStatus = false;
                    break;
                }
            }

            return checkingStatus;
        }

        #endregion

    }
}
