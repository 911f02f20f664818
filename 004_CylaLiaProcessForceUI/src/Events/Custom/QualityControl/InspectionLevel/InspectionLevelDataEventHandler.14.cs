/*
 * Runs the add, update, delete and load data events of the "DORBEFEN_InspectionLvl" form. Each
 * handler builds an inspection level document from the factory, fills it from the form, and lets
 * the document validate or rewrite form values. When validation fails or an exception is thrown,
 * the before-event is cancelled with a translated message. Update spans two calls that share the
 * tempForm and tempUdo fields: the before handler creates and checks the document, and the after
 * handler writes it back to the form and releases the form.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.DocumentSupport;
using CylaLia.Core.ObjectModel;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Data;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Console;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectionLevel;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [EnableEvent("DORBEFEN_InspectionLvl")]
    [Log]
    partial class InspectionLevelDataEventHandler : ApplicationDataEvent
    {
        public InspectionLevelDataEventHandler()
        {
        }
        /// <summary>
        /// Freezes the form so it is not redrawn while the document copies values in and out. If
        /// LoadToFormBeforeAdd reports failure, the add is cancelled and the document's
        /// ErrorDescription goes into the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;

            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectionLevel udo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);
                (udo as UIUDOBean).LoadFromForm(form, true);
            
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception e)
            {
                // Any exception also cancels the add and is logged, so a half-processed form is
                // never saved.
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Runs on every path, including cancellation, so the form is always unfrozen and
                // its COM reference released.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Nothing is written back after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields rather than locals so OnFormDataUpdateAfter can write the
                // validated object back to the same form; for that reason the form is released
                // here only when the update is cancelled.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel) as IInspectionLevel;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // A false result cancels the update. On success, tempForm is kept unreleased so
                // OnFormDataUpdateAfter can use it.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception e)
            {
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }

        }

        /// <summary>
        /// Relies on OnFormDataUpdateBefore having set tempForm and tempUdo. LoadToForm pushes the
        /// validated document's values back onto the form after the save.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                // An after-event can no longer be cancelled, so the error is shown on the status
                // bar instead of through SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Releases the form reference that the before handler kept alive.
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectionLevel udo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // The document decides from its loaded values whether deletion is allowed. When it
                // is not, the delete is cancelled with a message that has no extra argument.
                if (!udo.CanDelete())
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Lets the document adjust the form after a record has been loaded.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;

            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectionLevel udo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);
                (udo as UIUDOBean).LoadFromForm(form, true);

                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // A form in view mode is left unchanged. Any other mode becomes OK mode, so the
                // values LoadToFormAfterLoad just wrote do not count as unsaved edits.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                // A failed load cannot be cancelled, so the error is only reported on the status
                // bar and logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }

        }
        /// <summary>
        /// Returns true only for the inspection level form type, so this handler ignores data
        /// events from all other forms.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectionLvl";
        }
    }
}
