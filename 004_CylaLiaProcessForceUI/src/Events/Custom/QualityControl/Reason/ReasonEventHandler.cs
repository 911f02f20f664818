/*
 * Drives a reason form in the SAP Business One UI. Pressing the group link opens the linked reason
 * group's master data form, a change in either watched text box refreshes the form, and picking a
 * group from a choose-from-list copies that group into the form. Each handler builds a reason
 * document from the factory and fills it from the form with LoadFromForm, so the form carries the
 * state between events. COM objects taken from the event are released in finally blocks.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.Reason;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason;

/// <summary>
/// Handles item events for forms of type DORBEFEN_Reason; HandleEvent restricts processing to that
/// form type so other forms reaching this handler are ignored.
/// </summary>
[EnableEvent("DORBEFEN_Reason")]
[ExtremeLogging]
internal class ReasonEventHandler : ApplicationItemEvent
{
    public ReasonEventHandler() : base()
    {
        // The list is created with capacity 1 but holds two IDs; it simply grows. OnValidateAfter
        // only reacts to items in this list.
        validatingControls = new System.Collections.Generic.List<string>(1)
        {
            "rsnCodTbx", "rsnGrCTbx"
        };
    }

    public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
    {
        if (itemEvent.ItemUID == "rsnGrCLnk")
        {
            var form = itemEvent.CurrentForm;
            try
            {

                IReason document = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                (document as UIUDOBean).LoadFromForm(form);

                // The default link action is cancelled before the lookup, so it stays cancelled
                // even when the query fails or finds nothing.
                SetBubbleEvent(false);
                // Finds the Code of the @DORBEFEN_ORSG row whose U_RsnGrpCode matches the form's
                // group code; the master data form is opened by that Code.
                var code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORSG", "Code", "U_RsnGrpCode", document.U_RsnGrpCode);
                // A null or empty result means no matching group, and nothing is opened.
                if (!string.IsNullOrEmpty(code))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_45", code, ObjectTypes.ReasonGroup, false);
                }
            }
            catch (Exception ex)
            {
                // The error is registered instead of rethrown, so the exception does not leave the
                // event handler.
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
    }

    public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
    {
        if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // Freezing hides redraws during the round trip; the finally block unfreezes even
                // on failure, or the form would stay frozen.
                form.Freeze(true);
                // The form is read into the document and written straight back, so the form is
                // refreshed from the document's view of its values.
                IReason document = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                (document as UIUDOBean).LoadFromForm(form);
                (document as UIUDOBean).LoadToForm(form);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
    }
    public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
    {
        var form = itemEvent.CurrentForm;
        var chooseFromListEvent = itemEvent.CFL_Event;
        var dataTable = chooseFromListEvent.SelectedObjects;
        try
        {
            if (dataTable != null)
            {
                var rows = dataTable.Rows;
                // An empty selection leaves the form unchanged.
                if (rows.Count > 0)
                {
                    try
                    {
                        switch (chooseFromListEvent.ChooseFromListUID)
                        {
                            // Only this list is handled; any other list UID falls through to
                            // default and changes nothing.
                            case "CFL_GroupCode":
                                IReason document = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                                (document as UIUDOBean).LoadFromForm(form);
                                // Only row 0 is read, so extra selected rows are ignored.
                                document.U_RsnGrpCode = dataTable.GetValue("U_RsnGrpCode", 0);
                                document.DS_ReasonGroupName = dataTable.GetValue("U_RsnGrpName", 0);
                                document.DS_ReasonGroupRemarks = dataTable.GetValue("U_RsnGrpRemarks", 0);
                                // Code is the group row's key, the same column OnItemPressedBefore
                                // looks up, and is kept apart from U_RsnGrpCode.
                                document.DS_ReasonGroupTableCode = dataTable.GetValue("Code", 0);
                                (document as UIUDOBean).LoadToForm(form);
                                // Any mode other than add becomes update mode, marking the record
                                // as changed; add mode is kept so a new record is still added.
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            default:
                                break;
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(rows);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ExceptionHandler.RegisterError(ex.Message, true, ex);
        }
        finally
        {
            // The data table, event and form are released even when an error was registered.
            Memory.ReleaseComObject(dataTable);
            Memory.ReleaseComObject(chooseFromListEvent);
            Memory.ReleaseComObject(form);
        }
    }

    public override bool HandleEvent(ref PItemEvent itemEvent)
    {
        // An exact, case-sensitive match on the form type; any other form type is skipped.
        return itemEvent.FormTypeEx == "DORBEFEN_Reason";
    }
}
