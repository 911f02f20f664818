/*
 * Runs the add, update, delete and load data events for forms of type DORBEFEN_PrintMstData, the
 * only type HandleEvent accepts. Each event builds a new PrinterMasterData object through the
 * factory and fills it from the form with LoadFromForm. In the before-events a failed check shows
 * a status-bar error and calls SetBubbleEvent(false), which cancels the action. An update spans
 * two events: OnFormDataUpdateBefore stores the form and object in tempForm and tempUdo, and
 * OnFormDataUpdateAfter uses them, so the before-event must run first. After a load, the object is
 * written back to the form and the form is set to OK mode.
 */
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    [Log(AttributeExclude = true)]
    partial class PrinterMasterDataDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        [Log]
        public PrinterMasterDataDataEventHandler() : base()
        { }

        [Log]
        public override void OnFormDataAddBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form BoForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while the object reads and writes it. The
                    // finally block unfreezes it on every path, including errors.
                    BoForm.Freeze(true);
                    var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.PrinterMasterData) as API.Documents.PrinterMasterData.IPrinterMasterData;

                    (udo as API.Core.UIUDOBean).LoadFromForm(BoForm);
                    if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(BoForm))
                    {
                        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        // Returning false on the bubble event cancels the add.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception exc)
                {
                    // Any exception during the check also blocks the add, and the exception text
                    // is shown.
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    BoForm.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                // Only errors from outside the inner try reach this catch, such as reading
                // CurrentForm or unfreezing. They are passed on to the caller.
                throw;
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing is done after a successful add.
            try
            {
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike add and delete, the update check does not freeze the form.
            try
            {
                {
                    // The form and object are kept in fields so that OnFormDataUpdateAfter writes
                    // back the same object that was checked here.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.PrinterMasterData) as API.Documents.PrinterMasterData.IPrinterMasterData;

                    (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                    // When LoadToFormBeforeUpdate returns false, the update is cancelled with the
                    // message from ErrorDescription.
                    if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception exc)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                SetBubbleEvent(false);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // This relies on tempUdo and tempForm having been set by OnFormDataUpdateBefore for
            // the same update.
            try
            {
                {
                    (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                }
            }
            catch (Exception exc)
            {
                // The update has already happened, so errors are only shown and nothing is
                // cancelled.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form BoForm = businessObjectInfo.CurrentForm;
                try
                {
                    BoForm.Freeze(true);
                    var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.PrinterMasterData) as API.Documents.PrinterMasterData.IPrinterMasterData;

                    (udo as API.Core.UIUDOBean).LoadFromForm(BoForm);
                    // CanDelete decides whether the record may be deleted, and ErrorDescription
                    // explains a refusal.
                    if (!udo.CanDelete())
                    {
                        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception exc)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message);
                    // An exception while checking also blocks the delete.
                    SetBubbleEvent(false);
                }
                finally
                {
                    BoForm.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form BoForm = businessObjectInfo.CurrentForm;
                try
                {
                    BoForm.Freeze(true);
                    var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.PrinterMasterData) as API.Documents.PrinterMasterData.IPrinterMasterData;

                    (udo as API.Core.UIUDOBean).LoadFromForm(BoForm);
                    (udo as API.Core.UIUDOBean).LoadToForm(BoForm);
                    // OK mode is set after LoadToForm has written to the form, so a freshly loaded
                    // record does not look changed.
                    BoForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception exc)
                {
                    // Load errors are only shown, since this runs after the data has been loaded.
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                }
                finally
                {
                    BoForm.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only the form with type DORBEFEN_PrintMstData is handled here. Every other form
                // type is skipped.
                return (businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData");
            }
            catch (Exception exc)
            {
                throw;
            }
        }
    }
}
