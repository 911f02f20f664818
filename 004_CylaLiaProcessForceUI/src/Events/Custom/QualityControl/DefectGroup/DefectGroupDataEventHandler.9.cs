/*
 * Checks and refreshes defect group records on a form around the add, update, delete and load data
 * events. Each handler creates a defect group document through the factory and fills it from the
 * form. It then either cancels the event through SetBubbleEvent with a translated message or
 * writes values back to the form. Update is split in two: the before handler keeps the form and
 * document in the tempForm and tempUdo fields, and the after handler reuses them, so the two must
 * run in that order for the same form.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.WinForm;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Templates.Header;
using CylaLia.ProcessForce.API.Resources;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.QualityControl.DefectGroup;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{

    /// <summary>
    /// The same form type string is checked again in HandleEvent, which filters incoming events to
    /// it.
    /// </summary>
    [EnableEvent("DORBEFEN_DefectGrp")]
    internal class DefectGroupDataEventHandler : ApplicationDataEvent
    {
        public DefectGroupDataEventHandler()
        {

        }

        /// <summary>
        /// Runs before the add is saved: the form is read into a new document, and
        /// LoadToFormBeforeAdd checks and prepares its values. A false result cancels the add and
        /// shows the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraw while fields are read and written. The finally block
                // unfreezes and releases the form even when an exception has cancelled the add.
                form.Freeze(true);
                IDefectGroup document = UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);

                (document as UIUDOBean).LoadFromForm(form, true);
                if (!(document as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", document.ErrorDescription));

            }
            catch (Exception ex)
            {
                // Any exception cancels the add too, and the error is also registered with the
                // exception handler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        /// <summary>
        /// The form and document are kept in fields for OnFormDataUpdateAfter. Here the form is
        /// released only when the update is cancelled; otherwise the after handler releases it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup) as IDefectGroup;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // LoadToFormBeforeUpdate plays the same role as LoadToFormBeforeAdd: a false
                // result cancels the update with the document's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Writes the values of the document prepared in OnFormDataUpdateBefore back to the form.
        /// The finally block then releases the kept form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // The update has already happened at this point, so the error is only shown in the
                // status bar instead of cancelling anything.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Cancels the deletion when CanDelete returns false; that message takes no error
        /// description.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IDefectGroup document = UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);
                (document as UIUDOBean).LoadFromForm(form, true);

                if (!document.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, the document is filled from the form and then writes its derived
        /// values back. Errors are shown in the status bar rather than cancelling the event.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IDefectGroup document = UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);

                (document as UIUDOBean).LoadFromForm(form, true);

                (document as UIUDOBean).LoadToFormAfterLoad(form);

                // Writing values back can take the form out of OK mode. Setting it again marks the
                // loaded record as unchanged, while a form in view mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_DefectGrp reach the handlers above; every other
            // form type is passed over.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DefectGrp";
        }
    }
}
