/*
 * Checks and refreshes Printer Master Data forms around SAP Business One data events: before an
 * add, update or delete, and after an update or load. Each handler builds a Printer Master Data
 * object through the factory, fills it from the current form with LoadFromForm, then either
 * validates it or writes values back to the form. When validation returns false or throws, the
 * handler shows the object's error on the status bar and clears the bubble flag so the action does
 * not go ahead. The update handlers share the fields tempForm and tempUdo, so
 * OnFormDataUpdateBefore must run before OnFormDataUpdateAfter. HandleEvent limits the handler to
 * one form type.
 */
using System;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    class PrinterMasterDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Validates a new record before the add is committed, rejecting it when the object's add
        /// check fails.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while values are read and written; the
                    // finally block unfreezes it even on the early returns below.
                    form.Freeze(true);

                    IPrinterMasterData IPrinterMasterData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otPrinterMasterData) as IPrinterMasterData;
                    (IPrinterMasterData as UIUDOBean).LoadFromForm(form);
                    // A false result means the object refused the add, and its ErrorDescription
                    // holds the reason shown to the user.
                    if (!(IPrinterMasterData as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", IPrinterMasterData.ErrorDescription);
                        // With the bubble flag cleared, the add is not carried out and the form
                        // keeps the user's input.
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception e)
                {
                    // Any exception during validation cancels the add the same way as a failed
                    // check, with the exception message shown instead.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                    SetBubbleEvent(false);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing runs after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and object are kept in fields rather than locals so that
                // OnFormDataUpdateAfter can write the same object back to the same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otPrinterMasterData) as IPrinterMasterData;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // Here the form is not frozen, unlike the add, delete and load handlers.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                SetBubbleEvent(false);
                return;
            }
        }

        /// <summary>
        /// Depends on tempUdo and tempForm set by the most recent OnFormDataUpdateBefore; without
        /// that call they would not hold this update's data.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception e)
            {
                // Errors are only displayed here; the update has already happened, so nothing is
                // cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    var IPrinterMasterData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otPrinterMasterData) as IPrinterMasterData;
                    (IPrinterMasterData as UIUDOBean).LoadFromForm(form);
                    // CanDelete decides whether the record may be removed; on false the delete is
                    // cancelled and the object's reason is shown.
                    if (!IPrinterMasterData.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", IPrinterMasterData.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                    SetBubbleEvent(false);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Refills the form from the object each time a record is loaded.
                    form.Freeze(true);
                    var IPrinterMasterData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otPrinterMasterData) as IPrinterMasterData;
                    (IPrinterMasterData as UIUDOBean).LoadFromForm(form);
                    (IPrinterMasterData as UIUDOBean).LoadToForm(form);
                    // Setting OK mode after the object writes into the form shows the loaded
                    // record as unchanged.
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    // A load error is reported but not rethrown, so the form stays open with
                    // whatever was loaded.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only an exact, case-sensitive match on FormTypeEx returns true; every other form
            // type gets false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData";

        }
    }
}
