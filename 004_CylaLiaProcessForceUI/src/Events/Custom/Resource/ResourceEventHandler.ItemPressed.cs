/*
 * Handles button presses, matrix link presses and validation on the resource master data form.
 * Most branches rebuild an IResource from the form with LoadFromForm to read its current values.
 * They then either adjust form items, change the resource and write it back with LoadToForm, or
 * open a related master data form. State is shared across calls through two fields: wasUpdateMode,
 * set before a "1" press in update mode and cleared after it, and isDisplayAttachment, which
 * decides whether a press on the attachment matrix is let through. Many before handlers call
 * SetBubbleEvent(false) to stop the default handling of the press.
 */
using System;
using CylaLia.Core.Application;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Attachments;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Messages;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcePlanningInfo;
using CylaLia.ProcessForce.UI.Forms.Custom.Resource;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    partial class ResourceEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Picks a branch by the pressed item; the branches exclude one another and none returns
        /// early, so SwitchPanel runs after every press, whatever branch was taken.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {

            if (itemEvent.ItemUID.Equals("1"))
            {
                // wasUpdateMode is only set in OnItemPressedBefore when "1" is pressed in update
                // mode, so this block runs once per such press and then clears the flag.
                if (wasUpdateMode)
                {
                    SAPbouiCOM.Form thisForm = itemEvent.CurrentForm;
                    IResource rsc = GetResourceUdo(thisForm);
                    Item hasCycleCheckbox = thisForm.Items.Item("cyccap");
                    // The calendar text box is refreshed from the resource code box; RscCalLnk
                    // later reads RscCalTbx to find the calendar in update mode.
                    EditText currentCodeEbox = thisForm.Items.Item("rscCodBox").Specific as EditText;
                    (thisForm.Items.Item("RscCalTbx").Specific as EditText).Value = currentCodeEbox.Value;
                    // If the cycle checkbox has focus, a TAB keystroke moves focus off it before
                    // its Enabled state is changed below.
                    if (hasCycleCheckbox.UniqueID.Equals(thisForm.ActiveItem))
                    {
                        ConnectionHolder.Application.SendKeys("{TAB}");
                    }
                    // Enabled follows U_HasCycles: YS enables the checkbox and any other value
                    // disables it.
                    hasCycleCheckbox.Enabled = rsc.U_HasCycles == YesNoType.YS
                        ? true
                        : false;
                    wasUpdateMode = false;
                }
            }
            else if (itemEvent.ItemUID.Equals("hasCyc"))
            {
                // The same focus-then-enable step as after a save, run each time "hasCyc" is
                // pressed.
                SAPbouiCOM.Form thisForm = itemEvent.CurrentForm;
                IResource rsc = GetResourceUdo(thisForm);
                Item hasCycleCheckbox = thisForm.Items.Item("cyccap");
                if (hasCycleCheckbox.UniqueID.Equals(thisForm.ActiveItem))
                {
                    ConnectionHolder.Application.SendKeys("{TAB}");
                }
                hasCycleCheckbox.Enabled = rsc.U_HasCycles == YesNoType.YS
                    ? true
                    : false;
            }
            else if (itemEvent.ItemUID == "RscInfBtn")
            {
                // If the planning info form cannot be loaded (null), the press does nothing more.
                Form direct = FormDispatcher.Dispatch("DORBEFEN_RscPlanInfFrm").LoadForm();
                if (direct != null)
                {
                    // A resource filled from the calling form is passed to the new form through
                    // Init and also stored in FormDataHolder under the new form's UniqueID with
                    // the key "Info".
                    IResource resource = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IdResource);
                    resource.LoadFromForm(itemEvent.CurrentForm);
                    ResourcePlanningInfoForm.Init(direct, resource);
                    FormDataHolder.SetResource(direct.UniqueID, "Info", resource);
                    // The calling form's UID is written into the new form's ParentForm user data
                    // source.
                    direct.DataSources.UserDataSources.Item("ParentForm").Value = itemEvent.FormUID;
                    direct.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            else if (itemEvent.ItemUID == "DORBEFEN_RSC3" && itemEvent.ColUID == "EnableSql")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    IResource resource = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IdResource);
                    resource.LoadFromForm(form, true);
                    resource.PlanningInformation.SetCurrentLine(itemEvent.Row - 1);
                    // Turning SQL on resets the table to RESOURCE_STORAGE and clears the field;
                    // turning it off clears the query, so a line keeps only one of the two
                    // sources.
                    if (resource.PlanningInformation.U_IsSqlQueryEnabled == YesNoType.YS)
                    {
                        resource.PlanningInformation.U_Table = ResourcePlanningInformationTableType.RESOURCE_STORAGE;
                        resource.PlanningInformation.U_Field = "";
                    }
                    else
                    {
                        resource.PlanningInformation.U_SqlQuery = "";
                    }
                    // The SQL variable is set after the switch, then the whole resource is written
                    // back and the planning info columns are re-enabled with the line-level flag
                    // false.
                    resource.PlanningInformation.SetSqlVariable();
                    resource.LoadToForm(form);
                    ResourceFormTools.EnablePlanningInformationColumns(form, resource, false);
                }
                finally
                {
                    // The form COM object is released even when a step above throws.
                    Memory.ReleaseComObject(form);
                }


            }
            else if (itemEvent.ItemUID == "SqlQryCbx")
            {
                // Same pattern as the EnableSql column, but on the resource-level warning fields,
                // with the flag true when re-enabling columns.
                Form form = itemEvent.CurrentForm;
                try
                {
                    IResource resource = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IdResource);
                    resource.LoadFromForm(form, true);
                    if (resource.U_IsWarnSqlEnabled == YesNoType.YS)
                    {
                        resource.U_WarningTable = ResourcePlanningInformationTableType.RESOURCE_STORAGE;
                        resource.U_WarningField = "";
                    }
                    else
                    {
                        resource.U_WarningSqlQuery = "";
                    }

                    resource.SetWarningSqlVariable();
                    resource.LoadToForm(form);
                    ResourceFormTools.EnablePlanningInformationColumns(form, resource, true);
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            SwitchPanel(ref itemEvent);
        }

        /// <summary>
        /// Runs before the default handling; the checks are separate ifs, and most branches stop
        /// the event with SetBubbleEvent(false) once they have opened their own form.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Presses on the attachment matrix are cancelled unless isDisplayAttachment is true,
            // which only the AttDspBtn branch sets.
            if (itemEvent.ItemUID == "rscAttMtx" && !isDisplayAttachment)
            {
                SetBubbleEvent(false);
            }
            // The mode is captured here because OnItemPressedAfter reads wasUpdateMode rather than
            // the form's mode.
            if (itemEvent.ItemUID.Equals("1") && itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                wasUpdateMode = true;
            }
            if (itemEvent.ItemUID == "grpNamLnk")
            {
                var form = itemEvent.CurrentForm;
                IResource rsc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IdResource);
                rsc.LoadFromForm(form);
                // The event is stopped whether or not a resource group code is present, so an
                // empty link opens nothing.
                SetBubbleEvent(false);
                if (!string.IsNullOrEmpty(rsc.DS_RscGrpTableCode))
                {
                    var rscForm = FormOpener.OpenMasterDataForm("DORBEFEN_11", rsc.DS_RscGrpTableCode, ObjectTypes.IdResourceGroup);
                    // The group code box on the opened form is disabled.
                    rscForm.Items.Item("grpCodBox").Enabled = false;
                }
            }
            if (itemEvent.ItemUID == "RscCalLnk")
            {
                var form = itemEvent.CurrentForm;
                IResource rsc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IdResource);
                rsc.LoadFromForm(form);
                // In update mode the code is looked up in "@DORBEFEN_ORCL" from the calendar text
                // box, so the value shown on screen is used. In other modes the code held by the
                // resource is used.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    EditText rscCodeBox = form.Items.Item("RscCalTbx").Specific as EditText;
                    string tableCode = "";
                    QueryManager query = new QueryManager
                    {
                        SimpleTableName = "@DORBEFEN_ORCL"
                    };
                    query.SetSimpleWhereFields("U_ResourceCode");
                    query.SetSimpleResultFields("Code");
                    // Looks up Code in "@DORBEFEN_ORCL" where U_ResourceCode equals the calendar
                    // box value and takes the first field of the result.
                    using (var dr = query.ExecuteSimpleParameters("", rscCodeBox.Value))
                    {
                        tableCode = dr.Fields.Item(0).Value;
                    }
                    FormOpener.OpenMasterDataForm("DORBEFEN_RSCAL", tableCode, ObjectTypes.IdResourceCalendar);
                }
                else if (!string.IsNullOrEmpty(rsc.DS_RscCalTableCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_RSCAL", rsc.DS_RscCalTableCode, ObjectTypes.IdResourceCalendar);
                }
                SetBubbleEvent(false);
            }
            if (itemEvent.ItemUID == "MICodeLnk")
            {
                // The item code is read inside try so the three COM objects are released before
                // the value is checked; this branch does not stop the event.
                Items items = itemEvent.CurrentForm.Items;
                var ic = items.Item("MICodeTbx");
                EditText itemCodeBox = ic.Specific as EditText;
                string itemCode = "";
                try
                {
                    itemCode = itemCodeBox.Value;
                }
                finally
                {
                    Memory.ReleaseComObject(itemCodeBox, ic, items);
                }
                // An empty main item code opens no form.
                if (string.IsNullOrEmpty(itemCode))
                    return;
                FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", itemCode, ObjectTypes.IdMainItem);
            }
            if (itemEvent.ItemUID == "RscAcctLnk")
            {
                var form = itemEvent.CurrentForm;
                IResource rsc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IdResource);
                rsc.LoadFromForm(form);
                if (!string.IsNullOrEmpty(rsc.U_ResActCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_ORAC", rsc.U_ResActCode, ObjectTypes.IdResourceActivity);
                }
                // Returns early, so no later branch runs for this press.
                SetBubbleEvent(false);
                return;
            }
            if (itemEvent.ItemUID == "AttBrwBtn")
            {
                Form form = itemEvent.CurrentForm;
                IResource resource = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IdResource);
                resource.LoadFromForm(form);
                // The browse press double-clicks column 5 of row Attachments.Count; matrix rows
                // are 1-based, so with 3 attachments row 3 is clicked.
                Matrix attachmentMatrix = form.Items.Item("rscAttMtx").Specific as Matrix;
                // Cleared before the double-click, so the rscAttMtx check at the top of this
                // method cancels matrix presses while the flag stays false.
                isDisplayAttachment = false;
                attachmentMatrix.SetCellFocus(resource.Attachments.Count, 5);
                attachmentMatrix.Columns.Item(5).Cells.Item(resource.Attachments.Count).Click(BoCellClickType.ct_Double);
                return;
            }
            if (itemEvent.ItemUID == "AttDspBtn")
            {
                Form form = itemEvent.CurrentForm;
                IResource resource = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IdResource);
                resource.LoadFromForm(form);
                // A result of -1 is treated as no selected row.
                int rowID = GetSelectedRow(form, "rscAttMtx");
                if (rowID != -1)
                {

                    // rowID is 1-based, so it must not exceed the number of attachments: with 3
                    // attachments, row 4 is skipped.
                    if (rowID - 1 < resource.Attachments.Count)
                    {
                        resource.Attachments.SetCurrentLine(rowID - 1);
                        // Only a line with a full path is displayed; otherwise nothing happens and
                        // the event bubbles on.
                        if (!string.IsNullOrEmpty(resource.Attachments.U_FullPath))
                        {
                            Matrix attachmentMatrix = form.Items.Item("rscAttMtx").Specific as Matrix;
                            // Set just before the click on column 5, so the press it raises on
                            // rscAttMtx passes the check at the top of this method.
                            isDisplayAttachment = true;
                            attachmentMatrix.Columns.Item(5).Cells.Item(rowID).Click(BoCellClickType.ct_Regular);
                            return;
                        }
                    }
                }
            }
            else if (itemEvent.ItemUID == "AttDelBtn")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The form stays frozen while the attachment is removed and redrawn; the
                    // finally block unfreezes it on every path.
                    form.Freeze(true);
                    IResource resource = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IdResource);
                    resource.LoadFromForm(form, true);
                    int rowID = GetSelectedRow(form, "rscAttMtx");
                    if (rowID != -1)
                    {

                        if (rowID - 1 < resource.Attachments.Count)
                        {
                            resource.Attachments.SetCurrentLine(rowID - 1);
                            // Only a line with a path is deleted, using the same 1-based to
                            // 0-based mapping as the display branch.
                            if (!string.IsNullOrEmpty(resource.Attachments.U_Path))
                            {
                                resource.Attachments.DelRowAtPos(rowID - 1);
                                resource.LoadToForm(form);
                            }
                        }
                    }
                    // Update mode is set even when no line was deleted, since this step is outside
                    // the checks.
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// The final SetBubbleEvent(false) runs for every column, so default link navigation never
        /// happens from this handler.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "prpCodCol")
            {
                var form = itemEvent.CurrentForm;
                string value = ((form.Items.Item("rscPrpMtx").Specific as Matrix).GetCellSpecific(itemEvent.ColUID, itemEvent.Row) as EditText).Value;
                if (!string.IsNullOrEmpty(value))
                {
                    // The cell value is passed through GetPropertyCode to get the key of the
                    // property form that is opened; its resource code box is then disabled.
                    var rscForm = FormOpener.OpenMasterDataForm("DORBEFEN_17", GetPropertyCode(value), ObjectTypes.IdResourceProperty);
                    rscForm.Items.Item("rscCodBox").Enabled = false;

                }
                SetBubbleEvent(false);
            }
            if (itemEvent.ColUID == "prpWrCCol")
            {
                var form = itemEvent.CurrentForm;
                string value = ((form.Items.Item("rscPrpMtx").Specific as Matrix).GetCellSpecific(itemEvent.ColUID, itemEvent.Row) as EditText).Value;
                // Looks up Code in "@DORBEFEN_OWRD" where U_WordCode equals the cell value; the
                // query runs before the empty check.
                string word_code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", value);
                if (!string.IsNullOrEmpty(value))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_34", word_code, ObjectTypes.IdPropertyWorkigCondition);
                }
                SetBubbleEvent(false);
            }
            if (itemEvent.ItemUID == "rscLToMtx" && itemEvent.ColUID == "lToCodCol")
            {
                var rsc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IdResource) as IResource;
                rsc.LoadFromForm(itemEvent.CurrentForm);
                rsc.LinkedTools.SetCurrentLine(itemEvent.Row - 1);
                // The linked tool code is looked up as U_RscCode in "@DORBEFEN_ORSC", and that
                // Code opens the linked tool as a resource.
                var rsc_code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORSC", "Code", "U_RscCode", rsc.LinkedTools.U_LinkToolCode);
                FormOpener.OpenMasterDataForm("DORBEFEN_12", rsc_code, ObjectTypes.IdResource);
                SetBubbleEvent(false);
            }
            SetBubbleEvent(false);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Clearing a warehouse code resets the matching bin field to "0" on row 0 of
            // "@DORBEFEN_ORSC".
            if (itemEvent.ItemUID == "wBhsCod" || itemEvent.ItemUID == "RBwhsCod")
            {
                EditText code = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as EditText;
                if (string.IsNullOrEmpty(code.Value.Trim()))
                {
                    // wBhsCod resets U_BinAbs and RBwhsCod resets U_RBinAbs.
                    itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ORSC").SetValue(itemEvent.ItemUID == "wBhsCod"
                                                                                                  ? "U_BinAbs"
                                                                                                  : "U_RBinAbs", 0, "0");

                }
            }

            // The warehouse reset above runs on every validate; the rest only runs when the value
            // changed and the item is in ItemsToValidate.
            if (!itemEvent.ItemChanged || !ItemsToValidate.Contains(itemEvent.ItemUID))
                return;
            var form = itemEvent.CurrentForm;
            try
            { 
                form.Freeze(true);
                var rsc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IdResource) as IResource;
                rsc.LoadFromForm(form, true);
                // A resource count of zero or below becomes 1, e.g. -2 becomes 1, while 5 stays 5.
                if (rsc.U_ResourceCount <= 0)
                {
                    rsc.U_ResourceCount = 1;
                }
                rsc.LoadToForm(form);
                // After the write-back, the column state is refreshed with the line-level flag
                // false for the planning info matrix and true for the warning items.
                if (itemEvent.ItemUID == "DORBEFEN_RSC3")
                {
                    ResourceFormTools.EnablePlanningInformationColumns(form, rsc, false);
                }
                else if (itemEvent.ItemUID == "SqlQryCbx" || itemEvent.ItemUID == "WrnTabCmb" || itemEvent.ItemUID == "WrnFldTbx")
                {
                    ResourceFormTools.EnablePlanningInformationColumns(form, rsc, true);
                }
            }
            finally
            {
                // Unfreezes the form even if loading or writing the resource throws.
                form.Freeze(false);
            }
        } 

    }
}
