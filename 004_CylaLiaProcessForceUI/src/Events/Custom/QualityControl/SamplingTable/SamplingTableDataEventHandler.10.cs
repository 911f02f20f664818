/*
 * Handles data events for forms of type DORBEFEN_SamplingTbl by building a sampling-table business
 * object from the form and using its results. Add, update and delete checks run before the
 * operation and can cancel it with a translated message. After a load, the object writes data back
 * to the form. Update runs in two steps: the before-handler stores the form and the object in the
 * tempForm and tempUdo fields, and the after-handler reads them, so the two calls must come in
 * that order.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.SamplingTable;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Events.BaseClasses;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [EnableEvent("DORBEFEN_SamplingTbl")]
    partial class SamplingTableDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Each add builds a new object from the current form contents. If LoadToFormBeforeAdd
        /// returns false, or anything throws, the add is refused through SetBubbleEvent(false, ...)
        /// with the object's error text or the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                try
                {
                    // Freezing stops the form from redrawing while data moves between it and the
                    // object; the finally block always unfreezes it.
                    form.Freeze(true);
                    ISamplingTable businessClass = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSMT) as ISamplingTable;
                    (businessClass as UIUDOBean).LoadFromForm(form);

                    // A false result passes businessClass.ErrorDescription into the add-error
                    // message, so the object's own reason reaches the user.
                    if (!(businessClass as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", businessClass.ErrorDescription));

                }
                catch (System.Exception e)
                {
                    // On an exception the add is also refused, and the error is registered with
                    // the exception attached.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    // Runs on success and on failure, so the form is never left frozen and its COM
                    // reference is released here.
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Unlike add, this does not freeze the form or release it, because tempForm and tempUdo
        /// are kept for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSMT) as ISamplingTable;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // A false result cancels the update with tempUdo.ErrorDescription in the
                    // message.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));

                }
                catch (System.Exception e)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Reuses the object stored by OnFormDataUpdateBefore to write its data back into the same
        /// form after the update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen in both the normal path and the catch path, since there
                    // is no finally block here.
                    tempForm.Freeze(false);

                }
                catch (System.Exception e)
                {
                    tempForm.Freeze(false);
                    // The update has already happened at this point, so a failure is only shown on
                    // the status bar instead of cancelling anything.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Deletion is refused when the object built from the form reports that it cannot be
        /// deleted.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                try
                {
                    form.Freeze(true);
                    ISamplingTable businessClass = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSMT) as ISamplingTable;
                    (businessClass as UIUDOBean).LoadFromForm(form);
                    // This refusal uses a message with no extra argument, while exceptions use the
                    // delete-error message with the exception text.
                    if (!businessClass.CanDelete())
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                catch (System.Exception e)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Refreshes the form from the object after a record loads; errors are shown and logged but
        /// cannot cancel the load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                try
                {
                    form.Freeze(true);
                    ISamplingTable businessClass = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSMT) as ISamplingTable;
                    (businessClass as UIUDOBean).LoadFromForm(form);
                    (businessClass as UIUDOBean).LoadToFormAfterLoad(form);
                    // A form in view mode stays there; any other mode becomes OK mode, so the data
                    // just written by LoadToFormAfterLoad does not count as unsaved edits.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception e)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only events for the sampling table form type are handled; an exact, case-sensitive
            // string match is needed.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SamplingTbl";
        }
    }
}
