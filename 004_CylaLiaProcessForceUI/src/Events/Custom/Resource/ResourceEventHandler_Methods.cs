/*
 * Handles item presses on the resource master data form, with the OK button, checkbox and
 * matrix-column handlers running after the press and the link, attachment and mode-capture
 * handlers running before it. The field wasUpdateMode carries state between the two: the before
 * handler sets it when item "1" is pressed in update mode, and the after handler reads and clears
 * it. Most branches build a fresh resource document with LoadFromForm, read or adjust its values,
 * and then either open another form or write the values back with LoadToForm. Link items cancel
 * the default event processing through SetBubbleEvent(false).
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcePlanningInfo;
using CylaLia.ProcessForce.API.Settings;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Forms.Custom;
using CylaLia.Core.Application.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    [EnableEvent("DORBEFEN_Resource")]
    partial class ResourceEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The branches form an else-if chain, so at most one runs per press. SwitchPanel is still
        /// called for every press, including presses that match no branch.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID.Equals("1"))
                {
                    // The form mode cannot be checked here, so the flag set in OnItemPressedBefore
                    // decides whether the save started in update mode. Clearing it afterwards
                    // stops later presses of "1" in other modes from repeating this work.
                    if (wasUpdateMode)
                    {
                        // After the save, the resource code is copied into RscCalTbx. The
                        // RscCalLnk handler relies on that box in update mode to look up the
                        // calendar.
                        SAPbouiCOM.Form f = itemEvent.CurrentForm;
                        API.Documents.Resource.IResource res = GetResourceUdo(f);
                        Item cc = f.Items.Item("cyccap");
                        EditText rcb = f.Items.Item("rscCodBox").Specific as EditText;
                        (f.Items.Item("RscCalTbx").Specific as EditText).Value = rcb.Value;
                        // If cyccap holds focus, a TAB is sent so focus moves off it before its
                        // Enabled state changes.
                        if (cc.UniqueID.Equals(f.ActiveItem))
                        {
                            Core.Connection.ConnectionHolder.Application.SendKeys("{TAB}");
                        }
                        // cyccap stays editable only when U_HasCycles is Tyes; any other value
                        // disables it.
                        cc.Enabled = res.U_HasCycles == API.Enumerators.YesNoType.Tyes;
                        wasUpdateMode = false;
                    }
                }
                else if (itemEvent.ItemUID.Equals("hasCyc"))
                {
                    // Toggling the hasCyc checkbox reapplies the same focus move and cyccap enable
                    // rule as the save branch above.
                    Form f = itemEvent.CurrentForm;
                    API.Documents.Resource.IResource res = GetResourceUdo(f);
                    Item cc = f.Items.Item("cyccap");
                    if (cc.UniqueID.Equals(f.ActiveItem))
                    {
                        Core.Connection.ConnectionHolder.Application.SendKeys("{TAB}");
                    }
                    cc.Enabled = res.U_HasCycles == API.Enumerators.YesNoType.Tyes;
                }
                else if (itemEvent.ItemUID == "RscInfBtn")
                {
                    // LoadForm(null) opens the planning info form; nothing more happens if it
                    // returns null.
                    Form f = Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_RscPlanInfFrm").LoadForm(null);
                    if (f != null)
                    {
                        // The info form gets a separate resource document filled from the calling
                        // form. The same object is passed to Init and stored in FormDataHolder
                        // under the new form's UniqueID with the key "Info".
                        API.Documents.Resource.IResource resCopy = (API.Documents.Resource.IResource)API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceDocument);
                        (resCopy as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                        ResourcePlanningInfoForm.Init(f, resCopy);
                        Core.UI.Tools.FormDataHolder.SetResource(f.UniqueID, "Info", resCopy);
                        // ParentForm records the UID of the resource form that opened the info
                        // form.
                        f.DataSources.UserDataSources.Item("ParentForm").Value = itemEvent.FormUID;
                        f.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                else if (itemEvent.ItemUID == "DORBEFEN_RSC3" && itemEvent.ColUID == "EnableSql")
                {
                    // The EnableSql column of matrix DORBEFEN_RSC3 toggles between a SQL query and
                    // a table/field source for one planning line.
                    Form f = itemEvent.CurrentForm;
                    API.Documents.Resource.IResource res;
                    try
                    {
                        res = (API.Documents.Resource.IResource)API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ResourceDocument);
                        (res as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(f);
                        // Matrix rows are 1-based and planning lines are 0-based, so clicking row
                        // 3 selects line index 2.
                        res.PlanningInformation.SetCurrentLine(itemEvent.Row - 1);
                        // Only one source is kept. When SQL is enabled, the table resets to ORSC
                        // and the field is cleared; when it is disabled, the query text is
                        // cleared.
                        if (res.PlanningInformation.U_IsSqlQueryEnabled == YesNoType.Tyes)
                        {
                            res.PlanningInformation.U_Table = ResourcePlanningInformationTableType.ORSC;
                            res.PlanningInformation.U_Field = "";
                        }
                        else
                        {
                            res.PlanningInformation.U_SqlQuery = "";
                        }
                        // SetSqlVariable runs after the reset so it works from the cleaned values.
                        // LoadToForm then writes the whole document back to the form before the
                        // columns are re-enabled with the planning-line flag false.
                        res.PlanningInformation.SetSqlVariable();
                        (res as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(f);
                        Forms.Custom.Resource.ResourceFormTools.EnablePlanningInformationColumns(f, res, false);
                    }
                    finally
                    {
                        // The form COM object is released even if loading or writing back throws.
                        Core.DI.Tools.Memory.ReleaseComObject(f);
                    }
                }

                else if (itemEvent.ItemUID == "SqlQryCbx")
                {
                    // SqlQryCbx applies the same either/or rule to the header-level warning SQL.
                    // It keeps the warning query, or the ORSC table with an empty field, and then
                    // calls EnablePlanningInformationColumns with true.
                    Form f = itemEvent.CurrentForm;
                    API.Documents.Resource.IResource res;
                    try
                    {
                        res = (API.Documents.Resource.IResource)API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ResourceDocument);
                        (res as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(f);
                        if (res.U_IsWarnSqlEnabled == YesNoType.Tyes)
                        {
                            res.U_WarningTable = ResourcePlanningInformationTableType.ORSC;
                            res.U_WarningField = "";
                        }
                        else
                        {
                            res.U_WarningSqlQuery = "";
                        }
                        res.SetWarningSqlVariable();
                        (res as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(f);
                        Forms.Custom.Resource.ResourceFormTools.EnablePlanningInformationColumns(f, res, true);
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(f);
                    }
                }
                // SwitchPanel runs after whichever branch matched.
                SwitchPanel(ref itemEvent);
            }
            catch (Exception ex)
            {
                // The bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }
        /// <summary>
        /// Unlike the after handler, these are independent if blocks, so each ItemUID test is
        /// evaluated in turn.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

            try
            {
                if (itemEvent.ItemUID.Equals("1"))
                {
                    // The mode is captured here, before the press is processed, so the after
                    // handler knows whether the save started in update mode.
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        wasUpdateMode = true;
                    }
                }
                if (itemEvent.ItemUID == "grpNamLnk")
                {
                    Form form = itemEvent.CurrentForm;
                    API.Documents.Resource.IResource res = (API.Documents.Resource.IResource)API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceDocument);
                    (res as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    // Default processing of the link is cancelled even when the group code is
                    // empty and no form opens.
                    SetBubbleEvent(false);
                    if (!String.IsNullOrEmpty(res.DS_RscGrpTableCode))
                    {
                        // The group form opens on the group code, and grpCodBox is disabled so the
                        // code cannot be edited there.
                        var rscGrpForm = FormOpener.OpenMasterDataForm("DORBEFEN_11", res.DS_RscGrpTableCode, ObjectTypes.ResourceGroupDocument, false);
                        rscGrpForm.Items.Item("grpCodBox").Enabled = false;
                    }
                }
                if (itemEvent.ItemUID == "RscCalLnk")
                {
                    Form form = itemEvent.CurrentForm;
                    API.Documents.Resource.IResource res = (API.Documents.Resource.IResource)API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceDocument);
                    (res as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    // In update mode the calendar is looked up in @DORBEFEN_ORCL by the resource code
                    // in RscCalTbx. In other modes the code loaded from the form is used.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        // In update mode the calendar code comes from @DORBEFEN_ORCL, matching
                        // U_ResourceCode against RscCalTbx and taking the first field of the
                        // result. The using block disposes the recordset once the value is read.
                        EditText rcb = form.Items.Item("RscCalTbx").Specific as EditText;
                        string calcode = "";
                        var query = new Core.DI.Database.QueryManager();
                        query.SimpleTableName = "@DORBEFEN_ORCL";
                        query.SetSimpleWhereFields("U_ResourceCode");
                        query.SetSimpleResultFields("Code");
                        using (var recordset = query.ExecuteSimpleParameters("", rcb.Value))
                        {
                            calcode = recordset.Fields.Item(0).Value;
                        }
                        FormOpener.OpenMasterDataForm("DORBEFEN_RSCAL", calcode, ObjectTypes.ResourceCalendarDocument, false);
                    }
                    else
                        if (!String.IsNullOrEmpty(res.DS_RscCalTableCode))
                    {
                        // Outside update mode, a calendar form opens only when DS_RscCalTableCode
                        // is not empty.
                        FormOpener.OpenMasterDataForm("DORBEFEN_RSCAL", res.DS_RscCalTableCode, ObjectTypes.ResourceCalendarDocument, false);
                    }

                    SetBubbleEvent(false);
                }
                if (itemEvent.ItemUID == "MICodeLnk")
                {
                    // The main item code is read from MICodeTbx, and the edit text, item and items
                    // collection are released in finally whether or not the read succeeds.
                    var items = itemEvent.CurrentForm.Items;
                    Item cristalCode = items.Item("MICodeTbx");
                    var cristalCodeEdit = cristalCode.Specific as EditText;
                    string cristalCodeValue = "";
                    try
                    {
                        cristalCodeValue = cristalCodeEdit.Value;
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(cristalCodeEdit, cristalCode, items);
                    }
                    // An empty code ends the handler here without opening a form. This branch
                    // never calls SetBubbleEvent.
                    if (string.IsNullOrEmpty(cristalCodeValue))
                        return;
                    var cristalForm = FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", cristalCodeValue, ObjectTypes.MainItemDocument, false);
                }

                if (itemEvent.ItemUID == "RscAcctLnk")
                {
                    Form form = itemEvent.CurrentForm;
                    API.Documents.Resource.IResource res = (API.Documents.Resource.IResource)API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceDocument);
                    (res as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    // The activity form opens only for a non-empty U_ResActCode, but default
                    // processing is cancelled in either case.
                    if (!String.IsNullOrEmpty(res.U_ResActCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_ORAC", res.U_ResActCode, ObjectTypes.ResActivityDocument, false);
                    }
                    SetBubbleEvent(false);
                }
                if (itemEvent.ItemUID == "rscAttMtx")
                {
                    // In the attachments matrix, default processing is cancelled only when the
                    // helper reports a click on the attPthCol or fpathCol path columns.
                    bool openLink = Events.Helpers.Attachments.AttachmentsMatrixPathColumnsClicked("rscAttMtx", new List<String> { "attPthCol", "fpathCol" }, itemEvent);
                    if (openLink)
                    {
                        SetBubbleEvent(false);
                    }
                }
                if (itemEvent.ItemUID == "AttBrwBtn")
                {
                    // The browse, display and delete buttons hand the form, the matrix ID and,
                    // where needed, the fpathCol column to the attachment helpers. They leave the
                    // bubble flag unchanged.
                    Helpers.Attachments.BrowseForAttachmentFile(itemEvent.CurrentForm, "rscAttMtx", "fpathCol", ObjectTypes.ResourceDocument);
                }
                if (itemEvent.ItemUID == "AttDspBtn")
                {
                    Helpers.Attachments.DisplayAttachmentFile(itemEvent.CurrentForm, "rscAttMtx", "fpathCol", ObjectTypes.ResourceDocument);
                }
                if (itemEvent.ItemUID == "AttDelBtn")
                {
                    Helpers.Attachments.DeleteAttachmentFile(itemEvent.CurrentForm, "rscAttMtx", ObjectTypes.ResourceDocument);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
