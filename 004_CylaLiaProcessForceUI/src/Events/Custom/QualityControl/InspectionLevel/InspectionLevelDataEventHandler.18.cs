/*
 * Intercepts the add, update, delete and load data events of the inspection level form, which
 * HandleEvent selects by its form type. Each before-handler builds a fresh inspection level
 * document from the factory, fills it from the form and lets it check the data. A refusal or an
 * exception stops the action with a translated message, and the exception is also logged. Update
 * is split across two calls: the before-handler keeps the form and document in fields, and the
 * after-handler writes the document back and then releases the form. After-handlers cannot stop
 * the action, so they only report errors on the status bar.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectionLevel;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{

    [EnableEvent("DORBEFEN_InspectionLvl")]
    internal partial class InspectionLevelDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before a new record is saved. The form is frozen while the document is built and
        /// checked, and the finally block unfreezes it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectionLevel udo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // LoadToFormBeforeAdd returns false when the document rejects the data. Its
                // ErrorDescription then goes into the message that cancels the add.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",
                        udo.ErrorDescription));
            }
            catch (System.Exception e)
            {
                // Any exception also cancels the add, so the record is not saved after a failure
                // partway through the check.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Unfreezing and releasing the COM form happen on every path, including after a
                // refused add or an exception.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }


        /// <summary>
        /// Left empty because, unlike update, the add path keeps no state between its before and
        /// after calls.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }


        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and the document are kept in fields so that OnFormDataUpdateAfter can
                // write the same document back to the same form. The form is therefore released
                // here only when the update is refused, unlike the other handlers.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel) as IInspectionLevel;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false,
                    Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Reads tempUdo and tempForm as set by OnFormDataUpdateBefore, so that call must have run
        /// first for the same update. LoadToForm writes the document's values back into the form
        /// after the save.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                // The update has already been saved, so the error is only shown on the status bar
                // and nothing is cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Releases the form kept since OnFormDataUpdateBefore, whether or not writing back
                // succeeded.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectionLevel udo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // Deletion is refused when the document reports that it cannot be deleted. Unlike
                // the add and update cases, this message carries no error text from the document.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false,
                    Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record is loaded, the document is rebuilt from the form and written back to it
        /// through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectionLevel udo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // Writing values back can mark the form as changed. Resetting it to OK mode shows
                // the loaded record as unmodified, and a form in view mode keeps that mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }

            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from forms whose FormTypeEx equals this string reach the handlers above. It
        /// is the same string as in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectionLvl";
        }
    }
}
